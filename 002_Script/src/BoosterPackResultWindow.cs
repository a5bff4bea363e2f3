/*
 * Shows the result of a booster-pack draw. BoosterPackResultWindow takes the prize list and
 * character statuses from its window parameters and sizes its page grid by layout. It hides the
 * close and paging controls until toResult, which only the skip-button delegate from setSkipFunc
 * calls. toResult creates one page of BoosterPackResultObj slots, and setPage fills them with the
 * current page's prizes. The page buttons move pageNumber_ and refresh. Each slot draws either an
 * item (icon and name with amount) or a character (icon, name, attribute mark and skill names with
 * rarity colouring).
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One reusable prize slot. Table accessors are fetched on the first setPrize, and each later
/// setPrize overwrites text and visibility for the next page.
/// </summary>
public class BoosterPackResultObj : MonoBehaviour
{
    public GameObject iconObj_;
    public SpriteText name_;
    public GameObject skills_;
    public GameObject typeMark_;

    /// <summary>
    /// Appended to the icon name to form the cache key, so "icon" is cached as "icon_01".
    /// </summary>
    private static readonly string itemPostPone_g = "_01";

    /// <summary>
    /// Offsets applied to the icon after its asynchronous load finishes; items and characters use
    /// different positions.
    /// </summary>
    private static readonly Vector3 itemIconPos = new Vector3( 50f, -61f, -1f );
    private static readonly Vector3 charIconPos = new Vector3( 76f, -76f, -1f );

    /// <summary>
    /// Colour for skills whose rarity is above 1; other skills are drawn white.
    /// </summary>
    public Color rareColor_;

    private ItemsTableAccessor itemTable_;
    private MessageTableAccessor msgTable_;

    static readonly Rect defaultUvs = new Rect( 0f, 0f, 1f, 1f );

    private bool isInit_;

    private void init()
    {
        isInit_ = true;
        itemTable_ = Singleton<ItemsTableAccessor>.Instance;
        msgTable_ = Singleton<MessageTableAccessor>.Instance;
    }

    /// <summary>
    /// アイテムのだった場合
    /// </summary>
    /// <param name="prize"></param>
    public void setPrize( BoosterPack_Work.ItemData prize )
    {
        if( !isInit_ )
        {
            init();
        }
        // The "item" frame of the slot background is played, and the skill list and type mark are
        // hidden.
        GetComponent<PackedSprite>().PlayAnim("item");

        string itemId = prize.itemId_;

        string iconName = itemTable_.getIconName(itemId);
        string iconNameForCache = iconName + itemPostPone_g;

        GameObject iconChild = iconObj_;
        // The icon loads asynchronously. Only in the completion delegate is it moved to the item
        // offset and its UVs reset to the full texture.
        iconChild.AddComponent<AsyncLoadSprite>().load(AssetPathConverter.convertUnity3dUrl(iconName), iconNameForCache, delegate
        {
            iconChild.transform.localPosition = itemIconPos;
            iconChild.GetComponent<SimpleSprite>().SetUVs( defaultUvs );
        });

        skills_.SetActiveRecursively(false);
        typeMark_.SetActiveRecursively(false);
        // Items always show the name, then the SYSTEM_MSG_CROSS message, then the amount.
        name_.Text = itemTable_.getName(itemId) + msgTable_.getMessage("SYSTEM_MSG_CROSS") + prize.amount_;
    }

    public void setPrize( BoosterPack_Work.ItemData prize, CharacterStatus status )
    {
        if( !isInit_ )
        {
            init();
        }

        GetComponent<PackedSprite>().PlayAnim("char");

        CharacterTableAccessor charTable = Singleton<CharacterTableAccessor>.Instance;
        SkillTableAccessor skillTable = Singleton<SkillTableAccessor>.Instance;

        // Asset and image names are both derived from the base card id, with variant 1 and the
        // "_1_01" suffix.
        string assetName = charTable.getAssetName( status.BaseCardId, 1 );
        string imageName = charTable.getImageName( status.BaseCardId, 1, "_1_01" );
        
        GameObject iconChild = iconObj_;
      
		iconChild.AddComponent<AsyncLoadSprite>().load( assetName, imageName, delegate
		{
			iconChild.transform.localPosition = charIconPos;
                                iconChild.GetComponent<SimpleSprite>().SetUVs( defaultUvs );
		} );
        
        name_.Text = charTable.getName( status.BaseCardId );
        // Unlike items, characters show the amount only when it is above 1.
        if( prize.amount_ > 1 )
        {
            name_.Text += msgTable_.getMessage( "SYSTEM_MSG_CROSS" ) + prize.amount_;
        }

        typeMark_.SetActiveRecursively(true);
        skills_.SetActiveRecursively(true);

        typeMark_.GetComponent<PackedSprite>().PlayAnim(charTable.getAttributeString(status.BaseCardId));

        SpriteText[] texts = skills_.GetComponentsInChildren<SpriteText>();
        // Skill text slots are filled in order. Slots past status.Skill.Length are hidden.
        for( int i = 0; i < texts.Length; ++i )
        {
            if( i < status.Skill.Length )
            {
                texts[i].Text = msgTable_.getMessage( skillTable.getName( status.Skill[i].id_ ) );
                if( skillTable.getRarity( status.Skill[i].id_ ) > 1 )
                {
                    texts[i].Color = rareColor_;
                } else
                {
                    texts[i].Color = Color.white;
                }
            } else
            {
                texts[i].gameObject.SetActiveRecursively(false);
            }
        }
    }
}
public class BoosterPackResultWindow : WindowBase
{
    const string prizePrefabName_ = "BoosterResultItemObject";
    /// <summary>
    /// Low layout shows 1 x 3 = 3 prizes per page, and other layouts 2 x 4 = 8. Slots are spaced
    /// 405 units across and 126 down.
    /// </summary>
    const int PageHorizontalNumLow_ = 1;
    const int PageVerticalNumLow_ = 3;
    const int PageHorizontalNumMid_ = 2; 
    const int PageVerticalNumMid_ = 4; 
    const float horizontalSize_ = 405f;
    const float verticalSize_ = 126f;

    public GameObject prizeRootObject_ = null;
    public UIButton closeButton_ = null;
    public UIButton skipButton_ = null;

    public GameObject titleObj_;

    public GameObject pageButtons_;
    public UIButton prevPageButton_;
    public UIButton nextPageButton_;
    public UIButton headPageButton_;
    public UIButton tailPageButton_;
    public SpriteText pageText_;

    List<BoosterPackResultObj> prizeObjs_;
    List<BoosterPack_Work.ItemData> prizeData_;
    List<CharacterStatus> statusData_;

    int pageNumber_;
    int maxPage_;

    public delegate void SkipFunc();

    bool onResult_;
    int pageHorizontalNum_;
    int pageVerticalNum_;

    /// <summary>
    /// The parameter hash must contain "prizes" and "characters". SetupSp sets the grid size, so it
    /// must run before maxPage_ is computed.
    /// </summary>
    public override bool setup(WindowController.WindowParameter parameter)
    {
        onResult_ = false;
        prizeObjs_ = new List<BoosterPackResultObj>();
        prizeData_ = (List<BoosterPack_Work.ItemData>)parameter.hash[ "prizes" ];
        statusData_ = (List<CharacterStatus>)parameter.hash["characters"];

        SetupSp();

        // Rounds up. With 8 per page, 17 prizes gives 17/8 + 1 = 3 pages; 16 gives 2 + 1 - 1 = 2;
        // 0 prizes gives 0 pages.
        maxPage_ = (prizeData_.Count / (pageHorizontalNum_ * pageVerticalNum_)) + 1;
        if (0 == prizeData_.Count % (pageHorizontalNum_ * pageVerticalNum_))
        {
            maxPage_--;
        }

        closeButton_.gameObject.SetActiveRecursively( false );
        pageButtons_.SetActiveRecursively(false);
        titleObj_.active = false;
        pageText_.gameObject.SetActiveRecursively(false);

        return base.setup( parameter );
    }

    /// <summary>
    /// Binds the skip-button layout's screen placement to the window camera.
    /// </summary>
    void Start()
    {
        var cameraObject = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
        var screenPlacement = transform.FindChild( "skipButtonLayout" ).GetComponent<EZScreenPlacement>();
        screenPlacement.SetCamera( cameraObject );
    }

    /// <summary>
    /// Creates the close button under skipButtonLayout, then picks its position and the page grid
    /// by layout.
    /// </summary>
    private void SetupSp()
    {
        var parameter = GlobalButton.CreateNonLayoutCloseButton( transform, this, "closeWindow" );
        closeButton_ = GlobalButton.GetButton( parameter );

        closeButton_.transform.parent = transform.FindChild( "skipButtonLayout" );

        if( Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout )
        {
            closeButton_.transform.localPosition = new Vector3( -44, -50, 0 );
            pageHorizontalNum_ = PageHorizontalNumLow_;
            pageVerticalNum_ = PageVerticalNumLow_;
        } else
        {
            closeButton_.transform.localPosition = new Vector3( -73, -48, 0 );
            pageHorizontalNum_ = PageHorizontalNumMid_;
            pageVerticalNum_ = PageVerticalNumMid_;
        }
    }

    /// <summary>
    /// スキップマターラドロップ演出時の処理を登録
    /// </summary>
    /// <param name="func"></param>
    public void setSkipFunc(SkipFunc func)
    {
        // Skip first runs the caller's function, then switches the window to the result view.
        skipButton_.SetValueChangedDelegate(delegate(IUIObject obj)
        {
            func();
            toResult();
        });
    }

    // ×ボタンが押された時
    public void closeWindow()
    {
        // Starts the coroutine named "close" with a 0 argument.
        StartCoroutine( "close", 0f );
    }

    /// <summary>
    /// 結果表示へ移る
    /// </summary>
    private void toResult()
    {
        // The mask colour is set to near-opaque black (alpha 230) only for on(), then restored, so
        // later users of the shared mask see the original colour.
        onResult_ = true;
        var windowMask = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponentInChildren<WindowMaskColor>();
        Color backupMaskColor = windowMask.maskColor_;

        windowMask.maskColor_ = new Color32( 0, 0, 0, 230 );
        windowMask.on();

        windowMask.maskColor_ = backupMaskColor;

        // タップ可能にしておく
        ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.GetComponentInChildren<WindowMaskPanel>().hitOn();

        closeButton_.gameObject.SetActiveRecursively(true);
        skipButton_.gameObject.SetActiveRecursively(false);

        titleObj_.active = true;

        // Paging buttons appear only when there is more than one page; the page text is always
        // shown.
        if (maxPage_ > 1)
        {
            pageButtons_.SetActiveRecursively(true);
        }
        pageText_.gameObject.SetActiveRecursively(true);

        // Only one page of slots is built; paging reuses the same slots.
        createPrizeObj(prizeData_.Count);
        setPage();
    }

    /// <summary>
    /// 同じIDは固めとく
    /// </summary>
    private void belongTogetherPrizeData()
    {
        List<BoosterPack_Work.ItemData> newList = new List<BoosterPack_Work.ItemData>();

        for (int i = 0; i < prizeData_.Count; ++i)
        {
            BoosterPack_Work.ItemData data = prizeData_[i];
			if( data.characterIndex_ >= 0 )
			{
				newList.Add(data);
			} else
			{ // キャラクターの同一カードの場合は分ける
				int index = newList.FindIndex(( BoosterPack_Work.ItemData obj ) => {
					return obj.itemId_ == data.itemId_;
				});
				if (index < 0)
				{
					newList.Add(data);
				} else
				{
					newList[index].amount_ += data.amount_;
				}
			}
        }

        prizeData_ = newList;
    }

    /// <summary>
    /// prize_のsetup
    /// </summary>
    /// <param name="Count"></param>
    private void createPrizeObj( int Count )
    {
        // Slot (i, j) is placed at x = j*405, y = -i*126; for example, row 1 column 1 sits at
        // (405, -126). The "special" child is hidden for the first 10 slot indices.
        const int SpecialCount = 10; // 新キャラが10体増えたので対応
        GameObject prefab = SceneResources.load<GameObject>( prizePrefabName_ );

        for( int i = 0; i < pageVerticalNum_; i++ )
        {
            for( int j = 0; j < pageHorizontalNum_; j++ )
            {
                GameObject slot = ( GameObject )Instantiate( prefab );
                GameObject special = slot.transform.FindChild( "special" ).gameObject;
                if( special && ( i * pageHorizontalNum_ + j ) < SpecialCount )
                {
                    special.renderer.enabled = false;
                }
                slot.transform.parent = prizeRootObject_.transform;
                slot.transform.localPosition = new Vector3( j * horizontalSize_, -i * verticalSize_, -1f );

                prizeObjs_.Add( slot.GetComponent<BoosterPackResultObj>() );

                // indexが最大数-1になったら生成終わり
                if( prizeObjs_.Count == Count )
                {
                    break;
                }
            }
        }
    }

    // ページ変更での新規キャラ表示調整
    private void createPrizeObjSp( int Count )
    {
        // Recomputes each slot's "special" visibility from its overall index, page * perPage +
        // slot. With 8 per page, page 1 slot 1 is 9 and hidden, while slot 2 is 10 and shown.
        const int SpecialCount = 10; // 新キャラが10体増えたので対応

        for( int i = 0; i < pageVerticalNum_; i++ )
        {
            for( int j = 0; j < pageHorizontalNum_; j++ )
            {
                GameObject special = prizeObjs_[ ( i * pageHorizontalNum_ ) + j ].transform.FindChild( "special" ).gameObject;
                if( special )
                {
                    if( ( pageNumber_ * pageVerticalNum_ * pageHorizontalNum_ ) + i * pageHorizontalNum_ + j < SpecialCount )
                    {
                        special.renderer.enabled = false;
                    } else
                    {
                        special.renderer.enabled = true;
                    }
                }
               
                // indexが最大数-1になったら生成終わり
                if( prizeObjs_.Count == Count )
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// ページ送り時に呼ばれる。
    /// </summary>
    /// <param name="pageNo"></param>
    private void setPrizeObj(int pageNo)
    {
        // The slot count serves as the page size, so the prize index is slotCount * pageNo + i.
        // Slots past the end of the list are hidden.
        for (int i = 0, max = prizeObjs_.Count; i < max; ++i)
        {
            int nowIndex = max * pageNo + i;

            if (nowIndex < prizeData_.Count)
            {
                prizeObjs_[i].gameObject.SetActiveRecursively(true);

                BoosterPack_Work.ItemData data = prizeData_[max * pageNo + i];

				// A negative characterIndex_ marks an item. Any other value indexes statusData_
				// for the character overload.
				if( data.characterIndex_ < 0 )
				{
					prizeObjs_[ i ].setPrize( data );
				} else
				{
					prizeObjs_[ i ].setPrize( data, statusData_[ data.characterIndex_ ] );
				}
            } else
            {
                prizeObjs_[i].gameObject.SetActiveRecursively(false);
            }
        }
    }

    public void nextPage()
    {
        // The sound and refresh happen only when the new page number is still below maxPage_.
        pageNumber_++;
        if (pageNumber_ < maxPage_)
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            createPrizeObjSp( prizeData_.Count );
            setPage();
        }
    }

    public void prevPage()
    {
        pageNumber_--;
        if (pageNumber_ >= 0)
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
            createPrizeObjSp( prizeData_.Count );
            setPage();
        }
    }

    /// <summary>
    /// Jumps to the first page and refreshes the special markers and slots.
    /// </summary>
    public void headPage()
    {
        pageNumber_ = 0;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        createPrizeObjSp( prizeData_.Count );
        setPage();
    }

    public void tailPage()
    {
        // Jumps to the last page, maxPage_ - 1.
        pageNumber_ = maxPage_ - 1;
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        createPrizeObjSp( prizeData_.Count );
        setPage();
    }

    void setPage()
    {
        // Page numbers outside 0..maxPage_-1 leave the display unchanged.
        if ((pageNumber_ == maxPage_) || (0 > pageNumber_))
        {
            return;
        }

        // Next and tail are disabled on the last page, and prev and head on the first.
        if (pageNumber_ == maxPage_ - 1)
        {
            nextPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            tailPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            nextPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            tailPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        if (pageNumber_ == 0)
        {
            prevPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            headPageButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }
        else
        {
            prevPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            headPageButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        }

        // Shown one-based: page index 1 of 3 displays "2/3".
        pageText_.Text = (pageNumber_ + 1).ToString() + "/" + maxPage_.ToString();
        setPrizeObj(pageNumber_);
    }
}
