/*
 * Makes one lottery menu entry clickable. Update hit-tests the mouse against a 96-pixel circle
 * around the entry's screen position. On a left-button release that other UI did not take, it
 * records the type in onikujiWork.Type_ and invokes the callback. update refreshes the shown soul
 * count.
 */
using UnityEngine;

public class onikujiMenuItem : MonoBehaviour {
    public BattleFixedString fixedString_g;

    bool bDisable_;
    const float selectCircleRadius_g = 96.0f;

    onikujiWork.OnikujiType onikujiType_;
    private System.Action<onikujiWork.OnikujiType> callback_;
    private onikujiWork worker_;

    //初期化
    public void init( onikujiWork.OnikujiType onikujiType, string mouseOverPrefabName, bool isOpen, onikujiWork worker, System.Action<onikujiWork.OnikujiType> callback ) {
        worker_ = worker;
        // Stores isOpen; Update reacts only when it is true, so entries never given init stay
        // inert.
        bDisable_ = isOpen;
        onikujiType_ = onikujiType;

        //コールバック登録
        callback_ = callback;

        //値設定
        if( this.fixedString_g != null ) {
            int soulCount = worker.getSoul( onikujiType_ );
            Debug.Log( "@@@@ " + soulCount.ToString() );
            fixedString_g.changeStr( soulCount.ToString() );
        }
    }

    void Update() {
        if( !bDisable_ ) { return; }
        // Menu mode is set together with onikujiWork.ActiveCamera_ by onikujiMaster.init, so the
        // camera isHit needs is in place before it runs.
        if( ( int )onikujiWork.Mode_ != ( int )onikujiWork.OnikujiMode.menu ) { return; }

        //判定チェック
        if( isHit() ) {
            //マウスの左が押された
            UIManager uiMgr = UIManager.instance;
            if( !uiMgr.DidAnyPointerHitUI() && !uiMgr.blockInput && Input.GetMouseButtonUp( 0 ) ){
                //種類登録
                onikujiWork.Type_ = onikujiType_;

                //コールバック呼びだし
                if( null != callback_ ) { callback_( onikujiType_ ); }
            }
        }
    }

    //判定
    bool isHit() {
        bool brc = false;
        //距離で判定
        Vector3 target_vector = onikujiWork.ActiveCamera_.WorldToScreenPoint( this.transform.position );

        float Hanx = target_vector.x - Input.mousePosition.x;
        float Hany = target_vector.y - Input.mousePosition.y;
        // Screen-space distance, e.g. centre (500,300) and mouse (560,380) give 100, outside the
        // 96 radius.
        float len =  Mathf.Sqrt( Hanx * Hanx + Hany * Hany );

        if( selectCircleRadius_g >= len ) {
            brc = true;
        }
        return brc;
    }

    public void update() {
        if( this.fixedString_g != null ) {
            int soulCount = worker_.getSoul( onikujiType_ );
            fixedString_g.changeStr( soulCount.ToString() );
        }
    }
}
