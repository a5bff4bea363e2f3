/*
 * Holds the four buttons of one dialog layout and toggles their visibility. Each setter,
 * setButtonStatus and disableAll call SetActiveRecursively on a button's GameObject, so the
 * button's children follow it. MessageWindow rebinds these fields when it swaps in high-resolution
 * buttons, so later calls act on the new buttons.
 */
using UnityEngine;

//	必要なメンバー変数の置き場
public class MessageWindowStatus : MonoBehaviour
{
    public UIButton ok_g;
    public UIButton cancel_g;
    public UIButton yes_g;
    public UIButton no_g;

    public bool YesButtonEnabled
    {
        set { yes_g.gameObject.SetActiveRecursively( value ); }
    }

    public bool NoButtonEnabled
    {
        set { no_g.gameObject.SetActiveRecursively( value ); }
    }

    public bool OkButtonEnabled
    {
        set { ok_g.gameObject.SetActiveRecursively( value ); }
    }

    public bool CancelButtonEnabled
    {
        set { cancel_g.gameObject.SetActiveRecursively( value ); }
    }

    //	ボタンの表示設定
    public void setButtonStatus( bool isYes, bool isNo, bool isOk, bool isCancel )
    {
        yes_g.gameObject.SetActiveRecursively( isYes );
        no_g.gameObject.SetActiveRecursively( isNo );
        ok_g.gameObject.SetActiveRecursively( isOk );
        cancel_g.gameObject.SetActiveRecursively( isCancel );
    }

    /// <summary>
    /// Same effect as setButtonStatus(false, false, false, false).
    /// </summary>
    public void disableAll()
    {
        yes_g.gameObject.SetActiveRecursively( false );
        no_g.gameObject.SetActiveRecursively( false );
        ok_g.gameObject.SetActiveRecursively( false );
        cancel_g.gameObject.SetActiveRecursively( false );
    }
}
