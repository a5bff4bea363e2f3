/*
 * Runs the migration country picker. Awake swaps in a drum-based name list and a decide button.
 * Start shows the player's current rank, disables drum entries for countries MigrateEnv does not
 * allow and lays out the header and marquee. When the decide button fires, onCountryDecide turns
 * the drum index into an RGB triple, and decideHandler maps that color to a country, records it in
 * MigrateEnv and LoginEnvironment, and lists the navigators that country offers. After one
 * successful decision curHandler becomes a no-op, so later messages are ignored and isDecided
 * reports true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MigrateCountrySelect : LoginObserver
{
	private delegate void Handler(string msg, int v0, int v1, int v2, Hashtable hash );
	private Handler curHandler;

	private LoginColorMapAccessor colorAccessor;
	private CountrySettingAccessor countrySelectAccessor;
	private BeginningEquipmentAccessor beginningEquipmentAccessor;
	private NavigatorTableAccessor navigatorTableAccessor;

	private GameObject DrumMenu_;
	private bool bDecided = false;// 決定完了されたのかどうか
	
	/// <summary>
	/// Overwritten by Start's loop and by each decide message, so both hold only the latest lookup.
	/// </summary>
	string key = string.Empty;//色検出で出力される「色の連結した値」
	string countryKey = string.Empty;//色の変更をしていく

	string attrib = string.Empty;//セーブ用国の属性
	
	
	public SpriteText rankText;
	private LoginEnvironment env;
	/// <summary>
	/// Row i is the color for drum entry i; Start passes each row to the color map, and
	/// onCountryDecide rebuilds the same rows from the drum index.
	/// </summary>
	public static readonly byte[,] countryRGB = new byte[,]  //国の色番号(収録順)
	{
		{255, 000, 000},//000
		{000, 255, 000},//001
		{000, 000, 255},//002
		{255, 255, 000},//003
		{255, 000, 255},//004
		{000, 255, 255},//005
		{240, 000, 000},//006
		{000, 240, 000},//007
		{000, 000, 240},//008
		{240, 240, 000},//009		
		{240, 000, 240},//010
		{000, 240, 240},//011
		{225, 000, 000},//012
		{000, 225, 000},//013
		{000, 000, 225},//014
		{225, 225, 000},//015
		{225, 000, 225},//016
		{000, 225, 225},//017
		{210, 000, 000},//018
		{000, 210, 000},//019
		{000, 000, 210},//020
		{210, 210, 000},//021
		{210, 000, 210},//022
		{000, 210, 210},//023
		{195, 000, 000},//024
		{000, 195, 000},//025
		{000, 000, 195},//026
		{195, 195, 000},//027
		{195, 000, 195},//028
		{000, 195, 195},//029
		{180, 000, 000},//030
		{000, 180, 000},//031
		{000, 000, 180},//032
		{180, 180, 000},//033
		{180, 000, 180},//034
		{000, 180, 180},//035
		{165, 000, 000},//036
		{000, 165, 000},//037
		{000, 000, 165},//038
		{165, 165, 000},//039
		{165, 000, 165},//040
		{000, 165, 165},//041
		{150, 000, 000},//042
		{000, 150, 000},//043
		{000, 000, 150},//044
		{150, 150, 000},//045
		{150, 000, 150},//046
	};

	void Awake()
	{
		// The static name list and map are replaced by the CountryNamesSp drum, placed at a fixed
		// offset under this object.
		Destroy( transform.FindChild("CountryNames").gameObject );
		Destroy( transform.FindChild("JapanMap").gameObject );
		{
			GameObject GameCountry = SceneResources.load<GameObject>("CountryNamesSp");
			GameObject CloneCountry = (GameObject)Instantiate(GameCountry);
			CloneCountry.transform.parent = transform;
			CloneCountry.transform.localPosition = new Vector3(-71.0f, -36.0f, 0.0f);
			DrumMenu_ = CloneCountry;
		}
		{
			// The decide button calls onCountryDecide by name; on the Low layout it sits 18 units
			// higher, at y -152 instead of -170.
			GameObject objInst = GlobalButton.CreateNonLayoutDecideButton( transform, this, "onCountryDecide" );
			Vector3 vec3Decide = new Vector3( 290.0f, -170.0f, 0 );
			Configs.LayoutType conf = ServiceLocator<Configs>.Instance.Layout;
			if (conf == Configs.LayoutType.Low) {
				vec3Decide.y = -152;
			}
			objInst.transform.localPosition = vec3Decide;
		}
	}	
	// Use this for initialization
	void Start ()
	{
		curHandler = decideHandler;

		colorAccessor = new LoginColorMapAccessor();
		countrySelectAccessor = Singleton<CountrySettingAccessor>.Instance;
		beginningEquipmentAccessor = Singleton<BeginningEquipmentAccessor>.Instance;
		navigatorTableAccessor = Singleton<NavigatorTableAccessor>.Instance;

		GameObject objEnv = GameObject.Find( "/root/LoginEnvironment" );
		env = objEnv.GetComponent<LoginEnvironment>();

		MigrateEnv migrateEnv = GameObject.Find("MigrateEnv").GetComponent<MigrateEnv>();
		{
			// ランキングテキスト
			int rank = migrateEnv.getMyCountryRank();
			string msg = Singleton<MessageTableAccessor>.Instance.getMessage("LOGIN_MSG_CURRANKING");
			// The format receives the player's current rank and 47, the country count.
			rankText.text = string.Format(msg, rank, 47);
		}
 
		env.setGlobalBGBandActivity( false );
		
		// Drum entry i is disabled when its color's country is not allowed; this relies on
		// MigrateEnv.setup having already filled its table.
		for( int i = 0; i < 47; ++i ) {
			key = colorAccessor.createKey(countryRGB[i,0],countryRGB[i,1],countryRGB[i,2]);
			countryKey = colorAccessor.getKey(key);
			if( !migrateEnv.isAllow( countryKey ) ) {
				DrumMenu_.transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>().SetDisable(i);
			}
		}
		// 階層設置
		buildHierarchy();
	}
	
	/// <summary>
	/// Wraps Header and rankText in a HeaderLayout pinned to the screen's top-left, and Marquee in
	/// a MarqueeLayout pinned only to the top, both placed with the root LoginSceneCamera.
	/// </summary>
	private void buildHierarchy()
	{
		GameObject goEmptyRoot;
		Transform headerTransform, marqueeTransform;
		PackedSprite sprite;

		goEmptyRoot = new GameObject("HeaderLayout");
		goEmptyRoot.transform.parent = this.transform;

		headerTransform = this.transform.FindChild("Header");
		headerTransform.parent = goEmptyRoot.transform;
		headerTransform.localPosition = Vector3.zero;
		sprite = headerTransform.GetComponent<PackedSprite>();
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		sprite.Setup(225.0f, 75.0f);

		// ランキングテキスト
		rankText.transform.parent = goEmptyRoot.transform;
		rankText.transform.localPosition = new Vector3( 93.0f, -113.0f, 0.0f );

		EZScreenPlacement EZSceenTop = goEmptyRoot.AddComponent<EZScreenPlacement>();
		EZSceenTop.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
		EZSceenTop.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		EZSceenTop.ignoreZ = true;
		EZSceenTop.renderCamera = this.transform.Find("/LoginSceneCamera").GetComponent<Camera>();

		goEmptyRoot = new GameObject("MarqueeLayout");
		goEmptyRoot.transform.parent = this.transform;

		marqueeTransform = this.transform.FindChild("Marquee");
		marqueeTransform.parent = goEmptyRoot.transform;
		marqueeTransform.localPosition = Vector3.zero;
		sprite = marqueeTransform.GetComponent<PackedSprite>();
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_CENTER);
		sprite.Setup(400.0f, 40.0f);
		
		EZScreenPlacement EZSceenBottom = goEmptyRoot.AddComponent<EZScreenPlacement>();
		EZSceenBottom.relativeTo.horizontal = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
		EZSceenBottom.relativeTo.vertical = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
		EZSceenBottom.ignoreZ = true;
		EZSceenBottom.renderCamera = this.transform.Find("/LoginSceneCamera").GetComponent<Camera>();

		// 武将見せる
		env.resetFlag(LoginTransFlag.bushoTrans);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public override void handler( string msg, int v0, int v1, int v2, Hashtable hash ) {
		curHandler( msg, v0, v1, v2, hash);
	}

	/// <summary>
	/// key, countryKey and attrib are set before the allow check, so a rejected color still
	/// overwrites them; only an allowed country is stored and ends this handler's use.
	/// </summary>
	public void decideHandler( string msg, int v0, int v1, int v2, Hashtable hash) {
		if( msg == "decidecolor" ) {
			key = colorAccessor.createKey(v0, v1, v2);
			countryKey = colorAccessor.getKey(key);
			attrib = countrySelectAccessor.getAttribute(countryKey);
			
			GameObject objEnv = GameObject.Find("MigrateEnv");
			MigrateEnv migrateEnv = objEnv.GetComponent<MigrateEnv>();
			if( !migrateEnv.isAllow( countryKey ) ) {
				return;
			}
			migrateEnv.setSelectCountryAttribute(attrib);
			migrateEnv.setSelectCountry(countryKey);
			LoginDebug.Log( "Decide Country key[" + key + "] -> " + countryKey + ", " + colorAccessor.getName(key) + ", " + attrib );
			
			env.registerCountryId(countryKey);
			
			// 国によって選べるナビゲーターが変わるため、その列挙を行う
			List<string> navIdList = beginningEquipmentAccessor.getSelectableNavigators( countryKey );
			int pageNo = 0;
			foreach( string navId in navIdList ) {
				LoginDebug.Log( "Selectable pageboy : " + navId );
				
				List< string > imageNameList = new List<string>();
				// Image indices start at 1 and stop at the first null, empty or "none" result;
				// each navigator's list is registered with its position in navIdList as its page
				// number.
				for( int i = 1; ; i++ ) {
					string imageName = navigatorTableAccessor.getImage( navId, i );
					if( (imageName == null) || ( imageName == string.Empty ) || (imageName == "none" ) ) {
						break;
					}
					imageNameList.Add( imageName );
				}
				env.registerNavigatorColorImageNames( navId, pageNo, imageNameList );
				++pageNo;
			}
			
			ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_click );
			// From here every message goes to afterDecideHandler, which does nothing, and the drum
			// is hidden.
			curHandler = afterDecideHandler;

			DrumMenu_.SetActiveRecursively(false);
			bDecided = true;
		}
	}
	
	public void afterDecideHandler( string msg, int v0, int v1, int v2, Hashtable hash) {
	}

	private void onCountry(int v0, int v1, int v2) {
		decideHandler( "decidecolor", v0, v1, v2, null );

		return;
	}

	public bool isDecided () {
		return bDecided;
	}

	private void onCountryDecide() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		DrumPicker drum = DrumMenu_.transform.FindChild("CountryNamesDrum").GetComponent<DrumPicker>();
		// Six colors per brightness step of 15: drum 14 gives grade 2, order 2 and color 255 − 30
		// = 225, so onCountry(0, 0, 225), matching row 014.
		int grade = drum.Number / 6;
		int order = drum.Number % 6;
		int countryColor = 255 - 15 * grade;
		
		switch(order){
		case 0:
			onCountry(countryColor, 0, 0);
			break;
		case 1:
			onCountry(0, countryColor, 0);
			break;
		case 2:
			onCountry(0, 0, countryColor);
			break;
		case 3:
			onCountry(countryColor, countryColor, 0);
			break;
		case 4:
			onCountry(countryColor, 0, countryColor);
			break;
		case 5:
			onCountry(0, countryColor, countryColor);
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Leaves without deciding: plays the cancel sound, stops music, shows the status and option
	/// UI, then changes scene to mypage/profile.
	/// </summary>
	public void onReturn()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay(LoginDefine.se_cancel);
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.0f);
		ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(true);
		ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(true);
		ServiceLocator<StreamingSceneChanger>.Instance.process("mypage", "profile", 0.25f, null);
	}
}
