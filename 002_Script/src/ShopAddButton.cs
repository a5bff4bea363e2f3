/*
 * Implements a hold-to-repeat count button for a sale window. Start resolves the window on parent_
 * once, preferring ShopSaleWindow over ShopSaleSupportWindow. OnMouseDown plays a sound and starts
 * timing. While the button is held, Update adds middleCount_ each time 0.4 s of real time passes.
 * On release or exit, countExit adds a single-tap amount only if no repeat fired, then clears the
 * press state.
 */
using UnityEngine;

public class ShopAddButton : MonoBehaviour {
    //押下開始に何秒たったら、longTime(本当はmiddleTime)とするか 
    const float longTime = 0.4f;

    UIButton button_;
    float pressTime_; //停止時間とかの計算を行っている 
    int addCount_; //押し続けた回数 

	public int middleCount_;
	public int shortCount_;
	public GameObject parent_; // 上下ボタンのあるウインドウ
    
    bool isMouseDown = false; // onmousedown onmouseup

    ShopSaleWindow sale_;
    ShopSaleSupportWindow saleSupport_;

    void Start() {
        button_ = GetComponent<UIButton>();
        
        if (parent_.GetComponent<ShopSaleWindow>()) {
            sale_ = parent_.GetComponent<ShopSaleWindow>();
        } else if (parent_.GetComponent<ShopSaleSupportWindow>()) {
            saleSupport_ = parent_.GetComponent<ShopSaleSupportWindow>();
        }
    }

    void Update() {
        if (isMouseDown == false) {
            return;
        }
        // realtimeSinceStartup is unaffected by Time.timeScale, so repeats keep firing even if
        // game time is paused.
        if (Time.realtimeSinceStartup - pressTime_ > longTime) {
            if (sale_) {
                sale_.AddCount(middleCount_);
            } else if (saleSupport_) {
                saleSupport_.AddCount(middleCount_);
            }
            // Restarting the timer makes repeats fire every 0.4 s. For example, holding for 1 s
            // fires at about 0.4 s and 0.8 s, which is two middle adds.
            pressTime_ = Time.realtimeSinceStartup;
            addCount_++;
        }

    }


     void OnMouseDown() {
		if (!button_.controlIsEnabled) {
			return;
		}
        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");// SE読み下げ
		isMouseDown = true;
		pressTime_ = Time.realtimeSinceStartup;
	}
     void OnMouseUpAsButton() {
		if (!button_.controlIsEnabled) {
			return;
		}
		// PC版では onmousedown       onmouseup  の間に何も起こらなかった場合に呼びだされる
		// スマホ版は usemousedown     onmouseenter   onmouseup  の間に何も起こらなかった場（つづく）
		//　つづき onmouseenter   onmouseup   onmouseexit  のときに呼び出される
		// スマホ版は  onmousedownのあとにonmouseexitが来ることがある
		
        if (isMouseDown) {
            countExit();
        }
    }

	 void OnMouseExit() {
        if (isMouseDown) {
            countExit();
        }
    }
    
    //CountからExitまでの処理の共通化 
    void countExit(){
        // A single tap adds shortCount_ to ShopSaleWindow but a fixed 1 to ShopSaleSupportWindow.
        // A press that already repeated adds nothing more on release.
        if (addCount_ == 0) {
            if (sale_) {
                sale_.AddCount(shortCount_);
            } else if (saleSupport_) {
                saleSupport_.AddCount(1);
            }
        }
        pressTime_ = Time.realtimeSinceStartup;
        addCount_ = 0;
        // Clearing the flag stops Update from repeating and prevents a second countExit when both
        // mouse-up and exit arrive.
        isMouseDown = false;
    }




}
