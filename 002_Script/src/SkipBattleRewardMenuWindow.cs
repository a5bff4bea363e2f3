/*
 * Shows a window that lists up to eight awarded items, each with its name, count and an icon
 * loaded asynchronously. setup hides every renderer, sets the title, and wires the child UIButton
 * to onClose while leaving it disabled. setReward must come after setup, because setup creates
 * itemCounts_ and icon_. setReward copies the rewards, builds icons on plates "BaseMenu/01"
 * onward, shows the window, fills one row per item, hides the unused rows and enables the button.
 * The window closes from the button or from the timed auto close in Update; touching the mask
 * cancels the timer, and OnDestroy removes the icons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// スキップ ケータイ 戦闘後 報酬獲得 ウィンドウ
public class SkipBattleRewardMenuWindow : WindowBase 
{
	/// <summary>
	/// Number of plates, named "BaseMenu/01" to "BaseMenu/08"; it sizes icon_ and bounds the row
	/// loops.
	/// </summary>
	private const int plateMax_ = 8;

	
	public SpriteText message_g;		// 説明文その１
	
	
	/// <summary>
	/// Set on the first onClose so later calls do nothing, whether they come from the button or
	/// from each Update frame while auto close is armed.
	/// </summary>
	private bool isClose_ = false;
	private Hashtable rewardHash_;
	/// <summary>
	/// Copy of the reward counts keyed by item id; the order it enumerates in decides which plate
	/// each item lands on.
	/// </summary>
	private Dictionary<string, int> itemCounts_;
	/// <summary>
	/// One icon object per plate, created in loadIconFile and destroyed in unloadIconFile.
	/// </summary>
	private GameObject[] icon_;

	/// <summary>
	/// Time.time recorded when auto close was armed; Update measures elapsed time from it.
	/// </summary>
	private float timeForAutoClose_;
	private bool autoCloseFlag_;
	private float duration_ = 1.0f;

	private void Update()
	{
		// Example: armed at Time.time 10.0 with duration_ 1.0, the first frame where Time.time
		// exceeds 11.0 calls onClose.
		if( autoCloseFlag_ && duration_ < Time.time-timeForAutoClose_ ) {
			onClose();
		}
	}

	//-------------------------------------------------------------------------
	// Public Function
	//-------------------------------------------------------------------------
	public override bool setup(WindowController.WindowParameter winParam)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se070");
		itemCounts_ = new Dictionary<string, int>();
		// Fresh collections on every setup, so setReward depends on setup having run first.
		icon_ = new GameObject[plateMax_];

		// Everything stays hidden until setReward supplies the data.
		setDispAll(false);

		// 名称の設定
		setTextName(winParam.id);
		
		// ボタンの制御
		UIButton button = this.gameObject.GetComponentInChildren<UIButton>();
		if( null == button ) {
			// Returns false when no UIButton exists among the children.
			return false;
		}
		button.scriptWithMethodToInvoke = this;
		button.methodToInvoke = "onClose";
		// Kept disabled until setReward has filled the rows.
		button.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		autoCloseFlag_ = false;
		// A mask touch only stops the auto close timer; it does not close the window.
		setMaskCollisionCallback(autoCloseOff);
		
		return true;
	}

	//-------------------------------------
	// イベントボタン押下
	//-------------------------------------
	private void onClose()
	{
		if( false == isClose_ ) {
			isClose_ = true;
			this.IsCloseSePlay = false;
			ServiceLocator<SoundPlayer>.Instance.sePlay("se001");
			// The result is set before the close coroutine starts, so the caller receives close.
			result_.id = WindowController.WindowResultId.close;
			StartCoroutine("close", 0.0f);
		}
	}

	private void autoCloseOff()
	{
		autoCloseFlag_  = false;
	}

	/// <summary>
	/// Arming records the current time; passing false stops the timer but still stores duration,
	/// which defaults to one second.
	/// </summary>
	public void setAutoClose(bool autoCloseFlag, float duration = 1.0f)
	{
		if( autoCloseFlag ) {
			timeForAutoClose_ = Time.time;
		}
		duration_ = duration;
		autoCloseFlag_ = autoCloseFlag;		
	}

	public void setReward( Hashtable reward )
	{
		rewardHash_ = reward;

		if(rewardHash_.Count > plateMax_ ) {
			// More than eight rewards are only logged; processing continues.
			Debug.LogError("this window is reward limit " + plateMax_);
		}

		// ボタンの制御
		UIButton button = this.gameObject.GetComponentInChildren<UIButton>();
		if( null == button ) {
			// Without a button the window stays hidden, and a mask touch closes it.
			setMaskCollisionCallback(onClose);
			return;
		}
		//ローカルのリストに獲得アイテム名とそれに対応するアイコンファイルを登録しておく
		foreach(string itemId in rewardHash_.Keys) {
			// Each value must be a boxed int; any other boxed type throws InvalidCastException
			// when unboxed.
			int itemCount = (int)rewardHash_[itemId];
			itemCounts_[itemId] = itemCount;
		}
		//アイコンファイルをロードする
		loadIconFile();

		//ウィンドウ内の表示をおこなう
		setDispAll(true);
		//獲得アイテムを表示する
		int count = 0;
		// Walks itemCounts_ the same way loadIconFile does, so the text of row n sits on the same
		// plate as icon n.
		foreach(string itemId in itemCounts_.Keys) {
			string itemName = Singleton<ItemsTableAccessor>.Instance.getName(itemId);
			setTextMessage(count,itemName,itemCounts_[itemId]);
			count++;
		}
		//足りない行を非表示にしておく
		for(;count < plateMax_;count++) {
			setDispMessage(count,false);
		}
		if( null != button ) {
			button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	//終了時で表示していたアイコンを消す
	private void OnDestroy()
	{
		// Destroys the icons created in loadIconFile when the window object goes away.
		unloadIconFile();
	}

	//-------------------------------------
	// 名称設定
	//-------------------------------------
	private bool setTextName( string message )
	{
		bool isOk = false;
		GameObject nameObject = this.transform.FindChild("BaseMenu/Name/mess").gameObject;
		if( null == nameObject ) {
			return isOk;
		}

		SpriteText nameLabel = nameObject.GetComponent<SpriteText>();
		if( null != nameLabel ) {
			nameLabel.Text = message;
			isOk = true;
		}
		
		return isOk;
	}

	//-------------------------------
	// ウィンドウ表示ならびに非表示
	//-------------------------------
	private void setDispAll( bool status )
	{
		Renderer[] renderers = this.transform.GetComponentsInChildren<Renderer>();

		foreach(Renderer renderer in renderers) {
			renderer.enabled = status;
		}
	}

	//-------------------------------
	// ロードしたアイコンファイルを表示する
	//-------------------------------
	private void loadIconFile()
	{
		if(null == itemCounts_ || 0 == itemCounts_.Count) {
			return;
		}

		int count = 0;
		foreach(string itemId in itemCounts_.Keys) {
			// Stops at eight, so any extra rewards get no icon.
			if(count>=plateMax_) {
				break;
			}
			string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName(itemId);
			// count 0 maps to "BaseMenu/01" through the two-digit D2 format.
			Transform parent = this.transform.FindChild("BaseMenu/" + (count + 1).ToString("D2"));
			icon_[count] = new GameObject("icon");
			icon_[count].transform.parent = parent;
			icon_[count].transform.localPosition = new Vector3(-24f, 0f, -50f);
			icon_[count].transform.localRotation = Quaternion.identity;
			AsyncLoadSprite loadSpr = icon_[count].AddComponent<AsyncLoadSprite>();
			loadSpr.load(AssetPathConverter.convertUnity3dUrl(iconName));
			// Every icon is drawn at 64 by 64.
			loadSpr.setSize(64,64);
			count++;
		}
	}

	//-------------------------------
	// アイコンファイルを削除する
	//-------------------------------
	private void unloadIconFile()
	{
		// icon_ is still null if setup never ran.
		if(null == icon_) {
			return;
		}

		for(int i = 0;i < plateMax_;i++) {
			if(null != icon_[i]) {
				Destroy(icon_[i]);
				icon_[i] = null;
			}
		}
	}

	//-------------------------------
	// 文字表示非表示
	//-------------------------------
	private bool setDispMessage( int index, bool status )
	{
		bool isOk = false;

		string path = "BaseMenu/" + ( index + 1 ).ToString("D2");
		Transform parentObject = this.transform.FindChild( path );
		if( null == parentObject ) {
			return isOk;
		}

		Renderer[] renderers = parentObject.GetComponentsInChildren<Renderer>();

		foreach(Renderer renderer in renderers) {
			// Skips the plate's own renderer, so the plate itself stays visible while its texts
			// and icon are hidden.
			if(renderer == parentObject.renderer) {
				continue;
			}
			renderer.enabled = status;
		}
		isOk = true;

		return isOk;
	}

	/// <summary>
	/// Writes the name into the "item" child and the count into the "count" child of plate index +
	/// 1.
	/// </summary>
	private bool setTextMessage( int index, string itemName, int itemCount)
	{
		bool isOk = false;

		string path = "BaseMenu/" + ( index + 1 ).ToString("D2");
		Transform colorBar = this.transform.FindChild( path );
		if( null == colorBar ) {
			return isOk;
		}


		//文字の出力
		SpriteText  text = colorBar.FindChild("item").GetComponent<SpriteText>();
		if( null != text ) {
			text.Text = itemName;
		}

		//文字の出力
		text = colorBar.FindChild("count").GetComponent<SpriteText>();
		if( null != text ) {
			text.Text = itemCount.ToString();
		}
		isOk = true;

		return isOk;
	}
}
