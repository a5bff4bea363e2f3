/*
 * Drives the login confirmation screen. Start fills the character portrait, its frame, the colour
 * panel, the name text and the large country name from LoginEnvironment, then sizes and places
 * sprites for the configured layout. Update runs whichever State delegate is current, starting
 * idle. The three change buttons only record an id that a caller reads through getButtonId. The
 * final decide button locks the collected buttons and moves through decide, waitVoiceEnd and
 * finish: it plays the character's default voice and then asks the environment to create the
 * player, and isDecided turns true once that request reports success.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class LoginComfirmation : LoginObserver {
	public const int ChangeNameId    = 0;
	public const int ChangeCountryId = 1;
	public const int ChangePageboyId = 2;
	
	//コールバック ゲーム開始に移行
	public bool isDecided() { return isFinish_;}
	/// <summary>
	/// Set only from the createNewPlayer callback, so it stays false while the voice plays and if
	/// the request reports failure.
	/// </summary>
	private bool isFinish_ = false;
	
	private bool    bPlayFinishVoice        = false;
	
	private void Start() {
		// Starts idle; nothing happens until onFinalDecide swaps in decide.
		state = new State(waitDecide);
		
		env = GameObject.Find("LoginEnvironment").GetComponent<LoginEnvironment>();
		
		//pageboy
		SimpleSprite pageboyRenderer = transform.Find("Pageboy").GetComponent<SimpleSprite>();
		pageboyRenderer.renderer.material.mainTexture = env.getBushoTexture();
		pageboyRenderer.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		pageboyRenderer.renderer.enabled = true;
		
		//設定画面のレイアウト調整
		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
		
		Vector2 texSize = Vector2.zero;
		Vector2 renderSize = new Vector2(0,1024);
		Vector2 imageSize = new Vector2(1024,896);
		
		float offsetY = 0;
		// Low layout uses a half-size texture (512x448) and shifts the portrait 32 units down;
		// every other layout uses 1024x896 and shifts it 64 down.
		switch(layout){
		case Configs.LayoutType.Low:
			texSize = new Vector2(512,448);
			offsetY = -32f;
			break;
		default:
			texSize = new Vector2(1024,896);
			offsetY = -64f;
			break;
		}
		
		pageboyRenderer.supposedTextureSize = new Vector2(1024, 1024);
		pageboyRenderer.Setup(texSize.x, texSize.y, renderSize, imageSize);
		
		Vector3 posi = pageboyRenderer.transform.localPosition;
		pageboyRenderer.transform.localPosition = new Vector3(posi.x, posi.y + offsetY, posi.z);
		
		//pageboy frame
		SimpleSprite pageboyFrameRenderer = transform.Find("PageboyFrame").transform.Find("PageboySprite").GetComponent<SimpleSprite>();
		pageboyFrameRenderer.renderer.material.mainTexture = env.getNavigatorColorTexture();
		pageboyFrameRenderer.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		pageboyFrameRenderer.renderer.enabled = true;
		
		//attriute (旧属性。今は色表示)
		SimpleSprite attrRenderer = transform.Find("Attribute").GetComponent<SimpleSprite>();
		attrRenderer.renderer.material.mainTexture = env.getBushoAttributeBGTexture();
		attrRenderer.renderer.material.color = new Color(1f, 1f, 1f, 1f);
		attrRenderer.renderer.enabled = true;
		
		GameObject nameText = GameObject.Find("NameText");
		nameText.GetComponent<SysFontText>().Text = env.getName();
		
		GameObject largeName = GameObject.Find("LargeName").gameObject;
		largeName.renderer.material.mainTexture = env.getCurCountryLargeNameTexture();
		
		// Must run before the button scan below: in non-Low layouts it replaces the four buttons
		// with new instances under the same names, so the list ends up holding the live
		// replacements.
		buildHierarchy();
		
		string[] buttonInstances = new string[] {
			"ChabgePageboyButton",
			"ChangeCountryButton",
			"ChangeNameButton",
			"FinalDecideButton"
		};
		
		// Names not found, or objects without a UIButton, are skipped, so the list may hold fewer
		// than four buttons.
		foreach(string ins in buttonInstances){
			Transform trs = transform.FindChild(ins);
			if( trs == null ){
				continue;
			}
			GameObject buttonObject = trs.gameObject;
			UIButton bt = buttonObject.GetComponent<UIButton>();
			if( bt == null ){
				continue;
			}
			buttons.Add(bt);
		}
	}
	
	//階層
	//HeaderLayoutObj( EZScreenPlacement )
	//   |---Header
	//
	//MarqueeLayoutObj( EZScreenPlacement )
	//   |---Marquee
	//
	//LargeName
	//
	//PageboyFrame
	//   |---PageboySprite
	//
	//ChhangePageboyButton
	//ChhangeCountryButton
	//ChhangeNameButton
	//FinalDecideButton
	//
	private void buildHierarchy(){
		// Wraps Header and Marquee in new parent objects carrying EZScreenPlacement so they stick
		// to the top of the screen, then places the buttons, large name and pageboy frame for the
		// layout.
		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
		
		Transform trs;
		UIButton uiBtn;
		
		//Header
		GameObject headerLayoutObj = new GameObject("HeaderLayout");
		headerLayoutObj.transform.parent = transform;
		trs = transform.FindChild("Header");
		trs.parent = headerLayoutObj.transform;
		// Zeroed so the sprite sits exactly on the placement point; the upper-left anchor then
		// puts its corner there.
		trs.localPosition = Vector3.zero;
		PackedSprite pSprite = trs.GetComponent<PackedSprite>();
		pSprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT );
		pSprite.Setup(225,75);
		EZScreenPlacement ezLayout = headerLayoutObj.AddComponent<EZScreenPlacement>();
		ezLayout.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		ezLayout.relativeTo.vertical   = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		ezLayout.ignoreZ               = true;
		ezLayout.renderCamera          = transform.Find("/LoginSceneCamera").GetComponent<Camera>();
		
		//Marquee
		GameObject marqueeLayoutObj = new GameObject("MarqueeLayout");
		marqueeLayoutObj.transform.parent = transform;
		trs = transform.FindChild("Marquee");
		trs.parent = marqueeLayoutObj.transform;
		trs.localPosition = Vector3.zero;
		pSprite = trs.GetComponent<PackedSprite>();
		pSprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
		pSprite.Setup(400,40);
		ezLayout = marqueeLayoutObj.AddComponent<EZScreenPlacement>();
		ezLayout.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
		ezLayout.relativeTo.vertical   = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		ezLayout.ignoreZ               = true;
		ezLayout.renderCamera          = transform.Find("/LoginSceneCamera").GetComponent<Camera>();
		
		//Button
		GameObject newButton;
		// Low layout keeps the buttons placed in the scene; other layouts swap each for its _mid
		// prefab and set new positions, three in a column at x 386 and the decide button at x 164.
		switch(layout){
		case Configs.LayoutType.Low:
			break;
		default:
			trs = transform.FindChild("ChabgePageboyButton");
			newButton = this.changeButton(trs, "ChangePageboyButton_mid");
			newButton.transform.localPosition = new Vector3(386f, -140f, -10f);
			
			trs = transform.FindChild("ChangeCountryButton");
			newButton = this.changeButton(trs, "ChangeCountryButton_mid");
			newButton.transform.localPosition = new Vector3(386f, -35f, -10f);
			
			trs = transform.FindChild("ChangeNameButton");
			newButton = this.changeButton(trs, "ChangeNameButton_mid");
			newButton.transform.localPosition = new Vector3(386f, 70f, -10f);
			
			trs = transform.FindChild("FinalDecideButton");
			newButton = this.changeButton(trs, "FinalDecideButton_mid");
			newButton.transform.localPosition = new Vector3(164f, -140f, -10f);
			break;
		}
		
		//LargeName
		trs = transform.FindChild("LargeName");
		trs.localPosition = new Vector3(0, -190, -30);
		switch(layout){
		case Configs.LayoutType.Low:
			trs.localPosition = new Vector3(0f, -190f, -30f);
			break;
		default:
			trs.localPosition = new Vector3(0f, -252f, -30f);
			break;
		}
		
		//PageboyFrame
		trs = transform.FindChild("PageboyFrame");
		// Only Low resizes the frame and its inner sprite; other layouts just move the frame to y
		// -14 instead of the Low position at y 7.
		switch(layout){
		case Configs.LayoutType.Low:
			trs.localPosition = new Vector3(164f, 7f, -10f);
			SimpleSprite spr;
			spr = trs.GetComponent<SimpleSprite>();
			spr.Setup(86f, 108f, new Vector2(0f, 138f), new Vector2(112f, 138f));
			trs = transform.FindChild("PageboyFrame/PageboySprite");
			spr = trs.GetComponent<SimpleSprite>();
			spr.Setup( 68.4f, 93.6f, new Vector2(0,120f), new Vector2(90,120f));
			break;
		default:
			trs.localPosition = new Vector3(164f, -14f, -10f);
			break;
		}
	}
	
	/// <summary>
	/// Replaces the button at trs with a fresh instance of the named prefab, under the same parent
	/// and name, carrying over the old button's callback target, method and position.
	/// </summary>
	private GameObject changeButton(Transform trs, string instanceName) {
		UIButton uiBtn = trs.GetComponent<UIButton>();
		
		// ボタンをロード
		GameObject newButton = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>(instanceName));
		newButton.transform.parent = trs.parent;
		newButton.name = trs.gameObject.name;
		// The old object is renamed because Destroy only takes effect at the end of the frame, and
		// until then a later FindChild by the same name could still return it.
		trs.gameObject.name += "_dust";
		
		// ボタンのコールバックメソッドを同期
		UIButton newUiButton = newButton.GetComponent<UIButton>();
		newUiButton.scriptWithMethodToInvoke = uiBtn.scriptWithMethodToInvoke;
		newUiButton.methodToInvoke           = uiBtn.methodToInvoke;
		
		// 位置情報を同期
		newButton.transform.localPosition = trs.localPosition;
		
		// 旧ボタンを削除
		GameObject.Destroy(trs.gameObject);
		return newButton;
	}
	
	private void Update() {
		state();
	}
	
	private void waitDecide(){
		
	}
	
	private void decide(){
		//決定ボイスを再生してから、サーバーにてプレイヤー情報作成を送信
		CharacterTableAccessor dataTable = Singleton<CharacterTableAccessor>.Instance;
		
		BattleVoiceInfo voiceInfo = new BattleVoiceInfo();
		voiceInfo.keyName = "test";
		voiceInfo.type = VoiceTableAccessor.VoiceScene.Appearance;
		voiceInfo.voiceId = dataTable.getDefaultVoice(env.getBushoId());
		
		// Switching first means decide runs only once; waitVoiceEnd then polls until the voice
		// callback has filled decideVoice.
		state = waitVoiceEnd;
		env.playVoice(voiceInfo, delegate(BattleVoiceManager.Voice voice) {
			decideVoice = voice;
		});
	}
	
	/// <summary>
	/// Sends the create-player request once the decide voice has finished; moving to finish right
	/// after keeps the request from being sent twice, while the result arrives later through the
	/// callback.
	/// </summary>
	private void waitVoiceEnd(){
		//ボイスが終わるのを待って、プレイヤー情報作成を送信
		if( decideVoice != null && decideVoice.isEnd()){
			env.createNewPlayer(delegate(bool isOK) {
				isFinish_ = isOK;
			});
			state = finish;
		}
	}
	
	private void finish(){
	}
	
	/// <summary>
	/// Each change button plays the click sound and records its id for getButtonId; the state
	/// machine is left untouched.
	/// </summary>
	private void onChangeName() {
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		LoginDebug.Log("Change Name.");
		backButtonId = ChangeNameId;
	}
	
	private void onChangeCountry() {
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		LoginDebug.Log("Change Country.");
		backButtonId = ChangeCountryId;
	}
	
	private void onChangePageboy() {
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_click);
		LoginDebug.Log("Change Pageboy.");
		backButtonId = ChangePageboyId;
	}
	
	private void onFinalDecide() {
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_finalDecide);
		LoginDebug.Log("Final Decide.");
		
		// 全てのボタンを押せないようにする
		foreach(UIButton button in buttons) {
			// Disables every collected button so no further change or decide clicks arrive while
			// the voice and the player request run.
			button.controlIsEnabled = false;
		}
		state = decide;
	}
	
	//コールバック　戻るボタンID返却
	public int getButtonId(){return backButtonId;}
	
	/// <summary>
	/// -1 until a change button is pressed; afterwards it holds the most recent of ChangeNameId,
	/// ChangeCountryId or ChangePageboyId.
	/// </summary>
	private int backButtonId = -1;
	private System.Collections.Generic.List<UIButton> buttons = new System.Collections.Generic.List<UIButton>();
	
	private LoginEnvironment env;
	private BattleVoiceManager.Voice decideVoice;
	private GUISysfontReplacer GUISysfontReplacer_;
	
	/// <summary>
	/// Update calls this unconditionally, so it has to be set before the first Update, which Start
	/// does.
	/// </summary>
	private State    state;
	private delegate void State();
}
