/*
 * Controls the UI shared by the conflate screens: the money display, the item panel, the auto-set
 * button and a debug-only auto-set button. The common objects are hidden in Awake, then shown by
 * conflateStart and hidden again by conflateEnd. AutoSetPostRestCount holds the number of empty
 * post slots and turns the auto-set button on or off. autoDoubleClickFablic reads that count while
 * it double-clicks each eligible card on the current page. Update and the debug methods only do
 * anything in debug mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckConflateCommon : MonoBehaviour
{
    public DeckScene deckScene_;
    
    public UIButton caneclButton;
    public GameObject commonObjs;

    public MoneyView moneyObj;

    public Transform    effectRoot_;

    public UIButton     maskObj_;

    // ÉAÉCÉeÉÄ
    public GameObject itemSelect_;
    public AsyncLoadSprite itemSprite_;
    public SpriteText itemName;
    public SpriteText itemEffect;

    // ÉJÅ[ÉhedìWäJ
    public UIButton autoSetButton;

    public UIButton debugAutoSetButton;

    /// <summary>
    /// Ç®ã‡ÇÃï\é¶
    /// </summary>
    public DeckConflateCommon()
        : base()
    {
    }

    /// <summary>
    /// Setting a value above zero enables the auto-set button. Zero or a negative value disables
    /// it.
    /// </summary>
    public int AutoSetPostRestCount
    {
        get
        {
            return postEmptyCount;
        }
        set
        {
            postEmptyCount = value;
            if (value > 0)
            {
                FriendWindow.setButtonEnable(autoSetButton, true);
            }
            else
            {
                FriendWindow.setButtonEnable(autoSetButton, false);
            }
        }
    }

    void Awake()
    {
        commonObjs.SetActiveRecursively(false);
    }

    /// <summary>
    /// Shows the shared objects and fills the money view with the player's gold.
    /// </summary>
    public void conflateStart(){
        commonObjs.SetActiveRecursively(true);
        // ÉvÉåÉCÉÑÅ[ÇÃèäéùã‡
        moneyObj.setHaveMoney(StatusView.Status.getResourceValue(UserStatus.resourcesGoldKeyName_g));
    }

    /// <summary>
    /// Resets the needed money to 0 before hiding the shared objects.
    /// </summary>
    public void conflateEnd(){
        moneyObj.setNeedMoney(0);
        commonObjs.SetActiveRecursively(false);
    }

    /// <summary>
    /// itemId must not be null, since its Length is read. An empty id hides the sprite and clears
    /// both texts.
    /// </summary>
    public void setItem(string itemId, int itemAmount, int useAmount)
    {
        if (itemId.Length == 0)
        {
            itemSprite_.renderer.enabled = false;
            itemName.Text = string.Empty;
            itemEffect.Text = string.Empty;

        }
        else
        {
            ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
            // The given id is mapped through the potion table to the real item id, which is used
            // for the sprite, the name and the message.
            string realId = Singleton<PotionTableAccessor>.Instance.getItemId(itemId);
            itemSprite_.load(AssetPathConverter.convertUnity3dUrl(realId), 1);
            itemSprite_.renderer.enabled = true;
            itemName.Text = itemAccessor.getName(realId);

            // The message format receives useAmount first and itemAmount second.
            itemEffect.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_ITEMUSE_AMOUNT"), useAmount, itemAmount);
        }
    }

    // ç≈ÇÁÇ¢å`âª Ç´ÇÈÇ¢Ç∆Ç±Ç‹Ç≈é©ìÆÉZÉbÉgÇ∑ÇÈ
    /// <summary>
    /// èdï°ÇÕÇµÇ»Ç¢ÅAéÊÇËã‡Ç≈Ç´ÇÈÇ±Ç∆
    /// </summary>
    public void autoDoubleClickFablic()
    {
        List<CharacterConflateBase> allBases = deckScene_.cards_.PageBases;

        foreach (CharacterConflateBase allbase in allBases)
        {
            CharacterConflateFablic fablic = allbase.LastFablic;

            // post ÇÃÇø
            if (fablic.IsPost || (!fablic.cardDraggable()))
            {
            }
            else
            {
                if ((DeckScene.checkVoiceChange(fablic).Length == 0) && (!DeckScene.isDoping(fablic)) && (!DeckScene.checkWildCard(fablic)))
                {
                    //DeckÇÃèÍçá
                    allbase.Deck.mode_.ModeObj.doubleClick(fablic, false);
                }
                else
                {
                    //Storageçásﬁí
                    if (deckScene_.mode_.mode == DeckMode.Mode.Storage)
                    {
                        allbase.Deck.mode_.ModeObj.doubleClick(fablic, false);
                    }
                    else
                    {
                        continue;
                    }
                }

                // postromea
                if (postEmptyCount == 0)
                {
                    break;
                }
            }
        }

        // The sound plays once per call, even if no card was set.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se051");
    }


    /// <summary>
    /// é©ìÆÉZÉbÉg
    /// </summary>
    /// <param name="msgId"></param>
    public void setAutoSetButtonPopup(string msgId)
    {
    }

    /// <summary>
    /// Backing field for AutoSetPostRestCount.
    /// </summary>
    private int postEmptyCount = 0;

    /// <summary>
    /// Holds the last visibility applied to the debug button, so SetActiveRecursively is called
    /// only when it changes.
    /// </summary>
    private bool isDebugVisible = false;

    void Update()
    {
        if (!ServiceLocator<Configs>.Instance.IsDebugMode)
        {
            return;
        }

        if (autoSetButton == null || deckScene_ == null)
        {
            return;
        }
        // ômîFÉ{É^ÉìÇÊÇËè¨&í∑ÉgÉäÉvÉã
        if ((!autoSetButton.gameObject.active) || deckScene_.mode_.mode == DeckMode.Mode.Storage)
        {
            if (debugAutoSetButton.gameObject.active)
            {
                isDebugVisible = false;
                debugAutoSetButton.gameObject.SetActiveRecursively(false);
            }
            return;
        }

        // Otherwise the debug button follows the clock timer's debug-draw flag.
        if (ServiceLocator<ClockTimer>.Instance.IsDebugDraw != isDebugVisible)
        {
            isDebugVisible = ServiceLocator<ClockTimer>.Instance.IsDebugDraw;
            debugAutoSetButton.gameObject.SetActiveRecursively(isDebugVisible);
        }
    }
    /// <summary>
    /// Disables the debug button while the mode asks for confirmation. If confirmed, it runs the
    /// auto set and re-enables the button after one second. If not, it re-enables the button at
    /// once.
    /// </summary>
    public void autoDoubleClickFablic_Debug()
    {
        debugAutoSetButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

        deckScene_.mode_.ModeObj.debugRun(_ =>
        {
            if (_) // OK
            {
                autoDoubleClickFablic();
                StartCoroutine(wait(1f)); // 1ïbë“ÇΩÇ»Ç¢Ç∆ç≈Ç‡èîÇ¢É{É^ÉìÇ≈écÇ¡ÇƒÇ´ÇƒÇÌÇØÇÃÇÌÇ©ÇÁÇÒÉäÉXÉN
            }
            else
            {
                debugAutoSetButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
        });
    }

    /// <summary>
    /// Re-enables the debug button after the given number of seconds.
    /// </summary>
    IEnumerator wait(float wait)
    {
        yield return new WaitForSeconds(wait);
        debugAutoSetButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);
    }

}
