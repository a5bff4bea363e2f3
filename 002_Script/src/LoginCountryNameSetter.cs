/*
 * Builds a drum of 47 country names for the login country choice and reacts when it stops. Start
 * fills each drum plate's name from the message table, loads its non-active and active textures
 * into a CountryInfo, and creates a hidden icon for each plate, with both stored under the plate
 * name. Update watches the drum, sending hitcolor when it stops or unfocuscolor when it scrolls
 * again, with that country's colour from LoginCountrySelect.countryRGB. handler_selecting turns
 * the colour into a country id, shows or hides the matching icon and starts a fade Task, which
 * Update advances and removes once it has faded out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class LoginCountryNameSetter : LoginObserver {
	
	// 国の数
	private const int countryNum_g = 47;
	
	// 国名
	private DrumPicker nameDrum_;
	
	//ドラムが止まったときのプレートインデックス
	private int nDrumStopIdx_;
	
	/// <summary>
	/// Tracks one country's highlight as t moving between 0 and 1 at vec per second; with vec 6 a
	/// full fade takes about a sixth of a second. The first update only switches init to
	/// transActive, so the rise starts on the next frame.
	/// </summary>
	private class Task{
		public Task(CountryInfo info, LoginEnvironment env){
			this.env     = env;
			this.info    = info;
			state        = init;
		}
		
		public void init(){
			state = transActive;
		}
		
		public void terminate(){
			// 終了処理(選択状態のみにはならない)
		}
		
		public void active(){
			state = transActive;
		}
		
		public void nonActive(){
			state = transNonActive;
		}
		
		/// <summary>
		/// Returns true only after a fade-out reaches 0; a task that is reactivated before that
		/// keeps running.
		/// </summary>
		public bool update(){
			state();
			return bEnd;
		}
		
		private void wait(){}
		
		private void transActive(){
			t += Time.deltaTime * vec;
			if( t >= 1 ){
				t = 1;
				state = wait;
			}
		}
		
		private void transNonActive(){
			t -= Time.deltaTime * vec;
			if( t <= 0 ){
				t = 0;
				state = wait;
				bEnd = true;
			}
		}
		
		private LoginEnvironment env = null;
		private CountryInfo       info;
		private State             state;
		
		private GameObject        countryLargeName; // デキカル国名画像
		
		private float vec = 6;
		private float t;
		private bool  bEnd;
		
		private delegate void State();
	}
	
	public string activeCountryId = "none";
	private Dictionary<string, Task> activeTaskMap = new Dictionary<string, Task>();
	
	// Unityメソッド群
	private void Start () {
		curHandler = handler_selecting;
		accessor   = new LoginColorMapAccessor();
		var env    = GameObject.Find("LoginEnvironment");
		this.env   = env.GetComponent<LoginEnvironment>();
		
		messageTable_ = Singleton<MessageTableAccessor>.Instance;
		
		// ドラムの取得
		var drum        = transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>();
		drum.camera_    = GameObject.Find("LoginSceneCamera").GetComponent<Camera>();
		nameDrum_       = drum;
		// -1 means no stop has been reported yet; Update sets it to the drum index when the drum
		// halts.
		nDrumStopIdx_   = -1;
		
		//--------------------------------
		// ドラム情報セット
		//--------------------------------
		if( this.env.getCountryId().Length > 0 ){
			// Characters 7 and 8 of the stored country id are read as a one-based number; for
			// example '05' there selects drum index 4.
			drum.Number = int.Parse(this.env.getCountryId().Substring(7,2)) - 1;
		}
		
		// The positions below are set on the loaded object before it is instantiated, so the
		// copies made in the loop start from them.
		GameObject countryIconPref = SceneResources.load<GameObject>("characterIcon");
		LoginCharacterIcon icon = countryIconPref.GetComponent<LoginCharacterIcon>();
		icon.name_.transform.localPosition = new Vector3(145,-33,-70);
		icon.title_.transform.localPosition = new Vector3(145,156,-60);
		icon.icon_.transform.localPosition = new Vector3(140,53,-60);
		icon.gameObject.transform.FindChild("Indicator").transform.localPosition = new Vector3(145,-44,-60);
		icon.gameObject.transform.FindChild("Indicator/IconFrame").transform.localPosition = new Vector3(-4,95,10);
		icon.gameObject.transform.FindChild("Indicator/IconFrame").transform.localScale = new Vector3(1.6f,1.6f,1);
		
		// ドラム国旗、国名テキスト、国名テクスチャーのセット
		for(var nI = 0; nI < countryNum_g; nI++) {
			
			// 国名テキスト情報をセット
			string messageKey;
			int index = nI + 1;
			
			// Pads the number to two digits: plate 0 gives DOUBLECOUNTRY_MSG_01_NAME and plate 11
			// gives DOUBLECOUNTRY_MSG_12_NAME.
			if(index < 10){
				messageKey = "DOUBLECOUNTRY_MSG_0" + index + "_NAME";
			}else{
				messageKey = "DOUBLECOUNTRY_MSG_" + index + "_NAME";
			}
			
			var messageStr = messageTable_.getMessage(messageKey);
			var nameText   = drum.menuList_[nI].transform.FindChild("name").GetComponent<SpriteText>();
			
			MakeMiscComponent.changeSpriteTextTo18(nameText, false);
			nameText.Text  = messageStr;
			
			// ナンバリング以外のセット
			var countryInfo = new CountryInfo();
			
			// ナンバリング
			var trans = drum.transform.GetChild(nI);
			if ( trans == null ) {
				break;
			}
			
			var script   = transform.parent.GetComponent<MonoBehaviour>();
			var uiButton = trans.GetComponent<UIButton>();
			
			uiButton.scriptWithMethodToInvoke = script;
			
			var transName   = trans.name;
			// Characters 7 and 8 of the plate name pick the texture prefix and, parsed, give
			// countryIndex.
			var countryName = transName.Substring(7,2);
			var headerName  = "ui7_040_0" + countryName.ToString();
			countryInfo.countryIndex = int.Parse(countryName);
			
			string[] nameStr = new string[]{"2a", "2b", "2c", "2d"};
			// Each child of a plate keeps its own name as the non-active texture suffix; the
			// active suffix is 2 for a single child, otherwise 2a to 2d by child order.
			for(var nJ = 0; nJ < trans.childCount; nJ++){
				var childTrans 	  = trans.GetChild(nJ);
				var texSuffix     = childTrans.name;
				var nonActiveName = headerName + "_" + texSuffix;
				var nonActiveTex  = SceneResources.load<Texture>(nonActiveName);
				
				childTrans.gameObject.renderer.material.mainTexture = nonActiveTex;
				
				string activeSuffix;
				if(trans.childCount == 1) {
					activeSuffix = "2";
				}else {
					activeSuffix = nameStr[nJ];
				}
				var activeName    = headerName + "_" + activeSuffix;
				var activeTex     = SceneResources.load<Texture>(activeName);
				
				var info = new CountryInfo.Info();
				info.obj = childTrans.gameObject;
				info.activeTex = activeTex;
				info.nonActiveTex = nonActiveTex;
				countryInfo.infos.Add(info);
			}
			
			// Keyed by plate name; requestActive looks up the colour map's country id here, so
			// those ids must match the plate names.
			countryInfos.Add(transName, countryInfo);
			
			var image = (GameObject.Instantiate(countryIconPref) as GameObject).GetComponent<LoginCharacterIcon>();
			characterIcon_.Add(transName, image);
			image.setup(transName);
			image.gameObject.transform.parent = base.gameObject.transform.parent;
			image.gameObject.transform.localPosition = LoginCountryNameSetter.iconPosition_g;
			
			// 決定のエフェクトは出さない
			UnityEngine.Object.Destroy(image.gameObject.transform.FindChild("Indicator").gameObject);
			UnityEngine.Object.Destroy(image.gameObject.transform.FindChild("Indicator/IconFrame").gameObject);
			
			image.gameObject.SetActiveRecursively(false);
		}
		
		// An extra icon at the same position with its name, picture, attribute and title switched
		// off.
		var preCharacterIcon = (GameObject.Instantiate(countryIconPref) as GameObject).GetComponent<LoginCharacterIcon>();
		preCharacterIcon.gameObject.transform.parent = base.gameObject.transform.parent;
		preCharacterIcon.gameObject.transform.localPosition = LoginCountryNameSetter.iconPosition_g;
		preCharacterIcon.name_.gameObject.active = false;
		preCharacterIcon.icon_.gameObject.active = false;
		preCharacterIcon.attribIcon_.gameObject.active = false;
		preCharacterIcon.title_.gameObject.active = false;
	}
	
	private void Update() {
		
		/// ドラム監視
		if(nDrumStopIdx_ < 0) {
			
			// 停止中
			if(nameDrum_.IsScroll == false) {
				
				// Drum just stopped: the colour for its index is reported once and the index is
				// remembered so this branch does not repeat; for example stopping on 3 sends
				// countryRGB[3,0..2] with hitcolor.
				var stopIdx = nameDrum_.Number;
				handler("hitcolor",
					(int)LoginCountrySelect.countryRGB[stopIdx, 0],
					(int)LoginCountrySelect.countryRGB[stopIdx, 1],
					(int)LoginCountrySelect.countryRGB[stopIdx, 2],
					null);
				
				nDrumStopIdx_ = stopIdx;
			}
			
		} else {
			
			if(nameDrum_.IsScroll) {
				
				// Drum moved again: the country reported at the last stop is unfocused and the
				// script goes back to waiting for a stop.
				var stopIdx = nDrumStopIdx_;
				handler("unfocuscolor",
					(int)LoginCountrySelect.countryRGB[stopIdx, 0],
					(int)LoginCountrySelect.countryRGB[stopIdx, 1],
					(int)LoginCountrySelect.countryRGB[stopIdx, 2],
					null);
				
				nDrumStopIdx_ = -1;
			}
		}
		
		// マテリアルが読み込まれていなかったらフォントをデフォルトに戻す
		Material dumyMaterial = null;
		TextAsset xxxTexture = null;  // 理不尽な文字が表示される対策
		// Plates whose name text has lost its material or texture get the font setup from Start
		// applied again.
		for(int i = 0; i < countryNum_g; i++) {
			SpriteText tex = nameDrum_.menuList_[i].transform.FindChild("name").gameObject.GetComponent<SpriteText>();
			if(!tex.renderer.material || !tex.renderer.material.mainTexture) {
				if(dumyMaterial == null) {
					MakeMiscComponent.changeSpriteTextTo18(tex, false);
				}
			}
		}
		
		
		// Finished keys are gathered first because removing from a Dictionary while enumerating it
		// throws.
		List<string> finishTasks = new List<string>();
		foreach(var pair in activeTaskMap) {
			if(pair.Value.update()) {
				finishTasks.Add(pair.Key);
			}
		}
		
		foreach(var str in finishTasks) {
			activeTaskMap[str].terminate();
			activeTaskMap.Remove(str);
		}
	}
	
	private void requestActive(string countryId, int x, int y){
		
		// アクティブ化中のタスクの存在チェック
		if (activeTaskMap.ContainsKey(countryId)) {
			// An existing task, even one fading out, is turned back toward active instead of being
			// replaced.
			var task = activeTaskMap[countryId];
			task.active();
			
		} else {
			var task = new Task(countryInfos[countryId], env);
			activeTaskMap[countryId] = task;
		}
		
		if(characterIcon_.ContainsKey(countryId)) {
			LoginCountryAccessor loginCountryAcc = Singleton<LoginCountryAccessor>.Instance;
			characterIcon_[countryId].gameObject.SetActiveRecursively(true);
		}
	}
	
	private void requestNonActive(string countryId){
		
		// Without a running task there is nothing to fade, so the icon is also left as it is.
		if( !activeTaskMap.ContainsKey(countryId) ){
			return;
		}
		
		if (characterIcon_.ContainsKey(countryId)) {
			characterIcon_[countryId].gameObject.SetActiveRecursively(false);
		}
		
		activeTaskMap[countryId].nonActive();
	}
	
	// LoginObserver再定義
	public override void handler(string msg, int v0, int v1, int v2, Hashtable hash) {
		// Routes every message to curHandler, which Start sets to handler_selecting.
		curHandler(msg, v0, v1, v2, hash);
	}
	
	//-------------------------------------------------------
	//-- public callback methods
	public void handler_selecting(string msg, int v0, int v1, int v2, Hashtable hash){
		// The colour components become a lookup key, then a country id; an empty key ends the
		// call, and any message other than hitcolor or unfocuscolor is ignored.
		string key       = accessor.createKey(v0, v1, v2);
		string countryId = accessor.getKey(key);
		
		if( key == string.Empty ){
			return;
		}
		
		switch(msg){
		// 色が被ったときイベント
		case "hitcolor":
			int dummy0 = 0;
			int dummy1 = 0;
			requestActive(countryId, dummy0, dummy1);
			break;
		// アクティブから外れたとき
		case "unfocuscolor":
			this.requestNonActive(countryId);
			break;
		// 色が確定したとき
		case "decidecolor":
			break;
		default:
			break;
		}
	}
	
	//-------------------------------------------------------
	//-- delegate
	private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash);
	private Handler curHandler;
	
	private LoginColorMapAccessor accessor;
	private Dictionary<string, CountryInfo> countryInfos = new Dictionary<string, CountryInfo>();
	private Dictionary<string, LoginCharacterIcon> characterIcon_ = new Dictionary<string, LoginCharacterIcon>();
	private static readonly Vector3 iconPosition_g = new Vector3( 147.0f, -65.0f, 0.0f);
	
	private LoginEnvironment env;
	private MessageTableAccessor messageTable_;
	
	//参照メソッド
	public class CountryInfo {
		public int countryIndex;
		public List<Info> infos = new List<Info>();
		
		public class Info {
			public GameObject obj;
			public Texture activeTex;
			public Texture nonActiveTex;
		} 
	}
}
