/*
 * Base component for windows that WindowController creates and tracks. It carries the result
 * returned to the opener, the mask, operate and only flags the controller reads when redrawing,
 * and the callback run on closing. close waits, plays the close sound, unregisters the window and
 * then calls back with result_. absoluteKill is the forced path that WindowController.removeAll
 * uses.
 */
using System.Collections;
using UnityEngine;

public class WindowBase : MonoBehaviour {
	protected WindowController.WindowResult result_ = new WindowController.WindowResult();
	
	#region 開く、閉じるの状態を持つ
	public bool IsClose { get; set; }
	#endregion
	
	#region バックマスク
	[SerializeField]
	private GameObject windowMaskPanel_ = null;
	#endregion
	#region 結果を返すコールバック
	private WindowController.WindowResultCallback resultCallback_ = null;
	#endregion
	
	#region
	private bool isOnly_ = false;
	private bool isOperate_ = false;
	private bool isMask_ = false;
	public bool IsMask { get { return isMask_; } }
	public bool IsOperate { get { return isOperate_; } }
	public bool IsOnly { get { return isOnly_; } }
	#endregion
	private bool isCloseSePlay_ = true;
	protected bool IsCloseSePlay { get { return isCloseSePlay_; } set { isCloseSePlay_ = value; } }
	#region プロパティ
	public WindowController.WindowResultCallback ResultCallback { set { resultCallback_ = value; } }
	public GameObject MaskPanel {
		get { return windowMaskPanel_; }
		set { windowMaskPanel_ = value; }		
	}
	#endregion

	//----------------------------
	
	#region 初期化
	void Awake()
	{
		// result_ is a struct, so init sets the empty name and the none result before a subclass
		// fills it.
		result_.init();
		
		IsClose = false;
	}
	
	
	/// ウィンドウが作られた瞬間によばれる
	public virtual bool setup(WindowController.WindowParameter parameter)
	{
		// Default does nothing; WindowController reaches overrides through BroadcastMessage with a
		// WindowParameter.
		return false;
	}
	
	/// 子供クラスで独自の何かをする場合にはoverrideで、
	/// 自分のclose => メインのclose　を呼びだしたい場合には
	/// １．基本クラスのcloseの呼び出し
	/// ２．当たり判定オフ
	/// ３．時間待ち
	/// ４．Windowのリストからの非登録
	/// ５．呼び出し元への返答ロジック
	/// と呼び出し順序を固定してください。
	/// それ以外にコールバックはとらない。
	public virtual IEnumerator close(float sec)
	{
		// Set before the wait, so drawWindow does not hide a window that is already closing.
		IsClose = true;
		
		// update onup を通過するまで待つ。
		yield return new WaitForSeconds(sec);
		
		// 閉じる音を再生する。
		if (isCloseSePlay_ && result_.id != WindowController.WindowResultId.ok) {
			// Plays for every result except ok, and only while IsCloseSePlay is true.
			ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		}
		
		// リストから取る。
		ServiceLocator<WindowController>.Instance.Remove(this);

		// コールバックを呼び出す
		if (resultCallback_ != null) {
			// Remove has already destroyed this object, but Unity defers Destroy to the end of the
			// frame, so the callback still runs.
			resultCallback_(result_);
		}
	}
	
	/// 強制的に呼ばれるkill
	public virtual void absoluteKill()
	{
		if (resultCallback_ != null) {
			// Forces the result to close; with no callback set, nothing happens.
			result_.id = WindowController.WindowResultId.close;
			resultCallback_(result_);
		}
	}
	
	/// コールバック
	protected void setMaskCollisionCallback(WindowMaskPanel.MaskCollisionCallback callback)
	{
		// Requires MaskPanel, which WindowController.create assigns, to carry a WindowMaskPanel.
		WindowMaskPanel script = MaskPanel.GetComponent<WindowMaskPanel>();
		script.HitMaskCallback = callback;
	
	}
	
	public void setMaskStaus(bool isMask, bool isOperate, bool isOnly)
	{
		isMask_ = isMask;
		isOperate_ = isOperate;
		isOnly_ = isOnly;
	}
		#endregion
	//----------------------------
}
