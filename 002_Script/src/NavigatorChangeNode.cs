/*
 * Groups one or two NavigatorChangeNaviBtn buttons into a selectable node. setup first reparents
 * the buttons under new screen-anchored placement objects, then configures each button with its
 * navigator and "now setting" flag. enable forwards to both buttons, and onDecide relays a
 * received packet to callback.
 */
using UnityEngine;
using System.Collections;

public class NavigatorChangeNode : MonoBehaviour {
    public enum Type {
        Normal = 0 ,
        Rental,
    }

	//=========================================================================
	// Field.
	//=========================================================================

	//--- 任意で設定 ---
    public Type type = Type.Normal;

	//--- ゲームオブジェクト設定 ---
    public NavigatorChangeNaviBtn btn0 = null;
    public NavigatorChangeNaviBtn btn1 = null;

	//--- メッセージ設定 ---
	public delegate void Callback(Hashtable obj);
    public Callback callback = null;

	//=========================================================================
	// Function.
	//=========================================================================
	public void setup(string navigator0, bool isSetting0, string navigator1, bool isSetting1) {
        SetupSp();

        btn0.setup(navigator0, isSetting0);
        // The second button is configured only if it exists and a second navigator id was given;
        // otherwise it keeps its prefab state.
        if (btn1 != null && navigator1 != string.Empty) {
            btn1.setup(navigator1, isSetting1);
        }
	}

    void SetupSp() {
        // With two buttons, they are anchored at bottom-left and bottom-right, moved 192 units
        // toward the centre, and placed 30 units below the anchor.
        if (btn0 && btn1) {
            EZScreenPlacement parent0 = new GameObject().AddComponent<EZScreenPlacement>();
            parent0.transform.parent = transform;
            parent0.ignoreZ = true;
            parent0.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.Left;
            parent0.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.Bottom;
            parent0.PositionOnScreen ();

            EZScreenPlacement parent1 = new GameObject().AddComponent<EZScreenPlacement>();
            parent1.transform.parent = transform;
            parent1.ignoreZ = true;
            parent1.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.Right;
            parent1.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.Bottom;
            parent1.PositionOnScreen ();

            btn0.transform.parent = parent0.transform;
            btn0.transform.localPosition = new Vector3(192.0f, -30, 0);
            btn1.transform.parent = parent1.transform;
            btn1.transform.localPosition = new Vector3(-192.0f, -30, 0);
        } else if (btn0 && btn1 == null) {
            EZScreenPlacement parent0 = new GameObject().AddComponent<EZScreenPlacement>();
            parent0.transform.parent = transform;
            parent0.ignoreZ = true;
            parent0.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.Center;
            parent0.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.Bottom;
            parent0.PositionOnScreen ();

            btn0.transform.parent = parent0.transform;
            Vector3 pos = btn0.transform.localPosition;
            btn0.transform.localPosition = new Vector3(pos.x, -30, 0);
        }
    }

	void Start() {

	}

	void Update() {

	}

	public void enable(bool isEnable) {
		if (btn0 != null) {
			btn0.enable(isEnable);
		}
		if (btn1 != null) {
			btn1.enable(isEnable);
		}
	}

	/// <summary>
	/// A packet that is not a Hashtable reaches callback as null; callback must be assigned before
	/// this is called.
	/// </summary>
	void onDecide(System.Object obj) {
		Hashtable packet = obj as Hashtable;
		callback (packet);
	}
}
