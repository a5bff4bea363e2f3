/*
 * Drives the quest-type select screen: a swipeable carousel of four pages (story, random, event,
 * event2) plus a separate event3 slot at index 0. show() first disables the buttons. It then
 * starts five completion-flag requests whose callbacks re-enable buttons and raise checkCount_,
 * loads banners and texts, and starts waitIsValidButton. That coroutine waits for all five
 * callbacks and, on a first visit, for quest progress, and then sets isValid_. Only while isValid_
 * is set do swipes in Update and button presses reach onDecide. FixActiveMap lays out the pages
 * around mapPageCur_, and isMapPageAnim blocks input until the last tween ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class QuestTypeSelector : MonoBehaviour
{
    /// <summary>
    /// The values double as indexes into the item arrays: slot 0 is the event3 slot, and slots 1 to
    /// 4 hold carousel pages 0 to 3.
    /// </summary>
    private enum Type
    {
        Invalid                 = -1,
        
        Event3                = 0,
        Story                 = 1,
        Random                = 2,
        Event                = 3,
        Event2                 = 4,
    }
    
    /// <summary>
    /// This is the number of cacheCompleteFlags callbacks that show() starts; waitIsValidButton
    /// waits until checkCount_ reaches it.
    /// </summary>
    private static readonly int checkMax_     = 5;
    private const  int          buttonHeight  = 50;

    /// <summary>
    /// All item arrays are indexed by Type value, so they need matching lengths, with carousel page
    /// p at index p + 1.
    /// </summary>
    public GameObject[] rootItems_;
    public GameObject[] buttonItems_;
    public GameObject[] titleItems_;
    public AsyncLoadSprite[] bannerItems_;
    public SpriteText[] upTexts_;
    public SpriteText[] downTexts_;
    public SpriteText wipeTexts_;
    public QuestSelect questSelect_;

    private bool isValid_  = false;
    /// <summary>
    /// The current carousel page is kept in 0..3 by the prev and next handlers. Each page button
    /// reacts only when its own page is current.
    /// </summary>
    private int  mapPageCur_ = 0;
    private int prevMapPageCur_ = 0;
    private DebugMenuVisibleChecker dmvChecker;
    /// <summary>
    /// Set while page tweens run and cleared by CompleteHandler; prev, next and onDecide ignore
    /// input meanwhile.
    /// </summary>
    private bool isMapPageAnim = false;

    private int checkCount_   = 0;
    /// <summary>
    /// ORs together the isFirstTime flags from show()'s callbacks. When it is set,
    /// waitIsValidButton fetches quest progress before enabling input.
    /// </summary>
    private bool    isFistTime_ = false;
    private GameObject event3Effect_;

	// Use this for initialization
	void Start ()
    {
        // The event3 effect is parented next to the title items at a fixed local offset. It stays
        // hidden until show() finds event3 completion flags.
        event3Effect_= GameObject.Instantiate( SceneResources.load<GameObject>("eff_ui3_kinkyu_01") ) as GameObject;
        event3Effect_.transform.parent = titleItems_[0].transform.parent;
        event3Effect_.transform.localPosition = new Vector3(82f,-2f,-1f);
        event3Effect_.active = false;
        
        // Snaps the carousel to the start page without tweens, then disables the buttons until
        // show() enables the ones with completion flags.
        FixActiveMap(true);
        setAllDisable();

        //スワイプ文言
        SpriteText swipe_sprite = base.transform.FindChild("bgFrame/font12_wipe").gameObject.GetComponent<SpriteText>();
        // Replaces the frame label's text with the swipe hint.
        swipe_sprite.Text = "左右滑動可切換任務";
    }
	
    void Update()
    {
        if ( false == isValid_ )
        {
            return;
        }

        // If the ray from the touch position hits any collider, the gesture is left to that
        // object, so pressing a button does not also change the page.
        Vector2 pos = ServiceLocator<GestureEvent>.Instance.GetTouchPos();
        RaycastHit hit = new RaycastHit();
        Ray ray = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera.ScreenPointToRay(pos);
        if (Physics.Raycast(ray, out hit))
        {
            return;
        }
        // A flick to the right moves to the previous page; a flick to the left moves to the next
        // one.
        if (ServiceLocator<GestureEvent>.Instance.IsFlickToRight())
        {
            onPushPrevButton();
        }else if (ServiceLocator<GestureEvent>.Instance.IsFlickToLeft())
        {
            onPushNextButton();
        }
    }

    void onPushPrevButton( )
    {
        if ( true == isMapPageAnim )
        {
            return;
        }
        prevMapPageCur_ = mapPageCur_;
        mapPageCur_--;
        // At the first page the index is clamped back to 0 and no sound plays. FixActiveMap still
        // re-runs its tweens to the same positions.
        if ( 0 > mapPageCur_ )
        {
            mapPageCur_ = 0;
        }
        else
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
        }
        FixActiveMap(false);
    }

    void onPushNextButton( )
    {
        if ( true == isMapPageAnim )
        {
            return;
        }
        prevMapPageCur_ = mapPageCur_;
        mapPageCur_++;
        // Clamped at page 3 without a sound; the four pages fill slots 1 to 4 of the item arrays.
        if ( 3 < mapPageCur_ )   // 0-3
        {
            mapPageCur_ = 3;
        }
        else
        {
            ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
        }
        FixActiveMap(false);
    }
    
    /// <summary>
    /// This is the iTween onComplete target of the last slot's move tween, and it reopens page
    /// input.
    /// </summary>
    void CompleteHandler()
    {
        isMapPageAnim = false;
    }
    
    /// <summary>
    /// Recolours one banner once it has loaded, by the same rule as FixActiveMap, with page = index
    /// - 1. The current page is white; a direct neighbour is grey and tappable; pages two or more
    /// away are transparent with the collider off. For example, with mapPageCur_ 0, index 3 is page
    /// 2, two away, so it is hidden.
    /// </summary>
    void InitBannerColor( int index )
    {
        int page = index-1;
        if ( page == mapPageCur_ )
        {
            bannerItems_[index].gameObject.renderer.material.color = new Color(1, 1, 1, 1); 
            buttonItems_[index].GetComponent<BoxCollider>().enabled = true; 
        }
        else
        {
            float alpha = 1f;
            
            if (Math.Abs(page - mapPageCur_) >= 2)
            {
                alpha = 0f;
            }
            bannerItems_[index].gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alpha); 
            buttonItems_[index].GetComponent<BoxCollider>().enabled = alpha == 1f ? true : false; 
        }        
    }
    
    /// <summary>
    /// Lays out carousel slots 1 and up relative to mapPageCur_. With isStart false, it sets
    /// isMapPageAnim and tweens x, scale and colour over 0.25 s. With isStart true, it snaps scale
    /// with zero-time tweens and sets colours directly, leaving x as placed in the scene.
    /// </summary>
    void FixActiveMap( bool isStart )
    { 
        if ( !isStart )
        {
            isMapPageAnim = true;        
            // Index 0, the event3 slot, is outside the carousel, so the loop starts at 1.
            for( int i=1; i<rootItems_.Length; i++ )
            {
                Vector3 offset =  rootItems_[i].transform.localPosition;
                bool is2Leave = false;
                int page = i-1;
                if ( page == mapPageCur_ )
                {
                    // The current page sits at x -235 and is tweened to full size.
                    offset.x = -235;
                }
                else
                {
                    if ( page < mapPageCur_ )
                    {
                       offset.x = -384;         // マップ移動画面内での左端
                        // page - mapPageCur_ is always negative here, so this -350 is always added.
                        // For example, one page left ends at -734 before the far-page shift.
                        offset.x += ( page - mapPageCur_ <= 1 ) ? -350 : 0;
                    }
                    else
                    {
                        // 選択ボタンの初期位置 + 間にボタンがある
                        offset.x = ( page - mapPageCur_ ) < 1 ? 0 : 350;
                    }
                    
                    // Pages two or more away get a further shift and become invisible. For
                    // example, with mapPageCur_ 0, page 3 moves from 350 to 350 + 3 * 0.5 * 542 =
                    // 1163.
                    if ( 2 <= Math.Abs(page - mapPageCur_) ) is2Leave = true;
                    
                    float alphachange = is2Leave ? 0.5f : 0f;
                    // The extra shift is only applied to far pages. For example, page - cur = 2
                    // gives 2*0.5*542 = 542, and -2 gives -542.
                    offset.x += (page-mapPageCur_)*alphachange*542; // 荷物全部横幅分ずれてないので、比率 542          
                }
                
                Hashtable args = new Hashtable();
                args.Add("x", offset.x );
                args.Add("time", 0.25f);
                args.Add("easetype",iTween.EaseType.easeOutQuad );
                // Only the last slot's tween reports completion; since all tweens last 0.25 s,
                // isMapPageAnim clears once, when the moves end.
                if( rootItems_.Length-1 == i )
                {
                    args.Add("onComplete", "CompleteHandler");
                    args.Add("onCompleteTarget", base.gameObject);
                }
                iTween.MoveTo(rootItems_[i].gameObject, args);
              
                if ( page == mapPageCur_ )
                {
                    iTween.ScaleTo(rootItems_[i].gameObject,iTween.Hash("y",1f,"x",1f,"time",0.25f));
                    iTween.ColorTo(buttonItems_[i].gameObject,iTween.Hash("r",1f,"g",1f,"b",1f,"time",0.25f));
                    iTween.ColorTo(bannerItems_[i].gameObject,iTween.Hash("r",1f,"g",1f,"b",1f,"time",0.25f));
                    iTween.ColorTo(titleItems_[i].gameObject,iTween.Hash("r",1f,"g",1f,"b",1f,"time",0.25f));
                    // Only the current page shows its upper and lower description texts and keeps
                    // its collider on.
                    upTexts_[i].active = true;
                    downTexts_[i].active = true;
                    buttonItems_[i].GetComponent<BoxCollider>().enabled = true; 
                }
                else
                {
                    // Direct neighbours stay opaque and tappable, while farther pages fade to
                    // alpha 0 with the collider off. So only the current page and its two
                    // neighbours can take taps.
                    float alphaChange  = is2Leave ? 0f : 1;
                    iTween.ScaleTo(rootItems_[i].gameObject,iTween.Hash("y",0.8f,"x",0.8f,"time",0.25f));
                    iTween.ColorTo(buttonItems_[i].gameObject,iTween.Hash("r",0.5f,"g",0.5f,"b",0.5f,"a",alphaChange,"time",0.25f));
                    iTween.ColorTo(bannerItems_[i].gameObject,iTween.Hash("r",0.5f,"g",0.5f,"b",0.5f,"a",alphaChange,"time",0.25f));
                    iTween.ColorTo(titleItems_[i].gameObject,iTween.Hash("r",0.5f,"g",0.5f,"b",0.5f,"a",alphaChange,"time",0.25f));
                    upTexts_[i].active = false;
                    downTexts_[i].active = false;
                    buttonItems_[i].GetComponent<BoxCollider>().enabled = alphaChange == 1f ? true : false; 
                }
            }
        }
        else
        {
            // ロード完了時
            for( int i=1; i<rootItems_.Length; i++ )
            {
                int page = i-1;
                if ( page == mapPageCur_ )
                {
                    iTween.ScaleTo(rootItems_[i].gameObject,iTween.Hash("y",1f,"x",1f,"time",0f));
                    buttonItems_[i].gameObject.renderer.material.color = new Color(1, 1, 1, 1); 
                    bannerItems_[i].gameObject.renderer.material.color = new Color(1, 1, 1, 1); 
                    titleItems_[i].gameObject.renderer.material.color = new Color(1, 1, 1, 1); 
                    upTexts_[i].active = true;
                    downTexts_[i].active = true;
                    buttonItems_[i].GetComponent<BoxCollider>().enabled = true; 
                }
                else
                {
                    // Same visibility rule as the tweened branch, applied at once: alpha 0 and no
                    // collider for pages two or more away.
                    float alpha = 1f;
                    iTween.ScaleTo(rootItems_[i].gameObject,iTween.Hash("y",0.8f,"x",0.8f,"time",0f));
                    if (Math.Abs(page - mapPageCur_) >= 2)
                    {
                        alpha = 0f;
                    }
                    buttonItems_[i].gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alpha); 
                    bannerItems_[i].gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alpha); 
                    titleItems_[i].gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, alpha); 
                    upTexts_[i].active = false;
                    downTexts_[i].active = false;
                    buttonItems_[i].GetComponent<BoxCollider>().enabled = alpha == 1f ? true : false; 
                }
            }
        }
    }

	void OnDestroy()
    {
        // Destroys the effect instance that Start created.
        GameObject.Destroy(event3Effect_);
        return;
    }

    /// <summary>
    /// プッシュ可能かどうか
    /// </summary>
	IEnumerator waitIsValidButton ()
    {
        // Polls once per frame until all checkMax_ completion callbacks from show() have run.
        while (checkCount_ < checkMax_)
        {
            yield return null;
        }
        // Quest progress is requested only on a first visit. The request is queued through
        // RpcQueue, and the loop polls each frame until the callback stores a non-null Hashtable,
        // which is then cached in QuestDataCache.
        if ( isFistTime_ )
        {
            Hashtable progress = null;
            ServiceLocator<RpcQueue>.Instance.reliable( ( sender ) => {
                WebApiClient api = ( WebApiClient )sender;
                api.getQuestProgress(delegate( object result ){
                    progress = ( Hashtable )result;
                });
            } );
            while (progress == null)
            {
                yield return null;
            }
            Singleton<QuestDataCache>.Instance.setQuestParameter( progress );
        }
        // Input opens only here; until then Update and onDecide return early.
        isValid_ = true;
    }

    /// <summary>
    /// ボタンをDisableにする
    /// </summary>
    void setAllDisable()
    {
        for (int i = 0; i < buttonItems_.Length; ++i)
        {
            // Slot 1, the story button, keeps its controls enabled and only hides its banner.
            // Every other slot has its button and title controls disabled until its completion
            // flags are found.
            if (i == 1)
            {
                bannerItems_[i].gameObject.active = false;
            }
            else
            {
                buttonItems_[i].gameObject.GetComponent<UIButton>().controlIsEnabled = false;
                titleItems_[i].gameObject.GetComponent<UIButton>().controlIsEnabled = false;            
                bannerItems_[i].gameObject.active = false;
            }
        }
        
        if( null != event3Effect_ ) event3Effect_.active = false;
 
    }
    /// <summary>
    /// 画面を開く
    /// </summary>
    public void show()
    {
        questSelect_.visibleMask ( false );
        // checkCount_ is reset before the five requests start, so that their increments count
        // toward checkMax_ in the coroutine started here.
        checkCount_ = 0;
        StartCoroutine("waitIsValidButton",0.0f);
        
        QuestDataCache dataCache = Singleton<QuestDataCache>.Instance;
        setAllDisable();

        /**
         *  クエストの完了数をゲットしてボタンをアクティブにする
        **/
        dataCache.cacheCompleteFlags(QuestIndexTableAccessor.Type.Random,delegate( bool isFirstTime ){
            // ランダム
            if ( 0 < dataCache.getCompleteFlags( QuestIndexTableAccessor.Type.Random ).Count )
            {
                // A type's button and title become pressable only when its list of completion
                // flags is non-empty.
                buttonItems_[(int)Type.Random].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
                titleItems_[(int)Type.Random].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
            }
            isFistTime_ |= isFirstTime;
            checkCount_++;
        });

        // Random2 only adds to the count of five callbacks and to the first-time flag; no button
        // depends on it.
        dataCache.cacheCompleteFlags(QuestIndexTableAccessor.Type.Random2,delegate( bool isFirstTime )
            {
                isFistTime_ |= isFirstTime;
                checkCount_++;
            });
        /**
         *  クエストの完了数数をゲットしてボタンをアクティブにする
        **/
        dataCache.cacheCompleteFlags(QuestIndexTableAccessor.Type.Event,delegate( bool isFirstTime ){
            // イベント
            if ( 0 < dataCache.getCompleteFlags( QuestIndexTableAccessor.Type.Event ).Count )
            {
                buttonItems_[(int)Type.Event].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
                titleItems_[(int)Type.Event].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
            }
            isFistTime_ |= isFirstTime;
            checkCount_++;
        });

        dataCache.cacheCompleteFlags(QuestIndexTableAccessor.Type.Event2,delegate( bool isFirstTime ){
            // イベント2
            if ( 0 < dataCache.getCompleteFlags( QuestIndexTableAccessor.Type.Event2 ).Count )
            {
                buttonItems_[(int)Type.Event2].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
                titleItems_[(int)Type.Event2].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
                
            }
            isFistTime_ |= isFirstTime;
            checkCount_++;
        });

        dataCache.cacheCompleteFlags(QuestIndexTableAccessor.Type.Event3,delegate( bool isFirstTime ){
            // イベント3
            if ( 0 < dataCache.getCompleteFlags( QuestIndexTableAccessor.Type.Event3 ).Count )
            {
                buttonItems_[(int)Type.Event3].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
                // Event3 also shows its effect when its flags exist.
                event3Effect_.active = true;
                titleItems_[(int)Type.Event3].gameObject.GetComponent<UIButton>().controlIsEnabled = true;
            }
            isFistTime_ |= isFirstTime;
            checkCount_++;
        });
        
        // バナー
        AsyncLoadSprite.Callback[] bannerCallBackList 
            = new AsyncLoadSprite.Callback[]{bannerLoadCallback1,
                bannerLoadCallback2,
                bannerLoadCallback3,
                bannerLoadCallback4,
                bannerLoadCallback5
            };
        // These are banner table keys for slots 0 to 4. Slot 0 is skipped below, so slots 1 to 4
        // read keys 1, 2, 3 and 5.
        int[] cacheData = new int[]{6,1,2,3,5};
        var message = Singleton<MessageTableAccessor>.Instance;        
        var banner   = Singleton<QuestBannerTableAccessor> .Instance;
        
        for (int i = 0; i < buttonItems_.Length; ++i)
        {
            var buttonObj = buttonItems_[i];
            bannerItems_[i].gameObject.active = false;
            var button = buttonObj.GetComponent<UIButton> ();
            
            var sprite = bannerItems_[i];
            sprite.gameObject.active = true;
            // Renderers stay off until each banner's load callback turns them on, so no sprite is
            // drawn before its image arrives.
            sprite.gameObject.renderer.enabled = false;
            
            if (i == 0)
            {
                
            }
            else
            {
                // Each banner row gives the asset file name, whose sprite is fileName + "_01", and
                // two message ids for the texts above and below the banner.
                var fileName = banner.getBanner ( cacheData[i].ToString() );
                var spriteName = fileName + "_01";
    
                sprite.setSize(349.0f, 176.0f);
                // bannerCallBackList[i] belongs to slot i, so each callback enables its own banner
                // and recolours it for the page current at load time.
                sprite.load ( AssetPathConverter.convertUnity3dUrl( fileName ) , spriteName , bannerCallBackList[i] );
            
                upTexts_[i].Text = message.getMessage( banner.getDesc ( cacheData[i].ToString() ) );
                downTexts_[i].Text = message.getMessage( banner.getDesc2 ( cacheData[i].ToString() ) );
            }
        }
        
        //　スワイプ表示
        var localPos           = wipeTexts_.transform.localPosition;
                
        // Places the swipe hint from the screen height. For ScreenHeight 960: topOfMask = 480 + 15
        // - 230 = 265, targetPos = 132.5 + 10 = 142.5, and y = -(int)(480 - 142.5) = -337, since
        // the cast truncates.
        float topOfMask        = ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f + 15.0f - 230.0f;
        float targetPos        = topOfMask * 0.5f + 10.0f ;
        
        localPos.y  = -(int)( (ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f) - targetPos );
        wipeTexts_.gameObject.transform.localPosition = localPos; 
    }

    /// <summary>
    /// 画面を閉じる
    /// </summary>
    public void hide()
    {
        // Only blocks input; buttons, banners and page layout are left as they are.
        isValid_ = false;
    }

    void bannerLoadCallback1()
    {
        // Slot 0 only has its renderer turned on and is not recoloured for the carousel.
        bannerItems_[(int)Type.Event3].renderer.enabled = true;
    }
    void bannerLoadCallback2()
    {
        bannerItems_[(int)Type.Story].renderer.enabled = true;
        InitBannerColor(1);
    }
    void bannerLoadCallback3()
    {
        bannerItems_[(int)Type.Random].renderer.enabled = true;
        InitBannerColor(2);
    }
    void bannerLoadCallback4()
    {
        bannerItems_[(int)Type.Event].renderer.enabled = true;
        InitBannerColor(3);
    }
    void bannerLoadCallback5()
    {
        bannerItems_[(int)Type.Event2].renderer.enabled = true;
        InitBannerColor(4);
    }

    void onDecide( QuestIndexTableAccessor.Type type )
    {
        // Ignored until waitIsValidButton has opened input, and while pages are animating.
        if ( false == isValid_ )
        {
            return;
        }
        
		if( isMapPageAnim ) return;

        ServiceLocator<SoundPlayer>.Instance.sePlay("se025");

        // Clearing isValid_ blocks further swipes and taps while the chosen type's flags load, and
        // questSelect_.onDecide runs from that callback. isFistTime_ and checkCount_ are reset for
        // the next show().
        isValid_ = false;
        isFistTime_ = false;
        checkCount_ = 0;
        QuestDataCache dataCache = Singleton<QuestDataCache>.Instance;
        dataCache.CurrentQuestType = type;
        dataCache.cacheCompleteFlags( delegate(bool isFirstTime) {
            questSelect_.onDecide();
        } );
    }

    public void onPushStoryButton()
    {
		// Each carousel button acts only when its page is current, so tapping a visible neighbour
		// does nothing. Event3, outside the carousel, has no page check.
		if( mapPageCur_ != 0 ) return;
        onDecide( QuestIndexTableAccessor.Type.Story );
    }
    public void onPushEventButton()
    {
		if( mapPageCur_ != 2 ) return;
        onDecide( QuestIndexTableAccessor.Type.Event );
    }
    public void onPushEvent2Button()
    {
		if( mapPageCur_ != 3 ) return;
        onDecide( QuestIndexTableAccessor.Type.Event2 );
    }
    public void onPushEvent3Button()
    {
        onDecide( QuestIndexTableAccessor.Type.Event3 );
    }
    public void onPushRandomButton()
    {
		if( mapPageCur_ != 1 ) return;
        onDecide( QuestIndexTableAccessor.Type.Random );
    }
}
