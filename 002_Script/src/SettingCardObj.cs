/*
 * Shows a card image on cardObject for a character, a tactics card or an equipment item, each
 * loaded through AsyncAssetLoader. All three setters share `changing` and `hashkey`, so a new call
 * first cancels a load that is still pending. The character and tactics setters also use
 * `fileName_` to skip reloading the image they last asked for. Character cards outside icon mode
 * and all tactics cards are built by drawing the loaded texture into an instantiated prefab,
 * capturing it with RenderingSnapshot and putting the snapshot on the card. OnDestroy releases
 * both held snapshots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingCardObj : MonoBehaviour
{
	public	static readonly	float cardWidthDistance_g = 120f;
	public	static readonly	float cardIconWidthDistance_g	=	90f;
	/// <summary>
	/// Sprite resource put on the card while the real texture is loading.
	/// </summary>
	private readonly string loadingSpriteName_ = "ui4_020_079_1_1";

	/// <summary>
	/// Prefab resource that is instantiated to build a tactics card before it is captured.
	/// </summary>
	private readonly string tacticsRenderObjName = "tacticsRenderTextureObj";

	public GameObject cardObject;

	public PackedSprite afterBonusSprite_;

	public PackedSprite timeBonusSprite_;

	/// <summary>
	/// Holds the character asset name or the tactics bundle URL of the last request and is compared
	/// before reloading. resetCardTactics sets it to null so that the next comparison fails.
	/// </summary>
	private string fileName_ = string.Empty;

	/// <summary>
	/// True from the start of a load until its callback finishes. While it is set, the next setter
	/// call cancels the request held in hashkey.
	/// </summary>
	private bool changing;

	/// <summary>
	/// Handle returned by AsyncAssetLoader.load, used to cancel the pending request.
	/// </summary>
	private uint hashkey;

	private ItemsTableAccessor itemTable_;

	/// <summary>
	/// Set when a tactics snapshot is in use. releaseTexture clears the card texture and frees
	/// renderingSnapshot_ only while this is true.
	/// </summary>
	private bool isRenderTexture;

	/// <summary>
	/// When true, character cards use the item icon bundle, drawn 120x160, and the time-bonus
	/// overlay is left untouched.
	/// </summary>
	public	bool				useIcon_		=	false;

	/// <summary>
	/// Set when an icon-mode character load or a tactics snapshot completes, and cleared in Awake.
	/// </summary>
	public	bool				bSetCard_		=	false;
	/// <summary>
	/// Snapshot backing a tactics card, freed by releaseTexture.
	/// </summary>
	private RenderingSnapshot renderingSnapshot_;

	/// <summary>
	/// Loaded once in Awake and instantiated on each composed character load.
	/// </summary>
	private GameObject characterRootResource_;

	/// <summary>
	/// Snapshot backing a composed character card, freed by deleteRenderTexture before it is
	/// replaced.
	/// </summary>
	private RenderingSnapshot renderTexture_;
	private void deleteRenderTexture()
	{
		if (this.renderTexture_ != null)
		{
			this.renderTexture_.release();
			this.renderTexture_ = null;
		}
	}

	private void Awake()
	{
		// The card stays hidden until a setter is given a non-empty id.
		this.cardObject.active = false;
		this.itemTable_ = Singleton<ItemsTableAccessor>.Instance;
		bSetCard_	=	false;
		this.characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexS");
	}

	private void OnDestroy()
	{
		releaseTexture();
		this.deleteRenderTexture();
	}

	private void releaseTexture()
	{
		if (this.isRenderTexture && this.cardObject != null)
		{
			this.isRenderTexture = false;
			this.cardObject.renderer.material.mainTexture = null;
			if (this.renderingSnapshot_ != null) {
				this.renderingSnapshot_.release();
				this.renderingSnapshot_ = null;
			}
		}
		if (this.changing)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture>(this.hashkey);
		}
	}

	/// <summary>
	/// A null or empty id, or "empty", hides the card after any pending load is cancelled. In icon
	/// mode the character id maps to an item id, whose icon gives the bundle. Otherwise the
	/// character table gives the bundle and the image name, using the grade and the "_1_02" suffix.
	/// </summary>
	public void setCardCharacter(string baseId, int grade)
	{
		if (this.changing)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture>(this.hashkey);
		}
		bool empty = string.IsNullOrEmpty(baseId) || baseId == "empty";
		if (empty)
		{
			this.cardObject.active = false;
			return;
		}
		this.cardObject.active = true;
		string assetBundleName;
		string assetName;

		CharacterTableAccessor characterTable	=	Singleton<CharacterTableAccessor>.Instance;
		if (useIcon_) {
			string itemId	=	itemTable_.getChara2ItemId( baseId );
			assetBundleName		= AssetPathConverter.convertUnity3dUrl( itemTable_.getIconName(itemId) );
			assetName			= AsyncLoadSprite.getAssetName( assetBundleName, grade);
		}
		else {
			assetBundleName		= characterTable.getAssetName (baseId, grade);
			assetName			= characterTable.getImageName (baseId, grade, "_1_02");
		}
		// The overlay is shown only when the character has a limited-time bonus and a non-empty
		// bonus deck list. A running animation is stopped before the list is replayed. In every
		// other case the overlay is hidden.
		if (!useIcon_ && this.timeBonusSprite_ != null) {
			if (Singleton<LimitTimeBounusTableAccessor>.Instance.isLimitedTimeBonus( baseId )) {
				timeBonusSprite_.gameObject.active	=	true;
				List<string>	burstList	=	Singleton<LimitTimeBounusTableAccessor>.Instance.getBousDeck( baseId );
				if (burstList != null && 0 < burstList.Count) {
					PackedSpriteHandRoundAnimation	timeBonusScript	=	this.timeBonusSprite_.gameObject.GetComponent<PackedSpriteHandRoundAnimation>();
					if (timeBonusScript.IsPlay) {
						timeBonusScript.stop();
					}
					timeBonusScript.play(burstList);
				}	
				else {
					timeBonusSprite_.gameObject.active = false;
				}
			}
			else {
				timeBonusSprite_.gameObject.active	=	false;
			}
		}

		// Same asset name as last time, with no load pending, means the current texture is kept
		// and no reload is started.
		if (this.fileName_ == assetName && !this.changing)
		{
			return;
		}
		this.fileName_ = assetName;
		this.changing = true;
		// Icon mode sizes the sprite to 120x160 and puts the loading sprite on it until the
		// callback sets full 0..1 UVs.
		if ( useIcon_ )	{
			cardObject.GetComponent<SimpleSprite>().SetPixelDimensions( 120, 160 );
			cardObject.GetComponent<SimpleSprite>().SetLowerLeftPixel  ( 0, 160 );
			this.cardObject.renderer.material.mainTexture = SceneResources.load<Texture2D>(this.loadingSpriteName_);
		}

		this.hashkey = ServiceLocator<AsyncAssetLoader>.Instance.load(assetBundleName, assetName, string.Empty, delegate(Texture2D texture)
		{
			if ( useIcon_ ) {
				Rect rectUV	=	new Rect( 0.0f, 0.0f, 1.0f, 1.0f );
				cardObject.GetComponent<SimpleSprite>().SetUVs( rectUV );
				// A null icon texture leaves the loading sprite in place, but `changing` is still
				// cleared.
				if (texture != null)
				{
					this.cardObject.renderer.material.mainTexture = texture;
				}
				this.changing = false;
				bSetCard_	=	true;
			}
			else {
				if (texture == null)
				{
					this.changing = false;
					return;
				}
				// The prefab is offset by half the texture size. A 256x512 texture, for example,
				// is placed at (-128, 256, 0). The reincarnation mark is shown only when the grade
				// gives a reincarnation count above zero.
				GameObject characterRoot = UnityEngine.Object.Instantiate(this.characterRootResource_, new Vector3((float)(-(texture.width >> 1)), (float)(texture.height >> 1), 0f), Quaternion.identity) as GameObject;
				characterRoot.renderer.material.mainTexture = texture;
				PackedSprite reincarnationMark = characterRoot.GetComponentInChildren<PackedSprite>();
				if (null != reincarnationMark)
				{
					Compatibility.setActive(reincarnationMark.gameObject, CharacterStatus.toReincarnationCount(grade) > 0);
				}
				RenderingSnapshot rs = new RenderingSnapshot();
				// The previous character snapshot is released before the new one is stored, so
				// only one is held at a time.
				this.deleteRenderTexture();
				this.renderTexture_ = rs;
				rs.process(characterRoot, texture.width, texture.height, RenderTextureFormat.ARGB32, delegate(Texture snapshot)
				{
					if (texture != null)
					{
						this.cardObject.renderer.material.mainTexture = snapshot;
					}
					this.changing = false;
				}, 0f);
			}
		});
	}

	/// <summary>
	/// An empty id hides the card and tints this object's own PackedSprite white at alpha 120 of
	/// 255. The asset loaded is the image name plus "_01", taken from the bundle converted from
	/// that image name.
	/// </summary>
	public void setCardTactics(string tacticsId, int count)
	{
		if (this.changing)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(this.hashkey);
		}
		bool empty = string.IsNullOrEmpty(tacticsId) || tacticsId == "empty";
		if (empty)
		{
			this.cardObject.active = false;
			base.GetComponent<PackedSprite>().Color = new Color32(byte.MaxValue, byte.MaxValue, byte.MaxValue, 120);
			return;
		}
		this.cardObject.active = true;
		TacticsTableAccessor tacticsTable = Singleton<TacticsTableAccessor>.Instance;
		string image = tacticsTable.getImage(tacticsId);
		string bundleUrl = AssetPathConverter.convertUnity3dUrl(image);
		string assetName = image + "_01";

		if (this.fileName_ == bundleUrl && !this.changing)
		{
			return;
		}
		this.fileName_ = bundleUrl;
		// Drops the previous tactics snapshot and texture before the loading sprite goes on.
		releaseTexture ();
		this.changing = true;
		this.cardObject.renderer.material.mainTexture = SceneResources.load<Texture2D>(this.loadingSpriteName_);
		this.hashkey = ServiceLocator<AsyncAssetLoader>.Instance.load(bundleUrl, assetName, string.Empty, delegate(Texture2D texture)
		{
			// The prefab is placed at (-64, 128), half of the 128x256 capture size. When count is
			// 0 or less, the grayscale material is set before the texture so the texture lands on
			// it. The label reads "x" plus the count, e.g. "x3".
			GameObject tacticsRender = (GameObject)(UnityEngine.Object.Instantiate(SceneResources.load<GameObject>(this.tacticsRenderObjName), new Vector3(-64f, 128f, 0f), Quaternion.identity));
			if (count <= 0)
			{
				tacticsRender.renderer.material = SceneResources.load<Material>("cardGrayScaleMaterial");
			}
			tacticsRender.renderer.material.mainTexture = texture;
			this.isRenderTexture = true;
			tacticsRender.GetComponentInChildren<SpriteText>().Text = "x" + count.ToString();
			RenderingSnapshot rs = new RenderingSnapshot();
			this.renderingSnapshot_ = rs;
			rs.process(tacticsRender, 128, 256, RenderTextureFormat.ARGB32, delegate(Texture snapshot)
			{
				this.cardObject.renderer.material.mainTexture = snapshot;
				this.changing = false;
				bSetCard_	=	true;
			}, 0f);

		});
	}

	/// <summary>
	/// Clearing fileName_ forces a reload even for the same tactics id, for example when only the
	/// count changed.
	/// </summary>
	public void resetCardTactics(string tacticsId, int count)
	{
		this.fileName_	=	null;
		setCardTactics(tacticsId, count);
	}

	/// <summary>
	/// Unlike the other setters this one has no same-asset check, so every call starts a new
	/// load.
	/// </summary>
	public void setCardEquip(string baseId, int grade)
	{
		if (this.changing)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture>(this.hashkey);
		}
		bool empty = string.IsNullOrEmpty(baseId) || baseId == "empty";
		if (empty)
		{
			// An empty id only hides the card, and no loading sprite is set.
			Compatibility.setActive(this.cardObject.gameObject, false);
		}
		else
		{
			Compatibility.setActive(this.cardObject.gameObject, true);
			EquipTableAccessor equipTable = Singleton<EquipTableAccessor>.Instance;
			string assetName = equipTable.getAssetName(baseId, grade);
			string imageName = equipTable.getImageName(baseId, grade);

			this.cardObject.renderer.material.mainTexture = SceneResources.load<Texture2D>(this.loadingSpriteName_);
			this.changing = true;
			// Equipment textures go straight onto the card with no snapshot. A null result keeps
			// the loading sprite.
			this.hashkey = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, imageName, string.Empty, delegate(Texture2D texture)
			{
				if (texture != null)
				{
					this.cardObject.renderer.material.mainTexture = texture;
				}
				this.changing = false;
			});
		}
	}
}
