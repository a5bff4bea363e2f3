/*
 * Loads a raid boss's picture asynchronously and shows it on the child SimpleSprites. setView
 * hides the sprites, cancels any pending load and starts a load for the boss's asset; the callback
 * sets the texture on every sprite and sizes the one named monsterBase. handle_ and isLoading_ tie
 * setView, cancelLoad and OnDestroy to the one pending request, while UnloadTexture frees the
 * texture and the asset named in assetName_.
 */
using UnityEngine;

public class RaidBossMonsterView : MonoBehaviour
{
	/// <summary>
	/// 画像の名前とパスのボードを準備
	/// 外では画像の名前を指定すると、読み込む。
	/// </summary>
	SimpleSprite[] sprites_;
	
	//*ハンドル
	uint handle_;
	bool isLoading_;
	RaidBossTableAccessor monsterTable_;
	string assetName_ = string.Empty;
	
	/// <summary>
	/// 描画するスプライトを準備する
	/// </summary>
	public void setView(RaidBoss boss)
	{
		if (null == sprites_)
		{
			sprites_ = transform.GetComponentsInChildren<SimpleSprite>();
		}
		foreach (SimpleSprite sprite in sprites_)
		{
			sprite.gameObject.active = false;
		}
		if (null == monsterTable_)
		{
			monsterTable_ = Singleton<RaidBossTableAccessor>.Instance;
		}
		if (null == boss)
		{
			cancelLoad();
			return;
		}
		// Cancelling the earlier request keeps a slower, older load from replacing the new
		// picture.
		if (isLoading_)
		{//*ロード中だったらキャンセルする
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(handle_);
		}
		
		string textureName = monsterTable_.getImageName(boss.MonsterId, 1, "_3_01");
		string assetName = monsterTable_.getAssetName(boss.MonsterId, 1);
		assetName_ = assetName;
		isLoading_ = true;
		handle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, textureName, string.Empty,
			(Texture2D texture) =>
			{
				isLoading_ = false;
				foreach (SimpleSprite sprite in sprites_)
				{
					sprite.gameObject.active = true;
					sprite.renderer.material.mainTexture = texture;
					if (sprite.name == "monsterBase")
					{
						Vector2 textureSize;
						Vector2 size;
						// Sizes scale with ScreenHeight against 720: at 1080 the rate is 1.5, so
						// the texture is 1536×1536 and the shown area 1536×1344.
						float rate = ServiceLocator<Configs>.Instance.ScreenHeight / 720f;
						textureSize.x = size.x = 1024f * rate;
						textureSize.y = 1024f * rate;
						size.y = 896 * rate;
						sprite.supposedTextureSize = textureSize;
						sprite.Setup(size.x, size.y, new Vector2(0, textureSize.y), size);
					}
				}
			});
	}

	/// <summary>
	/// 画像を解放する
	/// </summary>
	public void UnloadTexture()
	{
		if (null != sprites_)
		{
			foreach (SimpleSprite sprite in sprites_)
			{
				if (sprite && sprite.name == "monsterBase")
				{
					Resources.UnloadAsset(sprite.renderer.material.mainTexture);
				}
			}
		}
		ServiceLocator<AssetCache>.Instance.unloadFlushForce(string.Empty, assetName_, true, true);
	}

	public void cancelLoad()
	{
		if (isLoading_)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(handle_);
		}
		foreach(SimpleSprite sprite in sprites_)
		{
			sprite.gameObject.active = false;
		}
	}
	void OnDestroy()
	{
		// Cancels a pending load so its callback does not touch sprites that are being destroyed.
		if (isLoading_)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(handle_);
		}
	}
}
