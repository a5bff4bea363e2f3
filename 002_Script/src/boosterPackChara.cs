/*
 * Shows a character portrait in a reveal effect. init starts an asynchronous texture load, and the
 * load callback puts the texture on the image and frame objects before running the caller's
 * callback. release cancels a pending load or unloads the loaded texture, then forces the asset
 * bundle out of the cache.
 */
using UnityEngine;
using System;

public class boosterPackChara : MonoBehaviour
{
	public GameObject			image_g;				//肖像
	public GameObject			effect_g;				//フレーム

	private string				id_;					//キャラクターのID
	private Action				callback_;				//コールバック
	private Texture2D			avatarTexture_;  		//肖像テクスチャ
	private uint				hash_;					//肖像読み込みHash
	private string				assetName_ = string.Empty; // アセット名
	private bool				isLoading_;				// 読込中
	private bool				isDeleted_;				// 破棄されたフラグ

	/// <summary>
	/// キャラ情報の作成
	/// </summary>
	/// <param name="status">キャラクターステータス</param>
	/// <param name="callback">完了時のコールバック関数</param>
	public void init(CharacterStatus status, Action callback)
	{
		isLoading_	= false;
		isDeleted_	= false;
		callback_	= callback;

		// The portrait is chosen by the status's base card id and grade.
		loadAvatar(status.BaseCardId, status.Grade,
			new Action<Texture2D>(charaLoadCallback));
	}

	/// <summary>
	/// アバター読込開始
	/// </summary>
	/// <param name="avatarId">アバターID</param>
	/// <param name="avatarGrade">進化段階</param>
	/// <param name="callback">コールバック</param>
	private void loadAvatar(string avatarId, int avatarGrade,
		Action<Texture2D> callback)
	{
		string filename = Singleton<CharacterTableAccessor>.Instance.getImageName(avatarId, avatarGrade, "_3_01");
		string assetName = Singleton<CharacterTableAccessor>.Instance.getAssetName(avatarId, avatarGrade);

		assetName_ = assetName;
		isLoading_ = true;

		// The returned hash is kept so that release can cancel this load while isLoading_ is true.
		hash_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, filename, string.Empty,
			(Texture2D tex) =>
			{
				isLoading_ = false;
				if (callback != null)
				{
					callback(tex);
				}
			});
	}

	/// <summary> 破棄 </summary>
	void OnDestroy()
	{
		release();
	}

	/// <summary>
	/// リリース処理
	/// </summary>
	public void release()
	{
		// After init, release does its work once, whether it is called directly or from OnDestroy.
		if(isDeleted_)
		{
			return;
		}

		isDeleted_ = true;

		if (isLoading_)
		{
			// 読込中なら読込キャンセル
			callback_ = null;
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(hash_);
		}
		else
		{
			// 読込済ならリソースを即破棄
			Resources.UnloadAsset(image_g.renderer.material.mainTexture);
		}
		
		// アセットバンドルを破棄
		ServiceLocator<AssetCache>.Instance.unloadFlushForce(string.Empty, assetName_, true, false);
	}
	
	/// <summary>
	/// 画像読込完了時のコールバック
	/// </summary>
	/// <param name="tex">テクスチャ</param>
	private void charaLoadCallback(Texture2D tex)
	{
		avatarTexture_ = tex;
		
		// The portrait and the frame both show the same texture.
		image_g.renderer.material.mainTexture = tex;
		effect_g.renderer.material.mainTexture = tex;
		
		if( callback_ != null )
		{
			callback_();
		}
	}
	
	public Texture2D AvatarTexture
	{
		get{
			return avatarTexture_;
		}
	}
}
