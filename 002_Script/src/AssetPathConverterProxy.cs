/*
 * Forwards asset-name-to-URL conversions to a converter object supplied at run time; until
 * setAssetPathConverterCallback is called, each conversion logs an error and returns string.Empty.
 */
using UnityEngine;

/// <summary>
/// アセットパス変換をDI的にする
/// 秘密変数をクラス外に出しているので、サーバパスや暗号を別途用意してください
/// </summary>
public class AssetPathConverterProxy
{
	/// <summary>
	/// Contract the supplied converter implements; each proxy method calls the overload with the
	/// same parameters.
	/// </summary>
	public interface AssetPathConverterCallback
	{
		string convertUnity3dUrl(string name);
		string convertUnity3dUrl(string name, int checkLength);
		string convertUrl(string name);
		string convertUrl(string name, int checkLength);
	}
	/// <summary>
	/// Null until set; every conversion method checks it before forwarding.
	/// </summary>
	AssetPathConverterCallback cbAssetPathConverter_ = null;


	#region 基本メソッド
	public string convertUnity3dUrl(string name)
	{
		if (cbAssetPathConverter_ == null) {
			Debug.LogError("Not Set cbAssetPathConverter");
			return string.Empty;
		}
		return cbAssetPathConverter_.convertUnity3dUrl(name);
	}
	public string convertUnity3dUrl(string name, int checkLength)
	{
		if (cbAssetPathConverter_ == null) {
			Debug.LogError("Not Set cbAssetPathConverter");
			return string.Empty;
		}
		return cbAssetPathConverter_.convertUnity3dUrl(name, checkLength);
	}
	public string convertUrl(string name)
	{
		if (cbAssetPathConverter_ == null) {
			Debug.LogError("Not Set cbAssetPathConverter");
			return string.Empty;
		}
		return cbAssetPathConverter_.convertUrl(name);
	}
	public string convertUrl(string name, int checkLength)
	{
		if (cbAssetPathConverter_ == null) {
			Debug.LogError("Not Set cbAssetPathConverter");
			return string.Empty;
		}
		return cbAssetPathConverter_.convertUrl(name, checkLength);
	}
	#endregion

	/// <summary>
	/// Replaces any earlier converter; passing null puts the proxy back into the logging,
	/// empty-result state.
	/// </summary>
	public void setAssetPathConverterCallback(AssetPathConverterCallback cbAssetPathConverter)
	{
		cbAssetPathConverter_ = cbAssetPathConverter;
	}
}
