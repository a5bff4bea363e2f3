/*
 * Drives a bar of five classify filter buttons, c01 to c05, with a selection frame. A tap plays a
 * sound and then selects the button. Selecting records selectId_, hides the pressed button, moves
 * and animates the frame, and sends "changeClassify" with the id to the inventory window. The
 * window can also select a button by index through the public setSelectAnim(int), which plays no
 * sound. invalidClassify greys out every button and hides the frame. validClassify restores them
 * and re-hides the selected button by looking it up in the table that Start builds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InventoryClassify : MonoBehaviour {
    public enum InventoryClassifyId {
        c01,
        c02,
        c03,
        c04,
        c05,
    }
    /// <summary>
    /// Pairs a button with its classify id, so an index can be turned into both at once.
    /// </summary>
    private class ButtonData {
        public UIButton button_;
        public InventoryClassifyId id_;
        public ButtonData(UIButton button, InventoryClassifyId id) {
            button_ = button;
            id_ = id;
        }
    }
    public InventoryWindow win_g;

    // 各ボタン
    public UIButton class01_g;
    public UIButton class02_g;
    public UIButton class03_g;
    public UIButton class04_g;
    public UIButton class05_g;

    // 選択枠
    public PackedSprite select_g;

    // 選択されているアニメID
    public InventoryClassifyId selectId_;

    /// <summary>  選択中のボタンを引くためのテーブル </summary>
    private Hashtable	buttonTable_ = new Hashtable();

    // 初期化
    void Start()
    {
        // 選択ボタン検索用テーブルの作成
        buttonTable_.Clear();
        // The keys are the enum names, so selectId_.ToString() in validClassify finds the matching
        // button. The Clear just before keeps Add from throwing on duplicate keys if Start ever
        // runs again.
        buttonTable_.Add("c01",class01_g);
        buttonTable_.Add("c02",class02_g);
        buttonTable_.Add("c03",class03_g);
        buttonTable_.Add("c04",class04_g);
        buttonTable_.Add("c05",class05_g);
    }

    // 各ボタンを押した時
    void on01() { setSelectPos(class01_g, InventoryClassifyId.c01); }
    /// <summary>
    /// Each handler passes its own button together with the matching id, for example on02 passes
    /// class02_g and c02.
    /// </summary>
    void on02() { setSelectPos(class02_g, InventoryClassifyId.c02); }
    void on03() { setSelectPos(class03_g, InventoryClassifyId.c03); }
    void on04() { setSelectPos(class04_g, InventoryClassifyId.c04); }
    void on05() { setSelectPos(class05_g, InventoryClassifyId.c05); }

    // ボタンカテゴリ選択
    private void setSelectAnim(UIButton button, InventoryClassifyId id) {
        // Stored so that validClassify can find and hide the same button again after the bar is
        // re-enabled.
        selectId_ = id;
        
        enableClassifyButtonAll( true );          // ボタン有効化
        enableClassifyButton( button, false );    // 選択ボタン無効化
        
        // 選択枠を移動する
        Vector3 pos = button.transform.localPosition;
        // The frame copies the button position with z moved by -0.175, giving it its own depth
        // above the button.
        pos.z -= 0.175f;
        select_g.transform.localPosition = pos;
        
        // アニメを設定する
        select_g.PlayAnim(id.GetHashCode());

        // The window is notified last, after the bar's visuals are already updated.
        win_g.SendMessage("changeClassify", id);    // 選択カテゴリ通知
    }

    private void setSelectPos(UIButton button, InventoryClassifyId id) {
        // The sound plays only on this tap path. The index-based setSelectAnim skips it.
        ServiceLocator<SoundPlayer>.Instance.sePlay("se020");   // Se再生
        setSelectAnim(button, id);
    }

    public void setSelectAnim( int filterIndex )
    {
        List<ButtonData> buttonDataList = new List<ButtonData>()
        {
            new ButtonData( class01_g, InventoryClassifyId.c01 ),
            new ButtonData( class02_g, InventoryClassifyId.c02 ),
            new ButtonData( class03_g, InventoryClassifyId.c03 ),
            new ButtonData( class04_g, InventoryClassifyId.c04 ),
            new ButtonData( class05_g, InventoryClassifyId.c05 ),
        };

        // Index 0 maps to c01 and index 4 to c05. Negative values and values of 5 or more leave
        // the selection unchanged.
        if( filterIndex < 0 || filterIndex >= buttonDataList.Count )
        {   // ダミー以外のアニメ選択
            return;
        }

        setSelectAnim( buttonDataList[ filterIndex ].button_
                     , buttonDataList[ filterIndex ].id_ );
    }

    // ボタン無効/有効
    void enableClassifyButtonAll(bool flg)
    {
        // Buttons not assigned in the inspector are skipped here. enableClassifyButton does no
        // such check.
        if(class01_g != null) class01_g.gameObject.active = flg;
        if(class02_g != null) class02_g.gameObject.active = flg;
        if(class03_g != null) class03_g.gameObject.active = flg;
        if(class04_g != null) class04_g.gameObject.active = flg;
        if(class05_g != null) class05_g.gameObject.active = flg;
    }

    // ボタン無効/有効
    void enableClassifyButton(UIButton button, bool flg) { 
        button.gameObject.active = flg; 
    }
    
    // ボタン無効(Disable)
    public void invalidClassify()
    {
        // After this, all five buttons are active but DISABLED, so they show greyed out, and the
        // frame is hidden.
        select_g.gameObject.active = false;
        
        enableClassifyButtonAll( true );          // ボタン有効化
        if(class01_g != null) class01_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if(class02_g != null) class02_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if(class03_g != null) class03_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if(class04_g != null) class04_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
        if(class05_g != null) class05_g.SetControlState(UIButton.CONTROL_STATE.DISABLED);
    }
    
    // ボタン有効(Enable)
    public void validClassify() 
    {
        if(class01_g != null) class01_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        if(class02_g != null) class02_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        if(class03_g != null) class03_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        if(class04_g != null) class04_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        if(class05_g != null) class05_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
        
        //  選択枠の有効化とボタンの無効化
        select_g.gameObject.active = true;                                          // 選択枠有効化
        // This depends on Start having filled buttonTable_. Before Start runs, the lookup finds
        // nothing.
        UIButton button = (UIButton)buttonTable_[selectId_.ToString()];    // 選択ボタン
        enableClassifyButton(button, false);                                        // 選択ボタン無効化
    }
}
