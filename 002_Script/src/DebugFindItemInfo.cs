using UnityEngine;

public class DebugFindItemInfo : MonoBehaviour {
	// デバッグメニュー
	private DebugFindItemInfoMenu debugMenu_;
	public AsyncLoadSprite itemIcon_;
	
	// Use this for initialization
	void Awake() {
		// The menu is created in Awake so it exists when Start hands it the icon.
		debugMenu_ = new GameObject(typeof(DebugFindItemInfoMenu).Name).AddComponent<DebugFindItemInfoMenu>();
	}
	void Start() {
		debugMenu_.setup(ref itemIcon_);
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
