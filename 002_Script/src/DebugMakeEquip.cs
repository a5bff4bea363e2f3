using UnityEngine;

public class DebugMakeEquip : MonoBehaviour {
	// デバッグメニュー
	private DebugMakeEquipMenu debugMenu_;
	
	// Use this for initialization
	void Awake() {
		// The menu is created in Awake and set up in Start, after every Awake has run.
		debugMenu_ = new GameObject(typeof(DebugMakeEquipMenu).Name).AddComponent<DebugMakeEquipMenu>();
	}
	void Start() {
		debugMenu_.setup();
	}
	void OnDestroy() {
	}
	
	// シーン開始時に呼ばれる
	public	void	setup(Callback callback) {
	}
	
	// 初期化
	public	void	init() {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
