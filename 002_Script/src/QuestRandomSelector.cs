/*
 * Drives the random-quest selection panel: show fills the banner slots and their descriptions from
 * QuestBannerTableAccessor, and a button press runs a confirm flow. onConfirm blocks re-entry
 * through isValid_ and records the chosen quest type in QuestDataCache. It then caches random
 * quest info, caches chapter data, and opens a confirm window whose result returns to
 * onConfirmResult. A cancel re-arms the panel; any other result calls onDecide, which caches
 * completion flags and then hands off to questSelect_.
 */
using UnityEngine;

public class QuestRandomSelector : MonoBehaviour
{
    static readonly string confirmWindowAssetName_g = "confirm";

    public GameObject root_;
    
    public QuestSelect questSelect_;
    private bool isValid_;

    public SpriteText titleDescText_;
    public AsyncLoadSprite[] bannerItems_;
    public SpriteText[] questTexts_;
    void Start()
    {
        SetupSp();
    }
    void SetupSp()
    {
        // Layouts other than Low enlarge the background frame and move the two quest texts, while
        // Low keeps the prefab values; questTexts_ must have at least two entries.
        if(ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
        {
            PackedSprite bgFrame = transform.FindChild("bgFrame").GetComponent<PackedSprite>();
            bgFrame.SetSize(bgFrame.width, 494f);
            questTexts_[0].SetCharacterSize(18f);
            questTexts_[0].transform.localPosition = new Vector3(-176,-186,-2);
            questTexts_[1].SetCharacterSize(18f);
            questTexts_[1].transform.localPosition = new Vector3(-148,-186,-2);
        }
    }
    public void show()
    {
        root_.gameObject.SetActiveRecursively(true);
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;

        MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
        titleDescText_.Text = mta.getMessage("QUEST_SELECT_MSG_TYPE_RANDOM_TITLE_DESC");

        QuestBannerTableAccessor qbta = Singleton<QuestBannerTableAccessor>.Instance;

        // Only two callbacks exist and each slot also indexes questTexts_, so no more than two
        // banners may be configured; a third slot would throw IndexOutOfRangeException.
        AsyncLoadSprite.Callback[] callbacks = new AsyncLoadSprite.Callback[2];
        callbacks[0] = bannerLoadCallback1;
        callbacks[1] = bannerLoadCallback2;
        for(int i = 0; i < bannerItems_.Length; i++)
        {
            bannerItems_[i].gameObject.active = true;
            // Each banner stays hidden until its load callback enables its renderer.
            bannerItems_[i].gameObject.renderer.enabled = false;

            AsyncLoadSprite bannerSprite = bannerItems_[i];
            SpriteText questText = questTexts_[i];
            
            // The key is the Random type's integer value, an underscore and the one-based slot
            // number, e.g. 2_1 and 2_2.
            string key = ((int)(QuestIndexTableAccessor.Type.Random)).ToString() + "_" + (i+1).ToString();
            string questBanner = qbta.getBanner(key);
            
            string bannerName = questBanner + "_01";
            bannerSprite.setSize(200.0f, 200.0f);
            bannerSprite.load(AssetPathConverter.convertUnity3dUrl(questBanner, AssetCategory.Quest),
                      bannerName,
                      callbacks[i]);
            
            questText.Text = mta.getMessage(qbta.getDesc(key));
        }

        isValid_ = true;
    }

    void bannerLoadCallback1()
    {
        bannerItems_[0].renderer.enabled = true;
    }

    void bannerLoadCallback2()
    {
        bannerItems_[1].renderer.enabled = true;
    }

    public void hide()
    {
        // Only blocks further presses; root_ stays active.
        isValid_ = false;
    }
    /** 決定した */
    void onDecide(QuestIndexTableAccessor.Type type)
    {
        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        cache.CurrentQuestType = type;
        cache.cacheCompleteFlags((bool isFirstTime) => 
            {
                questSelect_.onDecide();
            }
        );
    }

    void onConfirmResult(WindowController.WindowResult result)
    {
        if(result.id == WindowController.WindowResultId.cancel)
        {
            isValid_ = true;
        }
        else
        {
            // CurrentQuestType was set by onConfirm before the window was opened.
            onDecide(Singleton<QuestDataCache>.Instance.CurrentQuestType);
        }

        // Runs on both outcomes and undoes the button lock and mask set in onConfirm.
        questSelect_.EnableButtonAll(true);
        questSelect_.visibleMask(false);
    }

    void onConfirm(QuestIndexTableAccessor.Type type)
    {      
        // isValid_ is cleared below and set again only by show or a cancelled confirm, so presses
        // are ignored while a confirm is pending.
        if(isValid_==false)
        {
            return;            
        }
        if(questSelect_.Transition.IsPlaying == true)
        {
            return;
        }
            
        questSelect_.EnableButtonAll(false);

        QuestDataCache cache = Singleton<QuestDataCache>.Instance;
        cache.CurrentQuestType = type;
        
        isValid_ = false;
        
        ServiceLocator<SoundPlayer>.Instance.sePlay("se080");
        // param is read when the press is handled; its quest and chapter ids are used after the
        // random quest info has been cached.
        QuestDataCache.ProgressParameter param = cache.QuestParameter;
        questSelect_.visibleMask(true);
        
        cache.cacheRandomQuestInfo(() =>
            {
                cache.cacheChapterData(param.questId_, param.chapterId_, 
                () =>
                {
                    ServiceLocator<WindowController>.Instance.create(confirmWindowAssetName_g, confirmWindowAssetName_g, 
                        null, true, false, false, onConfirmResult);
                });
            }
        );
    }

    public void onPushRandomButton()
    {
        // Each button is gated by its own on/off switch id; a disabled switch leaves the panel as
        // it is.
        if(!Singleton<OnOffTableAccessor>.Instance.checkEnable("pushrandom1",true))
        {
            return;
        }        
        onConfirm(QuestIndexTableAccessor.Type.Random);
    }

    public void onPushRandom2Button()
    {
        if(!Singleton<OnOffTableAccessor>.Instance.checkEnable("pushrandom2",true))
        {
            return;
        }        
        onConfirm(QuestIndexTableAccessor.Type.Random2);
    }
}
