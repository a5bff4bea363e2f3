/*
 * Drives the equipment card preview: it picks the art by base card id and grade, fills the
 * equipment status sprites and decides which action buttons show. mode_ is written by setPreview
 * and changeMode and read by the button helpers, so it must be set before they run. In Make mode
 * setConflateControl shows either conflate or evolution, while accession and skill accession stay
 * hidden for equipment. Locking and unlocking follow the same coroutine pattern as
 * CharacterConflatePreview_Character: wait for the server reply, then update the status, the
 * buttons and, in Sale mode, the sale list.
 */
using System.Collections;
using UnityEngine;

// <summary>
//装備作成のプレビューを行う
//装備のプレビュー
//ボタンによる機能の提供
// </sumamry>
public class CharacterConflatePreview_Equip : CharacterConflatePreviewRoot
{
    private EquipTableAccessor equipTable_;

    public UIButton conflate_;

    public UIButton evolution_;

    public UIButton accession_;

    public UIButton skillAccession_;

    public EquipStatusSprites parameterControll_;

    public UIButton protect;
    public UIButton protectRelease;

    private DeckMode.Mode mode_;
    
    public bool IsChangingProtect
    {
        get { return isChangingProtect_; }
    }
    private bool isChangingProtect_;

    public delegate void callbackProtectOrRelease();
    private callbackProtectOrRelease callbackProtectOrRelease_;

    public void setCallbackProtectOrRelease(callbackProtectOrRelease callback)
    {
        callbackProtectOrRelease_ = callback;
    }

    /// <summary>
    /// Unity runs Awake before Start, so the table is in place before this object's first Start
    /// call.
    /// </summary>
    private void Awake()
    {
        equipTable_ = Singleton<EquipTableAccessor>.Instance;
        isChangingProtect_ = false;
    }

    public override void setPreview(CharacterConflateBase baseObj, DeckMode.Mode deckMode)
    {
        //タイプのキャストミス回避
        if (baseObj.type != BaseType.Equip) return;

        // mode_ is set before setButtonsActive, which reads it for the cancel button.
        mode_ = deckMode;
        bool isConflate = (deckMode != DeckMode.Mode.Make);

        //ボタンの表示
        setButtonsActive(isConflate);
        if (deckMode == DeckMode.Mode.Sale)
        {
            cancel_.gameObject.active = false;
        }

        //装備のステータスを習得
        EquipStatus equipStatus = baseObj.Status as EquipStatus;
        string imageName_ = equipTable_.getImageName(equipStatus.BaseCardId, 
                                                     equipStatus.Grade);
        // The asset path is derived from the image name, and the same image name is passed on as
        // the name inside that asset.
        string assetName = AssetPathConverter.convertUnity3dUrl(imageName_);
        string immageName = imageName_;

        // Exactly one of the two protect buttons is shown, matching the Protect flag. Either
        // button may be unassigned.
        if (equipStatus.Protect)
        {
            if (null != protectRelease)
            {
                protectRelease.gameObject.SetActiveRecursively(true);
            }
            if (null != protect)
            {
                protect.gameObject.active = false;
            }
        }
        else
        {
            if (null != protect)
            {
                protect.gameObject.active = true;
            }
            if (null != protectRelease)
            {
                protectRelease.gameObject.SetActiveRecursively(false);
            }
        }
        changeProtectButton(baseObj.LastFablic);

        //プレビュー画像の変更
        base.setPreviewTexture(assetName, immageName);

        //プレビューパラメーター変更
        if (null != parameterControll_)
        {
            parameterControll_.setEquipStatusSprite(baseObj.Status as EquipStatus);
        }
        //強化ボタン制御
        setConflateControl(baseObj.LastFablic);
    }

    /// <summary>
    /// 削除ボタン変更
    /// </summary>
    /// <param name="fablic"></param>
    public override void changeRemove(CharacterConflateFablic fablic)
    {
        base.changeRemove(fablic);
        changeProtectButton(fablic);
    }

    /// <summary>
    /// Cancel shows only outside Make mode and never in Sale. The growth buttons show only in Make
    /// mode. Remove is hidden outside Make mode and otherwise left as it was.
    /// </summary>
    private void setButtonsActive(bool isConflate)
    {
        cancel_.gameObject.active = isConflate && mode_ != DeckMode.Mode.Sale;
        accession_.gameObject.active = !isConflate;
        skillAccession_.gameObject.active = !isConflate;
        conflate_.gameObject.active = !isConflate;
        evolution_.gameObject.active = !isConflate;
        if (isConflate)
        {
            remove_.gameObject.active = false;
        }
    }

    /// <summary>
    /// Accession and skill accession are always hidden; everything else acts only in Make mode.
    /// Below max level conflate is shown. At max level evolution is shown, enabled only below the
    /// equipment grade limit. Conflate is also disabled when DeckScene.canInDeckCharacter rejects
    /// the equipment code, and the remove button is then refreshed through the base class.
    /// </summary>
    private void setConflateControl(CharacterConflateFablic fablic)
    {
        //装備のステータスを習得
        EquipStatus equipStatus = (EquipStatus)fablic.ParentBase.Status;

        //素材になる場合は表示する必要がないので、falseにする
        accession_.gameObject.active = false;
        skillAccession_.gameObject.active = false;

        //作成画面のみの操作
        if (mode_ == DeckMode.Mode.Make)
        {
            if (equipStatus.Level < equipStatus.MaxLevel)
            {
                conflate_.gameObject.active = true;
                evolution_.gameObject.active = false;
            }
            else
            {
                conflate_.gameObject.active = false;
                evolution_.gameObject.active = true;
                if (null == fablic || equipStatus.Grade >= Singleton<DefinesTableAccessor>.Instance.getEquipGradeLimit())
                {
                    evolution_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
                else
                {
                    evolution_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }

            }

            if (null == fablic ||
                !DeckScene.canInDeckCharacter(equipStatus.equipCode))
            {
                conflate_.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
            else
            {
                conflate_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }

            base.changeRemove(fablic);
        }
    }

    /// <summary>
    /// Unlike setPreview, isConflate here is true in Make mode. Conflate, evolution and remove show
    /// in Make mode, and cancel shows outside it except in Sale. With no card selected, the whole
    /// preview object is deactivated.
    /// </summary>
    public override void changeMode(DeckMode.Mode mode)
    {
        mode_ = mode;
        bool isConflate = (mode == DeckMode.Mode.Make);
        GameObjectUtil.SetActiveRecursively(cancel_.gameObject, 
            !isConflate && mode != DeckMode.Mode.Sale);
        GameObjectUtil.SetActiveRecursively(conflate_.gameObject, isConflate);
        GameObjectUtil.SetActiveRecursively(evolution_.gameObject, isConflate);
        Compatibility.setActive(remove_.gameObject, isConflate);

        if (fablic_ != null)
        {
            if (isConflate)
            {
                setConflateControl(fablic_);
            }
            changeProtectButton(fablic_);
        }
        else
        {
            Compatibility.setActive(base.gameObject, false);
        }
    }

    /// <summary>
    /// Same rule as the character preview, but for EquipConflateLeaf and EquipSale posts. Both
    /// buttons are disabled in Storage mode, when there is no card, or when the card is in one of
    /// those posts; otherwise both are enabled.
    /// </summary>
    private void changeProtectButton(CharacterConflateFablic fablic)
    {
        if (mode_ == DeckMode.Mode.Storage ||
            null == fablic)
        {
            if (null != protect)
            {
                protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
            if (null != protectRelease)
            {
                protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
        }
        else
        {
            if (fablic.IsPost &&
                (fablic.PostObj.Type == PostType.EquipConflateLeaf ||
                fablic.PostObj.Type == PostType.EquipSale))
            {
                if (null != protect)
                {
                    protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
                if (null != protectRelease)
                {
                    protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
                }
            }
            else
            {
                if (null != protect)
                {
                    protect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
                if (null != protectRelease)
                {
                    protectRelease.SetControlState(UIButton.CONTROL_STATE.NORMAL);
                }
            }
        }
    }

    /// <summary>
    /// Success means the reply table holds this equipment's id among its values. Only then, after a
    /// 0.3 second pause, does Protect take the value isProtect. Every access to a protect button
    /// here first checks that the button is assigned.
    /// </summary>
    private IEnumerator protectOrRelease(bool isProtect)
    {
        isChangingProtect_ = true;
        DeckSale deckSale = null;
        if (mode_ == DeckMode.Mode.Sale)
        {
            deckSale = FindObjectOfType(typeof(DeckSale)) as DeckSale;
            if (null != deckSale)
            {
                deckSale.SaleButton.SetControlState(UIButton.CONTROL_STATE.DISABLE);
            }
        }
        EquipStatus changeStatus = fablic_.ParentBase.Status as EquipStatus;
        // The flag is true while the request runs; a failure puts back the value it had.
        bool wasProtect = changeStatus.Protect;
        changeStatus.Protect = true;

        //API通信処理
        bool end = false;
        bool success = false;
        ServiceLocator<RpcQueue>.Instance.reliable(
            (sender) =>
            {
                WebApiClient api = (WebApiClient)sender;
                api.setProtectEquips(
                    (result) =>
                    {
                        foreach (DictionaryEntry entry in (Hashtable)result)
                        {
                            if (entry.Value.ToString() == changeStatus.Id)
                            {
                                success = true;
                                break;
                            }
                        }
                        end = true;
                    }, isProtect, new[] { changeStatus.Id });
            }
        );

        //通信終了まで待つ
        while (!end)
        {
            yield return null;
        }

        if (success)
        {
            //強制的に少し待機(短すぎるとアニメが見えないので
            yield return new WaitForSeconds(0.3f);

            changeStatus.Protect = isProtect;

            bool selectingProtect = (fablic_.ParentBase.Status as EquipStatus).Protect;
            if (null != protectRelease)
            {
                protectRelease.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            if (null != protect)
            {
                protect.SetControlState(UIButton.CONTROL_STATE.NORMAL);
            }
            if (null != protectRelease)
            {
                protectRelease.gameObject.SetActiveRecursively(selectingProtect);
            }
            if (null != protect)
            {
                protect.gameObject.active = !selectingProtect;
            }
            // Equipment that is locked while it is still in the sale list is taken back out of it.
            if (mode_ == DeckMode.Mode.Sale &&
                selectingProtect &&
                null != deckSale &&
                deckSale.contains(fablic_))
            {
                fablic_.returnBase(false);
            }

            if (callbackProtectOrRelease_ != null)
            {
                callbackProtectOrRelease_();
            }
        }
        else
        {
            changeStatus.Protect = wasProtect;
        }

        // Runs on success and failure alike, so the sale button disabled at the start is
        // re-evaluated.
        if (mode_ == DeckMode.Mode.Sale && null != deckSale)
        {
            deckSale.updateSaleButton();
        }

        isChangingProtect_ = false;

    }

    
    /// <summary>
    /// The pressed button is disabled before the coroutine starts. On success both buttons are set
    /// back to NORMAL.
    /// </summary>
    public void protectCard()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se055");
        protect.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        StartCoroutine(protectOrRelease(true));
    }
    
    public void protectReleaseCard()
    {
        ServiceLocator<SoundPlayer>.Instance.sePlay("se056");
        protectRelease.SetControlState(UIButton.CONTROL_STATE.DISABLE);
        StartCoroutine(protectOrRelease(false));
    }
}
