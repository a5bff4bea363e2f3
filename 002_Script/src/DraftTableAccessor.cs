using System.Collections;
using UnityEngine;

/// <summary>
/// draft.json のアクセサ
/// </summary>
public class DraftTableAccessor : TableAccessorCore 
{

#region 変数

	/// <summary>
	/// ドラフトマスタファイル名
	/// </summary>
	const string tableFilename_g = "draft.json";
	/// <summary>
	/// ドラフトにより作られる建物の種類
	/// </summary>
	public enum ProduceType
	{
		/// <summary>
		/// 未設定
		/// </summary>
		none = 0,
		/// <summary>
		/// 手動生産
		/// </summary>
		manual,
		/// <summary>
		/// 自動生産
		/// </summary>
		auto
	}

	/// <summary>
	/// Messageテーブルアクセサ
	/// </summary>
	private MessageTableAccessor messTable_;
	/// <summary>
	/// buildings.jsonのアクセサ
	/// </summary>
	private BuildingsTableAccessor buildingTable_;

#endregion 変数
#region public methods

	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public DraftTableAccessor() : base()
	{
		setup();
	}

	/// <summary>
	/// リセットする
	/// </summary>
	public void resetCache()
	{
		// Dropped references are fetched again lazily from the singletons on next use.
		messTable_ 		= null;
		buildingTable_ 	= null;
	}

	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public void setup()
	{
		// リセット
		resetCache();
		reset(tableFilename_g, "draft");
	}

	/// <summary>
	/// DraftIdから該当するBuildTypeを検索
	/// </summary>
	/// <returns>The draft2 build type.</returns>
	/// <param name="draftId">Draft identifier.</param>
	public string searchDraft2BuildType(string draftId)
	{
		// Reverse lookup: finds the draft whose buildType field equals the argument.
		foreach(string key in Keys)
		{
			if((string)get(key)["buildType"] == draftId)
			{
				return key;
			}
		}
		return null;
	}

	/// <summary>
	/// ビルドタイプをキーから取得返却
	/// </summary>
	/// <returns>ビルドタイプの戻り値</returns>
	/// <param name="key">ビルドタイプ</param>
	public string getBuildType(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			return null;
		}

		return (string)hash["buildType"];
	}

	/// <summary>
	/// 消費するかどうかを返却
	/// </summary>
	/// <param name="key">Key.</param>
	public bool isConsume(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			return false;
		}
		
		// Missing rows give false; a present row lacking the field throws on the unbox.
		return (bool)hash["isConsume"];
	}

	/// <summary>
	/// 進捗可能数
	/// </summary>
	/// <returns>The count.</returns>
	/// <param name="key">Key.</param>
	public int getProgressCount(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			return 0;
		}
		
		// Stored as a JSON double, so it is unboxed as double and then truncated.
		return (int)(double)hash["progressCount"];
	}

	/// <summary>
	/// 即座に製作可能か
	/// </summary>
	/// <returns><c>true</c>, if immediate build was ised, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	public bool isImmediateBuild(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			return false;
		}
		
		return (bool)hash["immediateBuild"];
	}

	/// <summary>
	/// 継続して製作可能か
	/// </summary>
	/// <returns><c>true</c>, if continue build was ised, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	public bool isContinueBuild(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			return false;
		}
		
		return (bool)hash["continueBuild"];
	}
	
	/// <summary>
	/// 表示名を返却
	/// </summary>
	/// <returns>表示名の戻り値</returns>
	/// <param name="key">表示名</param>
	public string getName(string key)
	{
		// Message設定
		if (messTable_ == null) {
			messTable_ 		= Singleton<MessageTableAccessor>.Instance;
		}

		Hashtable hash = get(key);
		if(null == hash)
		{
			return null;
		}
		
		// The name field is a message key; the translated text is returned, while getDesc returns
		// its field unchanged.
		return messTable_.getMessage((string)hash["name"]);
	}

	/// <summary>
	/// 説明文を返却
	/// </summary>
	/// <returns>説明文の戻り値</returns>
	/// <param name="key">説明文</param>
	public string getDesc(string key)
	{
		Hashtable hash = get(key);
		if(null == hash)
		{
			// Returns null rather than an empty string, unlike the country accessors.
			return null;
		}
		
		return (string)hash["desc"];
	}

	/// <summary>
	/// 手動 or 自動のどちらなのかを取得する
	/// </summary>
	/// <returns>The filter type.</returns>
	/// <param name="key">Key.</param>
	public BuildingFilter getFilterType(string key)
	{
		// Buildingテーブル設定
		if (buildingTable_ == null) {
			buildingTable_ 		= Singleton<BuildingsTableAccessor>.Instance;
		}

		Hashtable hash = get(key);
		if(null == hash)
		{
			return BuildingFilter.none;
		}
		
		// Classification comes from the buildings table through this draft's buildType, not from
		// this table.
		return buildingTable_.getFilterType((string)hash["buildType"]);
	}

	/// <summary>
	/// 作成可能か
	/// </summary>
	/// <returns><c>true</c>, if build was caned, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	/// <param name="mapId">Map identifier.</param>
	public bool CanBuild(string key, int mapId)
	{
		// Buildingテーブル設定
		if (buildingTable_ == null) {
			buildingTable_ 		= Singleton<BuildingsTableAccessor>.Instance;
		}
		
		Hashtable hash = get(key);
		if(null == hash)
		{
			return false;
		}

		// Buildability is decided by the buildings table for this draft's buildType on the given
		// map.
		return buildingTable_.CanBuild((string)hash["buildType"], mapId);
	}

#endregion public methods
}
