/*
 * Shows a building's production progress by swapping the building's model through stages as a
 * countdown timer advances. The producing building calls play, which looks up the stage asset
 * names for the product, starts a TimerUpdater timer for the seconds left until dueTime and
 * parents this object to the given transform. Each frame Update maps the timer's ratio to a stage
 * and loads that model when the stage changes. On completion the callback shows the final stage
 * and destroys this object, and if the building is gone, this object and the timer's object are
 * destroyed.
 */
using System.Collections;
using UnityEngine;

// 生産中の建物の上に表示するモデルのタイマー
public class PoliticProduceTimer : MonoBehaviour
{
    private Timer timer_; // 生産タイマー

    /// <summary>
    /// A weak reference to the building; its removal is detected by comparing the target with null.
    /// </summary>
    private System.WeakReference building_ = new System.WeakReference(null);

    // 残り時間
    public float RemainingTime
    {
        get
        {
            if (null == timer_)
            {
                return 0.0f;
            }
            return timer_.RemainingTime;
        }
    }

    private ArrayList assetNames_; // 生産段階ごとのモデルのアセット名
    /// <summary>
    /// Starts at -1 so the first changeProductModel call always loads a model.
    /// </summary>
    private int currentStep_ = -1;

    private void Awake()
    {
    }

    // Use this for initialization
    private void Start()
    {
        Vector3 pos = new Vector3(0.0f, 0.0f, -1000.0f);
        
        // Needs a parent: the point (0,0,-1000) is taken in the parent's local space and converted
        // to world space.
        pos = transform.parent.TransformPoint(pos);
        transform.position = pos;
    }

    // Update is called once per frame
    private void Update()
    {
        if(timer_ == null)
	    {
		    return;
	    }

        if((PoliticBuilding)building_.Target == null) //建物がなくなった時にモデルを破壊
	    {            
		    Object.DestroyObject(gameObject);
            Object.DestroyObject(timer_.gameObject);
		    return;
	    }

        if(assetNames_ == null) //生産モデルを変える必要がなければ何もしない
	    {
		    return;
	    }
        
        changeProductModel(timer_.Ratio);
    }

    // 生産を開始した建物から呼ばれる
    public void play(PoliticBuilding building, string produceId, long dueTime, Transform in_transform,Timer.Callback func)
    {
        building_.Target = building;

        assetNames_ = null;

        if(produceId !=string.Empty)
        {
            assetNames_ = building.Map.ProductTable.getAssetNames(produceId);
        }

        // 完了までの残り秒数
        int remainSec = (int)(dueTime - ServiceLocator<ClockTimer>.Instance.Sec);
        // E.g. dueTime 1000 with the clock at 940 leaves 60 seconds; zero or less means production
        // has already finished, so the final model is shown and the caller's callback runs at
        // once.
        if (remainSec <=0)
	    {
            // すでに完了している
            changeProductModel(1.0f);
            func();
            Object.DestroyObject (gameObject);
            return;
        }

        // 完了時にモデルを最終段階にして自分を破棄
        Timer.Callback callback = func;
        // Multicast delegate: func runs first, then this handler.
        callback += () =>
        {
            changeProductModel(1.0f);
            Object.DestroyObject(gameObject);
            return;
        };

        TimerUpdater updater = ServiceLocator<TimerUpdater>.Instance;
        timer_ = updater.play(remainSec, callback);

        // 建物の子にする
        transform.parent = in_transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    private void OnDestroy()
    {
        ServiceLocator<TimerUpdater>.Instance.deleteTimer(timer_);
    }

    private void changeProductModel(float ratio)
    {
        if(assetNames_ == null)
	    {
			return;
	    }

	    // 進捗から段階を求める
        int modelIndex = (int)(Mathf.Clamp(ratio, 0.0f, 1.0f) * (assetNames_.Count - 1) + 0.5f);
        // The model is loaded only when the stage changes, not on every frame.
        if(currentStep_ == modelIndex)
        {
            return;
        }

        currentStep_ = modelIndex;

        string assetName = (string)assetNames_[modelIndex];
        PoliticBuilding building = (PoliticBuilding)building_.Target;

        building.Model.load(assetName);
    }
}
