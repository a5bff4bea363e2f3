/*
 * Builds the equipment-card list for the deck screen. setup caches the equipment tables and asks
 * the RPC queue for the player's equipment, and its callback builds the statuses and calls end.
 * Each status becomes an EquipStatus, marked protected when listed by the scene, and cards are
 * sorted like character cards. createFablicTexture loads one equipment image, renders it into a
 * 128x256 texture, and uses that texture for both the card face and its stock base. No extended
 * view is made, so createExtendObject does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckConflateCards_Equip : DeckConflateCards
{
	// テーブルアクセッサー
	EquipTableAccessor equipTableAccessor_;
	protected EquipSkillTableAccessor skillTableAccessor_;
    protected SkillLevelTableAccessor skillLevelTableAccessor_;
	protected EquipLevelTableAccessor levelAccessor_;
	protected EquipGradeTableAccessor gradeAccessor_;

	
	// 装備ルートリソース
	GameObject equipRootResource_ = null;
	
	protected const int PAGE_LINE_NUM_LOW = 2;
	protected const int PAGE_ROW_NUM_LOW = 5;
	protected const int PAGE_CARD_NUM_LOW = 10;

    protected const int PAGE_LINE_NUM_MID = 2;
    protected const int PAGE_ROW_NUM_MID = 5;
    protected const int PAGE_CARD_NUM_MID = 10;

    /// <summary>
    /// The Low and Mid layouts share a 2 by 5 grid, and unknown layouts use the Mid values.
    /// </summary>
    protected override int getPageLineNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_LINE_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_LINE_NUM_MID;
        }
    }

    protected override int getPageRowNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_ROW_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_ROW_NUM_MID;
        }
    }

    protected override int getPageCardNum()
    {
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                return PAGE_CARD_NUM_LOW;

            case Configs.LayoutType.Mid:
            default:
                return PAGE_CARD_NUM_MID;
        }
    }

	private GameObject		deckStockBase_	= null;					//!< ストック背景

	protected override void setup(setUpEnd end)
	{
		equipTableAccessor_		= Singleton<EquipTableAccessor>.Instance;
		skillTableAccessor_		= Singleton<EquipSkillTableAccessor>.Instance;
        skillLevelTableAccessor_ = Singleton<SkillLevelTableAccessor>.Instance;
		levelAccessor_			= Singleton<EquipLevelTableAccessor>.Instance;
		gradeAccessor_			= Singleton<EquipGradeTableAccessor>.Instance;
		
		//装備カードリソース
		equipRootResource_ = SceneResources.load<GameObject>("renderTextureObject");

		// A null result is replaced by an empty Hashtable, so createStatus and end still run when
		// nothing is returned. The callback may run after the rest of setup has finished.
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender)
		{
			((WebApiClient)sender).getEquips(delegate(object result)
			                                 {
				Hashtable entry = result == null ? new Hashtable() : (Hashtable)result;
				
				createStatus(entry, BaseType.Equip);

				end();
				
			});
		});

		if (deckStockBase_ == null)
		{
			deckStockBase_ = SceneResources.load<GameObject>("equipBase");
		}
		
		// Slots fill row by row. In the Low layout, slot x=4, y=1 becomes (-280+560, 50-130, 110)
		// = (280, -80, 110); other layouts use a vertical step of 200 starting at 100.
		int	index = 0;
        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                cardPosition = new Vector3[PAGE_CARD_NUM_LOW];
                for (int y = 0; y < PAGE_LINE_NUM_LOW; ++y)
                {
                    for (int x = 0; x < PAGE_ROW_NUM_LOW; ++x)
                    {
                        cardPosition[index].Set(-280.0f + 140.0f * x, 50.0f - 130.0f * y, 110.0f);
                        ++index;
                    }
                }
                break;

            default:
                cardPosition = new Vector3[PAGE_CARD_NUM_MID];
                for (int y = 0; y < PAGE_LINE_NUM_MID; ++y)
                {
                    for (int x = 0; x < PAGE_ROW_NUM_MID; ++x)
                    {
                        cardPosition[index].Set(-280.0f + 140.0f * x, 100.0f - 200.0f * y, 110.0f);
                        ++index;
                    }
                }
                break;
        }
		
	}

	/// <summary>
	/// Wraps one server entry in an EquipStatus and marks it protected when its Id is in the
	/// scene's equipment protect list.
	/// </summary>
	protected override CardStatus createStatus(string key, Hashtable hash)
	{
		EquipStatus status = new EquipStatus(
			key,
			hash,
			equipTableAccessor_,
			skillTableAccessor_,
			skillLevelTableAccessor_,
			levelAccessor_,
			gradeAccessor_
			);

		if (deckScene_.ProtectEquipIds.Contains(status.Id))
			status.Protect = true;

		return status;
	}

	/// <summary>
	/// Zero-pads the Ids to equal length and compares y to x, so larger numeric Ids come first;
	/// "10" sorts before "9".
	/// </summary>
	protected override int firstSort(CardStatus x, CardStatus y)
	{
		int len = Mathf.Max(x.Id.Length, y.Id.Length);
		string stringX = x.Id.PadLeft(len, '0');
		string stringY = y.Id.PadLeft(len, '0');
		return stringY.CompareTo(stringX);
	}

	/// <summary>
	/// Sorts ascending by YomiSortId, then Grade, then Level. If either entry is not an
	/// EquipStatus, the pair is treated as equal.
	/// </summary>
	protected override int defaultSort(CardStatus x, CardStatus y)
	{
		EquipStatus statusX = x as EquipStatus;
		EquipStatus statusY = y as EquipStatus;
		if (statusX != null && statusY != null)
		{
			int ret = statusX.YomiSortId - statusY.YomiSortId;
			if (ret == 0)
				ret = statusX.Grade - statusY.Grade;
			if (ret == 0)
				ret = statusX.Level - statusY.Level;
			return ret;
		}
		return 0;
	}
	

	protected override void afterCreateFunc(CardStatus cardstatus, CharacterConflateFablic fablic)
	{
		if (fablic == null)
			return;

		fablic.updateSkillRarityView();
	}


	/// <summary>
	/// Loads the equipment image, instantiates the render prefab at (-64, 128), which is half of
	/// 128x256, hides its SpriteText child, and snapshots it. endFlag is set only inside the
	/// snapshot callback, and the coroutine waits for it before removing the handle and calling
	/// callback.
	/// </summary>
	protected override System.Collections.IEnumerator createFablicTexture(CardStatus cardstatus, CharacterConflateFablic fablic, Callback callback)
	{
		EquipStatus		status	= cardstatus as EquipStatus;
		
		
		string name = equipTableAccessor_.getImageName(status.BaseCardId, status.Grade);
		string fileName = AssetPathConverter.convertUnity3dUrl(name);
		string pictureName = name;
		

		bool	endFlag	= false;
		AsyncAssetLoader _loader = ServiceLocator<AsyncAssetLoader>.Instance;
		uint handle = _loader.load(fileName,
									pictureName,
									string.Empty,
		                            delegate(Texture2D texture)
		{
			GameObject root = (GameObject)Instantiate(equipRootResource_, new Vector3(-64.0f, 128.0f, 0.0f), Quaternion.identity);
			root.renderer.material.mainTexture = texture;
			
			Compatibility.setActive(root.GetComponentInChildren<SpriteText>().gameObject, false);
			
			RenderingSnapshot snapshot = new RenderingSnapshot();
			// Only one front snapshot is kept per card; the old one is released before it is
			// replaced.
			if (fablic != null)
			{
				if (fablic.IsRendererTex_Foward != null)
					fablic.IsRendererTex_Foward.release();
				fablic.IsRendererTex_Foward = snapshot;
			}
			
			snapshot.process(root, 128, 256, RenderTextureFormat.ARGB32, delegate(Texture renderTexture)
			                 {
				                 endFlag = true;
				                 // When the card has gone, the render texture and snapshot are
				                 // freed here because nothing else references them.
				                 if (null == fablic)
				                 {
				                 	((RenderTexture)renderTexture).Release();
				                 	snapshot.release();
				                 }
				                 else
				                 {
				                 	fablic.fowardSprite_.renderer.material.mainTexture = renderTexture;

									

									GameObject	stockbase	= fablic.ParentBase.StockBaseObj;
									Deck2EquipBase script = stockbase.GetComponent<Deck2EquipBase>();
									script.SetStatus(status);
									
									SimpleSprite	sprite		= script.baseSprite_;
									if (null != sprite)
									{
										sprite.gameObject.renderer.material.mainTexture = renderTexture;
										
										Vector2			scale = new Vector2(0,160);
										Vector2			scalemax = new Vector2(120,160);
										// The stock base shows the same render texture as a
										// 120x160 sprite scaled to 0.6.
										sprite.Setup(120,160,scale,scalemax);
										
										sprite.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
									}
				                 }
			                 }, 0.0f);
		});
		loadhandles_.Add(handle);

		while (!endFlag)
			yield return null;

		loadhandles_.Remove(handle);

		if (callback != null)
			callback.Invoke(fablic);
	}

	/// <summary>
	/// Creates the equipment stock base under baseObj, 10 units back on z, and links the two
	/// objects both ways.
	/// </summary>
	protected override void setupBaseObj(CardStatus cardStatus, CharacterConflateFablic fablic, CharacterConflateBase baseObj)
	{
		GameObject	stockBaseObj			= (GameObject)Instantiate(deckStockBase_);
		
		baseObj.StockBase = stockBaseObj.GetComponent<Deck2EquipBase>();
		stockBaseObj.transform.parent = baseObj.transform;
		stockBaseObj.transform.localPosition = Vector3.back * 10.0f;
		
		baseObj.StockBase.BaseObj = baseObj;
		
	}
	

	protected override System.Collections.IEnumerator createBaseTexture(CardStatus cardstatus, CharacterConflateBase baseObj, Callback callback)
	{
        return null;
		
	}
	

	/// <summary>
	/// Left empty: equipment cards have no enlarged view.
	/// </summary>
	protected override void createExtendObject(CharacterConflateFablic fablic)
	{
	}

}
