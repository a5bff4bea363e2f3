/*
 * Shows a chosen character's bust and name images for the item-use mode, loading the texture
 * asynchronously and notifying an optional callback once it is ready. startCall asks the server
 * for the user's potions and passes them to itemView. After an item is used, setNewStatus rebuilds
 * the card from the returned status. Pending loads are cancelled when the mode ends or the object
 * is destroyed.
 */
using UnityEngine;
using System.Collections;

public class DeckUseItem : DeckModeObject
{
	public delegate void callbackCharacterSpriteSetup();

	public UIButton		maskObj_;

	public SimpleSprite	characterBustSprite_;
	public SimpleSprite	characterNameSprite_;
	public DeckUseItem_ItemView itemView;

	private CharacterConflateFablic		fablic_;
	private CharacterStatus				targetStatus_;
	private Vector3						maskPrevPos_;

	private DeckScene					deckScene_;
	private CharacterTableAccessor		characterTable_;
	private uint						handle1_;
	private uint						handle2_;
	private bool						isLoading1_ = false;
	private bool						isLoading2_ = false;

	protected Deck2Back					deckBack_;
	/// <summary>
	/// Called after the sprite setup in setConflateCharacter's load callback; it may be null.
	/// </summary>
	private callbackCharacterSpriteSetup	callback_;

	public void setCallback(callbackCharacterSpriteSetup callback)
	{
		callback_ = callback;
	}

	void Awake()
	{
		deckScene_			= transform.parent.GetComponent<DeckMode>().deckScene_;

		characterTable_		= Singleton<CharacterTableAccessor>.Instance;
	}

	public override void setConflateCharacter(CharacterConflateFablic fablic)
	{
		fablic_			= fablic;
		targetStatus_	= (CharacterStatus)fablic.ParentBase.Status;

		// Both images stay hidden until the loaded texture is assigned.
		characterBustSprite_.gameObject.active	= false;
		characterNameSprite_.gameObject.active	= false;

		string bustImageName = characterTable_.getImageName(targetStatus_.BaseCardId, targetStatus_.Grade, "_3_01");
		string nameImageName = characterTable_.getImageName(targetStatus_.BaseCardId, targetStatus_.Grade, "_5_01");
		string assetName = characterTable_.getAssetName(targetStatus_.BaseCardId, targetStatus_.Grade);

		isLoading1_ = true;
		this.handle1_ = ServiceLocator<AsyncAssetLoader>.Instance.load(
			assetName,
			bustImageName,
			string.Empty,
			delegate(Texture2D texture)
			{
				isLoading1_ = false;
				characterBustSprite_.renderer.material.mainTexture	= texture;
				characterBustSprite_.gameObject.active				= true;
				isLoading2_ = false;
				characterNameSprite_.renderer.material.mainTexture	= texture;
				characterNameSprite_.gameObject.active				= true;

				// The ratios scale each sprite's size to the texture's size, e.g. a 512-pixel-wide
				// texture on a sprite with 256 pixel dimensions gives a ratio of 2 and a width of
				// 512.
				float xRatio = texture.width / characterBustSprite_.pixelDimensions.x;
				float yRatio = texture.height / characterBustSprite_.pixelDimensions.y;

				characterBustSprite_.Setup(
					characterBustSprite_.pixelDimensions.x * xRatio,
					characterBustSprite_.pixelDimensions.y * yRatio,
					characterBustSprite_.lowerLeftPixel,
					characterBustSprite_.pixelDimensions
				);
				characterNameSprite_.Setup(
					characterNameSprite_.pixelDimensions.x * xRatio,
					characterNameSprite_.pixelDimensions.y * yRatio,
					characterNameSprite_.lowerLeftPixel,
					characterNameSprite_.pixelDimensions
				);

				//コールバック呼び出し
				if(callback_ != null) callback_();
			}
		);

		// Open the special effect window
		itemView.setTypeSelect(targetStatus_);
		itemView.skillInvisible();

		// And initializes a selection command
		itemView.skillSelectingObj_.selectReset();
		itemView.skillSelectingObj_.gameObject.SetActiveRecursively(false);
	}

	public override void startCall()
	{
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(System.Object sender){
				WebApiClient client = (WebApiClient)sender;
				client.getPotions(
					delegate(System.Object result) {
						Hashtable infoHash = (Hashtable)result;
						itemView.PotionHash	= (Hashtable)infoHash["potions"];

						deckBack_.deckItem_g.MaskOff();
					}
				);
			}
		);

		base.startCall();

		// deckBack_ is assigned here, after the potion request has been queued; the request's
		// reply uses it.
		if(deckBack_ == null)	deckBack_ = Deck2Back.Instance;
	}

	public override void endCall(DeckModeObject.Callback callback)
	{
		// Stops any image load still running before reporting that the mode has ended.
		cancelLoad();

		if(callback != null)	callback(true);

		Debug.Log("Deck Mode change End");
	}

	private void cancelLoad()
	{
		if(isLoading1_)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(this.handle1_);
			isLoading1_ = false;
		}
		if(isLoading2_)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(this.handle2_);
			isLoading2_ = false;
		}
	}

	public CharacterStatus setNewStatus(Hashtable statusTable)
	{
		// Remove the old status of fablic results window
		deckBack_.callRemoveOldItemFablic();

		// The refreshed card replaces fablic_, so later calls work on the new card; the old one is
		// removed from the results window first.
		CharacterConflateFablic newfablic = fablic_.ParentBase.refresh(statusTable);
		deckScene_.ClickCardFablic(newfablic);
		fablic_ = newfablic;

		deckBack_.callSetNewItemFablic(newfablic);
		return (CharacterStatus)fablic_.ParentBase.Status;
	}

	void OnDestroy()
	{
		// Keeps a pending load from calling back into this object after it is destroyed.
		cancelLoad();
	}
}
