/*
 * Drives the country-name drum on the migration screen. Start fills the drum's 47 entries with
 * names, collects each country's map textures and builds a hidden character icon per country.
 * Update watches the drum: when it stops, it sends "hitcolor" with that entry's RGB through
 * handler, and when it scrolls again it sends "unfocuscolor" for the same entry. handler_selecting
 * maps the RGB to a country id through the color map, then starts or fades out a per-country Task
 * that shows a ranking text. Countries MigrateEnv does not allow are hidden in Start and skipped
 * by handler_selecting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MigrateCountryNameSetter : LoginObserver
{
	/// <summary>
	/// Signature shared by the message handlers; handler forwards each message to whichever one
	/// curHandler holds.
	/// </summary>
	private delegate void Handler( string msg, int v0, int v1, int v2, Hashtable hash );
	private Handler curHandler;

	/// <summary>
	/// Per-country data built in Start: the country's two-digit number and, for each map part, its
	/// object with an active and a non-active texture.
	/// </summary>
	public class CountryInfo {
		public class Info {
			public GameObject obj;
			public Texture activeTex;
			public Texture nonActiveTex;
		}
		public int countryIndex;
		public List<Info> infos = new List<Info>();
	}
	public string activeCountryId = "none";
	/// <summary>
	/// Keyed by the drum child's transform name, while requestActive looks up with the color-map
	/// id, so those names must match the ids.
	/// </summary>
	private Dictionary<string, CountryInfo> countryInfos = new Dictionary<string, CountryInfo>();
	/// <summary>
	/// Countries whose rank text is showing or fading; Update removes a Task once it has faded out
	/// fully.
	/// </summary>
	private Dictionary<string,Task> activeTaskMap = new Dictionary<string,Task>();
	private LoginColorMapAccessor accessor;
	private LoginEnvironment env;
	private MigrateEnv migrateEnv;
	private MessageTableAccessor messageTable_;
	/// <summary>
	/// Drum index last reported as stopped, or -1 while the drum scrolls; Update flips between the
	/// two so each stop or start sends its message once.
	/// </summary>
	private int nDrumStopIdx_; // （番兵）
	private DrumPicker nameDrum_;
	/// <summary>
	/// One icon per country under the same keys as countryInfos, shown while that country is
	/// active.
	/// </summary>
	private Dictionary<string, LoginCharacterIcon> characterIcon_ = new Dictionary<string, LoginCharacterIcon>();
	private static readonly Vector3 iconPosition_g = new Vector3( 180.0f, 12.0f, 0.0f );
	
	// Use this for initialization
	void Start ()
	{
		curHandler = handler_selecting;

		accessor = new LoginColorMapAccessor();
		GameObject current = GameObject.Find("LoginEnvironment");
		env = current.GetComponent<LoginEnvironment>();
		migrateEnv = GameObject.Find("MigrateEnv").GetComponent<MigrateEnv>();

		messageTable_ = Singleton<MessageTableAccessor>.Instance;
				
		DrumPicker drum = transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>();
		drum.camera_ = GameObject.Find("LoginSceneCamera").GetComponent<Camera>();
		nameDrum_ = drum;
		nDrumStopIdx_ = -1;

		// Characters 7 and 8 of the id are the 1-based country number, while the drum is 0-based:
		// an id such as "country13" puts the drum on entry 12.
		if( env.getCountryId().Length > 0 ) {
			drum.Number = int.Parse( env.getCountryId().Substring( 7, 2 ) ) - 1;
		}

		GameObject charIconPref = SceneResources.load<GameObject>("characterIcon");

		// Walks all 47 drum entries; i is the drum index and wkv the 1-based number used in
		// message keys.
		for( int i = 0; i < 47; ++i ){
			string msgKey;
			int wkv = i + 1;
			
			// Pads to two digits, so i = 0 gives DOUBLECOUNTRY_MSG_01_NAME and i = 46 gives
			// DOUBLECOUNTRY_MSG_47_NAME.
			if( wkv < 10 ) {
				msgKey = "DOUBLECOUNTRY_MSG_0" + wkv.ToString() + "_NAME";
			}
			else {
				msgKey = "DOUBLECOUNTRY_MSG_" + wkv.ToString() + "_NAME";
			}
			string strMessage = messageTable_.getMessage(msgKey);
	
			
			SpriteText SName = drum.menuList_[i].transform.FindChild("name").GetComponent<SpriteText>();
			MakeMiscComponent.changeSpriteTextTo18( SName, false );
			SName.Text = strMessage;
			
			CountryInfo info = new CountryInfo();
			
			Transform tr = drum.transform.GetChild(i);
			if( tr == null ) {
				break;
			}
			UIButton btn = tr.GetComponent<UIButton>();
			// Button presses go to the first MonoBehaviour found on this object's parent.
			btn.scriptWithMethodToInvoke = transform.parent.GetComponent<MonoBehaviour>();
			
			string name = tr.name;
			// The child's name carries the country number at characters 7–8; it picks the texture
			// prefix and the allow check below.
			string countryStr = name.Substring(7, 2);
			string header = "ui7_040_0" + countryStr;
			
			info.countryIndex = int.Parse(countryStr);
			
			// Disallowed countries are hidden, but their info and icon are still built.
			if( !migrateEnv.isAllow(string.Format("country{0:00}", info.countryIndex)) ) {
				tr.gameObject.SetActiveRecursively( false );
			}
			string[] jpSuffix = { "2a", "2b", "2c", "2d" };
			for( int j = 0; j < tr.childCount; ++j ) {
				Transform trHairou = tr.GetChild(j);
				
				string countryMapNameTail = header + "_" + trHairou.name;
				Texture countryTex = SceneResources.load<Texture>(countryMapNameTail);
				trHairou.gameObject.renderer.material.mainTexture = countryTex; // [.]のあとのやつをnoneActiveにしたい
				
				// A single-part country uses suffix "2" for its active texture; a multi-part one
				// takes jpSuffix by part index, so it can have at most four parts.
				string countryActiveNameTail = header + "_" + ((tr.childCount == 1) ? "2" : jpSuffix[j]); // 2の付くやつをActiveにしたい
				Texture activeTex = SceneResources.load<Texture>(countryActiveNameTail);
				
				{
					CountryInfo.Info infoEntry = new CountryInfo.Info();
					infoEntry.obj = trHairou.gameObject;
					infoEntry.activeTex = activeTex;
					infoEntry.nonActiveTex = countryTex;
					info.infos.Add(infoEntry);
				}
			}

			// Add throws if two drum children share a name.
			countryInfos.Add( name, info );

			{
				LoginCharacterIcon chara = (Instantiate( charIconPref ) as GameObject).GetComponent<LoginCharacterIcon>();
				characterIcon_.Add( name, chara );
				{
					chara.setup( name );
					chara.gameObject.transform.parent = base.gameObject.transform.parent;
					chara.gameObject.transform.localPosition = iconPosition_g;
					// Per-country icons lose their Indicator and IconFrame; the extra icon below
					// keeps both.
					Destroy( chara.gameObject.transform.FindChild("Indicator").gameObject );
					Destroy( chara.gameObject.transform.FindChild("Indicator/IconFrame").gameObject );
				}
				chara.gameObject.SetActiveRecursively( false );
			}
		}
		{
			// An extra icon, neither stored nor set up for a country, sits at the same position;
			// its whole hierarchy is deactivated, then Indicator and IconFrame are flagged active
			// again.
			LoginCharacterIcon chara = (Instantiate( charIconPref ) as GameObject).GetComponent<LoginCharacterIcon>();
			chara.gameObject.transform.parent = base.gameObject.transform.parent;
			chara.gameObject.transform.localPosition = iconPosition_g;
			chara.gameObject.SetActiveRecursively(false);
			chara.gameObject.transform.FindChild("Indicator").gameObject.active = true;
			chara.gameObject.transform.FindChild("Indicator/IconFrame").gameObject.active = true;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// On a stop, Number 3 sends row 3 of countryRGB as hitcolor and is remembered; the next
		// scroll sends unfocuscolor for that remembered row.
		if( nDrumStopIdx_ < 0 ) { // ドラムが回ってる時
			if( !nameDrum_.IsScroll ) {
				int nCounryIdx = nameDrum_.Number;

				handler( "hitcolor", LoginCountrySelect.countryRGB[nCounryIdx, 0], LoginCountrySelect.countryRGB[nCounryIdx, 1], LoginCountrySelect.countryRGB[nCounryIdx, 2], null);
				nDrumStopIdx_ = nCounryIdx;
			}
		}
		else {
			if( nameDrum_.IsScroll ) {
				int nCounryIdx = nDrumStopIdx_;
				
				handler( "unfocuscolor", LoginCountrySelect.countryRGB[nCounryIdx, 0], LoginCountrySelect.countryRGB[nCounryIdx, 1], LoginCountrySelect.countryRGB[nCounryIdx, 2], null);
				nDrumStopIdx_ = -1;
			}
		}
		
		Material mater = null;
		// Each frame, any name label whose material or main texture is missing gets the 18 setting
		// applied again.
		for( int i = 0; i < 47; i++ ){
			SpriteText spText = nameDrum_.menuList_[i].transform.FindChild("name").GetComponent<SpriteText>();
			if( !spText.renderer.material || !spText.renderer.material.mainTexture ) {
				if( mater == null ) {
					MakeMiscComponent.changeSpriteTextTo18( spText, false );
				}
			}
		}
		
		{
			// Finished keys are gathered first because removing from activeTaskMap inside its
			// foreach would throw; terminate then destroys each finished Task's rank text.
			List< string > removeList = new List<string>();
			foreach( KeyValuePair< string, Task > pair in activeTaskMap ) {
				if( pair.Value.update() == true ) {
					removeList.Add( pair.Key );
				}
			}
			foreach( string key in removeList ) {
				activeTaskMap[key].terminate();
				activeTaskMap.Remove(key);
			}
		}
	}

	/// <summary>
	/// A running Task is switched back to fading in, otherwise a new one is created that builds its
	/// rank text on its first update; the country's icon is shown either way.
	/// </summary>
	private void requestActive( string countryId, int x, int y ) {
		if( !migrateEnv.isAllow( countryId ) ) {
			return;
		}
		if( activeTaskMap.ContainsKey(countryId) == true ) {
			Task task = activeTaskMap[countryId];
			task.active();
		}
		else {
			Task task = new Task( countryInfos[countryId], env, migrateEnv );
			activeTaskMap[countryId] = task;
		}
		if( characterIcon_.ContainsKey(countryId) ) {
			LoginCountryAccessor lca = Singleton<LoginCountryAccessor>.Instance;
			characterIcon_[countryId].gameObject.SetActiveRecursively( true );
		}
	}

	/// <summary>
	/// Only countries with a Task can fade out; the icon is hidden at once, and Update removes the
	/// Task when its fade reaches zero.
	/// </summary>
	private void requestNonActive( string countryId ) {
		if( activeTaskMap.ContainsKey(countryId) == false ) {
			return;
		}
		if( characterIcon_.ContainsKey(countryId) ) {
			characterIcon_[countryId].gameObject.SetActiveRecursively( false );
		}
		activeTaskMap[countryId].nonActive();
	}

	public override void handler( string msg, int v0, int v1, int v2, Hashtable hash ) {
		curHandler( msg, v0, v1, v2, hash );
	}
	
	/// <summary>
	/// Turns the RGB into a color-map key, then into a country id; disallowed countries are
	/// ignored, and decidecolor does nothing here.
	/// </summary>
	public void handler_selecting( string msg, int v0, int v1, int v2, Hashtable hash) {
		string key = accessor.createKey(v0, v1, v2);
		string countryId = accessor.getKey(key);
		if( key == string.Empty ) {
			return;
		}
		if( migrateEnv.isAllow( countryId ) == false ) {
			return;
		}
		
		switch( msg ) {
			case "hitcolor":
			{
				int x = 0;
				int y = 0;
				requestActive( countryId, x, y );
				break;
			}
			case "unfocuscolor":
				requestNonActive( countryId );
				break;
			case "decidecolor":
				break;
		}
	}

	/// <summary>
	/// Fade state for one country's rank text: state holds the current step, and update runs it
	/// once per frame and then applies t as the text's alpha.
	/// </summary>
	class Task {
		private delegate void State();
		private State state;
		public Task( CountryInfo info, LoginEnvironment env, MigrateEnv migrateEnv ) {
			this.env = env;
			this.migrateEnv = migrateEnv;
			this.info = info;
			state = init;
		}
		/// <summary>
		/// Runs on the first update: hangs a MigrateRankText under the country's first map part and
		/// fills LOGIN_MSG_RANKING with the country's rank and 47, then starts fading in. The rank
		/// lookup needs the country in MigrateEnv's dictionary, which isAllow has already checked.
		/// </summary>
		public void init() {
				GameObject preObj = SceneResources.load<GameObject>("MigrateRankText");
				GameObject nameObj = (GameObject)Instantiate( preObj );
				nameObj.transform.parent = info.infos[0].obj.transform;
				
				SpriteText spriteText = nameObj.GetComponent<SpriteText>();
				Dictionary< string, MigrateEnv.CountryData > dict = migrateEnv.getCountryDataDict();
				int rank = dict[string.Format("country{0:00}", info.countryIndex)].rank;
				// ランキングテキスト
				{
					string msg = Singleton<MessageTableAccessor>.Instance.getMessage("LOGIN_MSG_RANKING");
					spriteText.text = string.Format(msg, rank, 47);
				}
				
				rankText = spriteText;
			state = transActive;
		}
		public void terminate() {
			Destroy( rankText.gameObject );
		}
		
		public void active() {
			state = transActive;
		}
		
		public void nonActive() {
			state = transNonActive;
		}
		
		public bool update() {
			state.Invoke();
			rankText.Color = new Color(1.0f, 1.0f, 1.0f, t);
			return bEnd;
		}

		private void wait() {}
		/// <summary>
		/// t rises by vec per second and stops at 1, so with vec = 6 a full fade takes about 1/6
		/// second.
		/// </summary>
		private void transActive() {
			t += Time.deltaTime * vec;
			if( t >= 1.0f ) {
				t = 1.0f;
				state = wait;
			}
		}
		/// <summary>
		/// Reaching 0 sets bEnd, which update returns, so Update removes and terminates this Task
		/// in the same frame.
		/// </summary>
		private void transNonActive() {
			t -= Time.deltaTime * vec;
			if( t <= 0.0f ) {
				t = 0.0f;
				state = wait;
				bEnd = true;
			}
		}
		GameObject countryLargeName;
		SpriteText rankText;
		float t;
		bool bEnd;
		float vec = 6.0f;
		LoginEnvironment env;
		MigrateEnv migrateEnv;
		CountryInfo info;
	}
}
