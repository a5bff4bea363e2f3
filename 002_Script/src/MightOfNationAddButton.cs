/*
 * Turns press-and-hold on a button into repeated gold additions on the parent. A tap adds
 * shortCount_ on release; while held, every 0.4 seconds adds middleCount_ for the first 10 repeats
 * and longCount_ after that.
 */
using UnityEngine;

public class MightOfNationAddButton : MonoBehaviour
{
    const float longTime = 0.4f;

    public int longCount_;
    public int middleCount_;
    public int shortCount_;
    public MightOfNationDedicate parent_;

    UIButton button_;
    float pressTime_;
    int addCount_;

    bool isMouseDown;

    // Use this for initialization
	void Start()
    {
        button_ = GetComponent<UIButton>();
	}
	
	// Update is called once per frame
	void Update()
    {
        if (!isMouseDown) {
            return;
        }
        pressTime_ += Time.deltaTime;
        // For example, holding for one second adds middleCount_ at about 0.4 and 0.8 seconds;
        // releasing then adds nothing more because addCount_ is no longer 0.
        if (pressTime_ > longTime) {
            if (addCount_ >= 10) {
                parent_.addGold(longCount_);
            } else {
                parent_.addGold(middleCount_);
            }

            pressTime_ = 0.0f;
            addCount_ ++;
        }
    }

    void OnMouseDown()
    {
        if (!button_.controlIsEnabled) {
            return;
        }

        ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
        isMouseDown = true;
    }

    void OnMouseUpAsButton()
    {
        if (!button_.controlIsEnabled) {
            return;
        }

        if (isMouseDown) {
            countExit();
        }
    }

    /// <summary>
    /// Leaving the button ends the press as a release does, so a short press that moves off the
    /// button still adds shortCount_.
    /// </summary>
    void OnMouseExit()
    {
        if (isMouseDown) {
            countExit();
        }
    }

    void countExit()
    {
        // The tap amount applies only when no repeat has fired during this press.
        if (0 == addCount_) {
            parent_.addGold(shortCount_);
        }
        pressTime_ = 0.0f;
        addCount_ = 0;
        isMouseDown = false;
    }
}
