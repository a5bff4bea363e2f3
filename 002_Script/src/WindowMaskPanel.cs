/*
 * Places an invisible button panel on the camera just behind a window and sizes it to the screen
 * plus 32 in each dimension. init leaves the panel inactive when operateFlag is true and active
 * otherwise. hitOn and hitOff then set the panel directly, whatever the flag. setHitCollider
 * switches panelObject's Collider if it has one. HitMaskCallback and setMaskCollisionCallback
 * write the same field, so the last one set is the one onMaskClicked runs.
 */
using UnityEngine;

// パネル本体がクリックを受け取れず、バックのマスクが受けてしまうことへの対策として、非表示物がクリックイベントを受け取る（パネル本体の判定がオフの時は反応しない）

public class WindowMaskPanel : MonoBehaviour {
	public GameObject panelObject;
    private bool operateFlag_ = false;

	public delegate void MaskCollisionCallback();
	private MaskCollisionCallback maskCollisionCallback_ = null;

    public WindowMaskPanel.MaskCollisionCallback HitMaskCallback
    {
        set { maskCollisionCallback_ = value; }
    }
	
	public bool IsOperate
	{
		get{ return operateFlag_;}
	}
	
    // Use this for initialization
    public void init(GameObject targetCamera,GameObject windowObject, bool operateFlag)
    {
		// The panel is kept on the camera just behind windowObject so clicks miss the window and hit it.
		this.transform.parent = targetCamera.transform;

        this.transform.position = new Vector3(targetCamera.transform.position.x,
											  targetCamera.transform.position.y,
											  windowObject.transform.position.z + 0.1f);

        // 最大範囲はディスプレイ解像度一杯一杯
        UIButton obj_button = panelObject.GetComponent<UIButton>();
        // panelObject must carry a UIButton. Its size is set only here, so later screen size
        // changes are not applied.
        obj_button.width  = Screen.width  + 32.0f;
        obj_button.height = Screen.height + 32.0f;

        operateFlag_ = operateFlag;

        if (operateFlag)
        {
            hitOff();
        }
        else
        {
            hitOn();
        }
        
	}
	
	// OnWindow中のみ有効
	public void hitOn (){
        panelObject.SetActive(true);
	}
	
	// 通常状態に戻す
	public void hitOff (){
        panelObject.SetActive(false);
	}
	
	// 判定をon/off
	public void setHitCollider(bool enable ){
		Collider objCol = panelObject.GetComponent<Collider>();
		// A panel without a Collider is left unchanged.
		if( null == objCol ){
			return;
		}
		objCol.enabled = enable;
	}
	
	// マスクが叩かれた時に動かす物
	public void setMaskCollisionCallback(MaskCollisionCallback callback) {
		maskCollisionCallback_ = callback;
	}
	
	// クリック判定点のOnClick送信用コールバック
	void onMaskClicked() {
		if (maskCollisionCallback_ != null) {
			maskCollisionCallback_();
		}
	}
}
