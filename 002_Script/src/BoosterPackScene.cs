/*
 * Runs the booster pack screen. Start fades in, turns off the status view's my-page and timer
 * display, and queues a remains request. When the reply arrives it creates the pack object, starts
 * the BGM and fills the credit and character count texts. SetupSp runs right after the request is
 * queued, so the background, back button and menu buttons are laid out before the reply.
 * buyCredit, onBackScene, onDeck and OnNoticeSe return at once while worker_.on_ is set.
 * EnableButtonAll writes worker_.on_ as the inverse of its argument, so turning the buttons off
 * also blocks those handlers until a dialog callback turns them back on.
 */
using UnityEngine;

public class BoosterPackScene : MonoBehaviour
{

	// ---変数 

	// ---public変数 
	public SpriteText creditText_;		// 個数表示(credit
	public SpriteText characterText_;	// 武将の枚数

	// ---パック座標
	public Transform characterOnlyPos_;			// キャラのみの座標
	public Transform naviPos_;					// ナビゲーターの座標
	public BoosterPackObject character_;

	public BoosterPack_Work worker_;            //パック選択時の演出管理

	public UIButton colliderObject_;

	// ---コールバック用 
	public delegate void Callback();
	/// <summary>
	/// The click lambda reads this field when it fires, not when it is registered, so a null
	/// callback makes a click do nothing.
	/// </summary>
	private Callback callback_ = null;

	// コールバックのセット
	public void setColliderDelegate(Callback callback)
	{
		callback_ = callback;
		
		// UIButtonのコールバックの設定
		colliderObject_.SetValueChangedDelegate((obj)=>{
			if(callback_ !=  null) callback_.Invoke();
		});
	}
	
	/// <summary>
	/// コリジョンボタンの状態変更
	/// </summary>
	public void setEnableCollider(bool visible)
	{
		// Turning the button off only deactivates it. The collider keeps the size it was last
		// given.
		colliderObject_.gameObject.active = visible;
		if (visible)
		{
			//画面サイズに変更 Layout.適応で画面サイズが少しくらいボタンが余った時用に画面サイズにしておく
			BoxCollider coll = (BoxCollider)colliderObject_.collider;
			// Sizes the collider in screen pixels with depth 1, so the full-screen button catches
			// touches anywhere.
			coll.size = new Vector3((float)Screen.width, (float)Screen.height, 1.0f);
			colliderObject_.SetSize(Screen.width, Screen.height);
		}
	}

	// ---ボタン
	public UIButton noticeButton_; // お知らせボタン
	private UIButton creditButton_; // クレジットボタン
	private UIButton backButton_; // 戻るボタン
	private UIButton deckButton_; // デッキボタン

	// ---初期化 
	void Start()
	{
		//フェードイン
		ServiceLocator<Fader>.Instance.play(0.0f, 0.25f);

		//status
		var statusView = ServiceLocator<GloabalObjectRead>.Instance.StatusObject;
		if (statusView != null)
		{
			var status = statusView.GetComponent<StatusView>();
			status.enableGotoMypage(false);
			status.setTimerView(false);
		}

		// The callback's sender is cast to WebApiClient before the request is made.
		ServiceLocator<RpcQueue>.Instance.reliable(
			(sender)=>{
			var web = sender as WebApiClient;
			web.getRemains((_res) =>
				{
				// ▼▼▼ 引き継ぎ処理 ▼▼▼ //
				if ( _res == null )
				{
					// On a null reply nothing below runs: no pack object is created, no BGM starts
					// and the count texts stay as they are.
					return;
				}
				var hash = new HashAccessor((System.Collections.Hashtable)_res);
				var remains = hash.getHash("remains");
				var creditStepCount = hash.getHash("creditStepCount");
				var giftExtra = hash.getHash("receivedGiftExtra");

				// The full-screen collider is hidden before the pack object is shown.
				colliderObject_.gameObject.active = false;
				
				GameObject prefObj;
				GameObject boosterObject;
				prefObj = SceneResources.load<GameObject>("boosterObject");
				boosterObject = (GameObject)Instantiate(prefObj);
					
				character_ = boosterObject.GetComponent<BoosterPackObject>();
				// The "busho" entry of remains is passed as a string, together with the step
				// count, the gift-extra hash and the shared worker.
				character_.setUpBooster(BoosterPackObject.BoosterType.Character, remains["busho"].ToString(), creditStepCount, giftExtra, worker_);
				character_.transform.position = characterOnlyPos_.position;
				// Setting the parent after the position keeps the world position, so the pack
				// stays at characterOnlyPos_.
				character_.transform.parent = transform;

				//BGM再生
				startBgm();
	
				// クレジットの初期化
				UserStatus userData = Singleton<UserStatus>.Instance;
				MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
				creditText_.Text = string.Format(messageTable.getMessage("BOOSTER_MSG_CREDITCOUNT"), userData.getResourceValue(UserStatus.resourcesCreditKeyName_g));
				
				characterText_.Text = string.Format(messageTable.getMessage("BOOSTER_MSG_CHARACTERCOUNT"),userData.NowCharacterCount,userData.MaxCharacterCount);

				}
			);

			});

		// SPのセットアップ 
		SetupSp();
	}
	// SPのセットアップ 
	private void SetupSp()
	{
		//背景
		var bg = transform.FindChild( "bg" ).GetComponent<PackedSprite>();
		bg.SetSize( ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight );

		//戻るボタン 
		GameObject bbutton = GlobalButton.CreateBackButton(transform,this,"onBackScene");
		GlobalButton.LayoutRightTop(bbutton);
		backButton_ = GlobalButton.GetButton(bbutton);
		// This overrides the local position that LayoutRightTop set on the line before.
		backButton_.transform.localPosition = new Vector3(0f, -48f, -101f);
		
		// Every layout except Low moves the notice button and resizes and moves the credit panel
		// and both count texts.
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low)
		{
			noticeButton_.transform.localPosition = new Vector3(-93f, -243f, -21f);

			var creditObject = transform.FindChild("credit/bg").GetComponent<PackedSprite>();
			creditObject.SetSize(440f,112f);
			creditObject.transform.localPosition = new Vector3(-220f, 56f, -0.1f);
			characterText_.transform.localPosition = new Vector3(-423f, 73f, - 0.2f);
			creditText_.transform.localPosition = new Vector3(-423f, 46f, - 0.2f);
		}

		//メニュー 
		GameObject buttonLayoutPrefab = SceneResources.load<GameObject>("ButtonLayout");
		GameObject buttonLayout = (GameObject)GameObject.Instantiate(buttonLayoutPrefab);
		buttonLayout.transform.parent = this.transform;
		
		deckButton_ = buttonLayout.transform.Find("deckButtonLayout/deckButton").GetComponent<UIButton>();
		// Points the button's invoke target at this component, so its configured method runs on
		// this scene.
		deckButton_.scriptWithMethodToInvoke = this;
		
		creditButton_ = buttonLayout.transform.Find("creditButtonLayout/creditButton").GetComponent<UIButton>();
		creditButton_.scriptWithMethodToInvoke = this;

		// お知らせ
		string message = Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_INFORMATION");
		// The navigator notice opens on load only when the message is at least 10 characters long,
		// so an empty or short message skips it.
		if (message.Length >= 10)
		{
			// ナビのお知らせ
			this.OnNotice();
		}
	}

	// クレジット購入
	public void buyCredit()
	{
		//キャラパック展開中はボタンを通さない
		if(worker_.on_) return;
		// Turns off every button, and through EnableButtonAll sets worker_.on_, until the charge
		// dialog's callback refreshes the counts and turns them back on, whatever its result.
		this.EnableButtonAll(false);
		
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		var config = ServiceLocator<Configs>.Instance;
		// In the yahoo container the token is refreshed through the RPC queue before the dialog is
		// created. Otherwise the same dialog opens straight away.
		if (config.Container == Configs.ContainerType.yahoo)
		{
			ServiceLocator<RpcQueue>.Instance.predicable( (sender)=> {
				(sender as WebApiClient).refreshToken( (_)=>{
					ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g,CreditChargeDialog.prefabName_g,null, true, false,			false, 
					(result) => { this.setCreditAndCharacterNum(); this.EnableButtonAll(true); } );
				});
			});	
		}
		else {
			ServiceLocator<WindowController>.Instance.create(CreditChargeDialog.prefabName_g,CreditChargeDialog.prefabName_g,null, true, false,			false, 
			(result) => { this.setCreditAndCharacterNum(); this.EnableButtonAll(true); } );
		}
	}

	// 戻るボタン 
	public void onBackScene()
	{	
		//キャラパック展開中はボタンを通さない
		if(worker_.on_) return;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		// When the scene was reached through a launcher shortcut, it clears the booster shortcut
		// and returns to the previous scene. Otherwise it opens the Launcher with the buttons
		// turned off.
		if(ServiceLocator<LauncherManager>.Instance.IsShortCut())
		{
			//ランチャーから遷移していたらランチャーのショートカットを確認する必要がある
			ServiceLocator<LauncherManager>.Instance.ClearShortCut(LauncherManager.ShortCut.booster);
			stopBgm();
     		var ssc = ServiceLocator<StreamingSceneChanger>.Instance;
			var sceneName = ssc.PrevSceneName;
			// An empty previous scene or "deck" falls back to "politic". For example, arriving
			// from deck and pressing back leads to politic.
			if(sceneName == string.Empty || sceneName == "deck") {
				sceneName = "politic";
			}

			ServiceLocator<StreamingSceneChanger>.Instance.process(sceneName, 0.25f, null);
		}
		else
		{
			//クレジット更新の可能性があるので 
			EnableButtonAll(false);
			this.OnLauncher(); 
		} 
	}
	// ランチャーをだす 
	private void OnLauncher()
	{
		// Gives the Launcher this object's name and the method name TerminateScene. That method
		// only writes a log line.
		System.Collections.Hashtable args = new System.Collections.Hashtable();
		args.Add("Script", this.name);
		args.Add("Message", "TerminateScene");
		ServiceLocator<WindowController>.Instance.create("Launcher",
		                       string.Empty,
		                       args,
		                       true,
		                       false,
		                       false,
		                       (result)=>{
					// Only an ok result turns the buttons back on. Any other result leaves them
					// off and worker_.on_ set.
					if(result.id == WindowController.WindowResultId.ok) 
					{
						EnableButtonAll(true);
					}
		});
	}

	// シーン終了
	public void TerminateScene()
	{
		Debug.Log("boosterPack is TerminateScene");
	}

	// デッキへ移動
	public void onDeck()
	{
		//キャラパック展開中はボタンを通さない
		if(worker_.on_) return;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		stopBgm();

		// Sets the deck shortcut before the scene change.
		ServiceLocator<LauncherManager>.Instance.SetShortCut(LauncherManager.ShortCut.deck);

		ServiceLocator<StreamingSceneChanger>.Instance.process("deck", 0.25f, null);
	}

	//credit,charactrerの数字を設定する
	public void setCreditAndCharacterNum()
	{
		// Uses the same formatting as the reply handler in Start. It is called again after a
		// credit charge.
		UserStatus userData = Singleton<UserStatus>.Instance;
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		//クレジット表示(更新用 
		creditText_.Text = string.Format(messageTable.getMessage("BOOSTER_MSG_CREDITCOUNT"), userData.getResourceValue(UserStatus.resourcesCreditKeyName_g));
		
		//キャラクター更新: キャラ枚数は、キャラ枚数+未開封のパック枚数で表示する
		characterText_.Text = string.Format(messageTable.getMessage("BOOSTER_MSG_CHARACTERCOUNT"),userData.NowCharacterCount,userData.MaxCharacterCount);
		
		//boosterpack最前面位置更新
		character_.setUp();
	}

	// ナビゲータお知らせ
	private void OnNotice()
	{
		// The navigator window opens only if the global window camera object exists.
		if( ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject ) {
			ServiceLocator<WindowController>.Instance.create("navi",null,null,true,false,false,null);
		}
	}
	private void OnNoticeSe(){
		//キャラパック展開中はボタンを通さない
		if(worker_.on_) return;
		EnableButtonAll(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WindowController>.Instance.create("navi",null,null,true,false,false,
		                       (result)=>{
					             // Only a close result turns the buttons back on.
					             if(result.id== WindowController.WindowResultId.close){ 
					              EnableButtonAll(true);
				                 }
		                       });

	}
	//ボタン操作設定 
	public void EnableButtonAll( bool enable)
	{
		// This is the flag that the button handlers and BoosterPack_BuyButton check before they do
		// anything.
		worker_.on_ = !enable;
		backButton_.controlIsEnabled = enable;
		deckButton_.controlIsEnabled = enable;
		creditButton_.controlIsEnabled = enable;
		noticeButton_.controlIsEnabled = enable;

		//親子スクリプトで呼ばれてるので関数内で設定可能
		character_.EnableButtonAll(enable);
	}
	// Utility音楽のロード、再生 
	private void startBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_utility", 1.0f);
	}
	// Utility音楽の停止 
	private void stopBgm()
	{
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(1.0f);
	}

	//政略トップ移動
	public void onPushToPolitic()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		stopBgm();	
		string _sceneName = "politic";
		ServiceLocator<StreamingSceneChanger>.Instance.process(_sceneName, 0.25f, null);
	}
}
