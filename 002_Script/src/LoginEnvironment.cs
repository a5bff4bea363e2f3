/*
 * Holds the state shared by the login and new-player screens: the name, country, invitation code
 * and navigator choices gathered step by step, the textures picked along the way, named lock
 * counters, a full-screen fader and voice playback. Values are stored by the register* methods and
 * read back by their get* partners. createNewPlayer then sends name, country, navigator id, colour
 * and invitation code in one queued server call. The navigator map must be filled through
 * registerNavigatorColorImageNames before the current-navigator getters or createNewPlayer are
 * used. Each Update re-copies the debug flags and advances the fader.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginEnvironment : MonoBehaviour
{
	// アサイン
	public bool debug0 = false;
	public bool debug1 = false;
	public bool debug2 = false;
	public bool debug3 = false;
	public Texture pageboyTex;

	/// <summary>
	/// Pairs a navigator id with the image names of its colour variants, stored in pageboyImageMap
	/// under its selection index.
	/// </summary>
	private class Navigator
	{
		public string navigatorId = string.Empty;
		public List<string> colorImageList = new List<string>();
	}

	public delegate void Callback(bool isOK);
	private delegate void FaderState();
	public delegate void TexCallback(Texture2D tex);

	/// <summary>
	/// Current fader step, either faderWait or faderChanging; updateFader calls it once per frame.
	/// </summary>
	private FaderState faderState;
	private GameObject fader;
	/// <summary>
	/// Both start at 1, so the fader stays opaque until setFade gives a different target.
	/// </summary>
	private float curAlpha = 1.0f;
	private float targetAlpha = 1.0f;
	/// <summary>
	/// Only the magnitude matters: faderWait and faderChanging overwrite the sign so it points from
	/// curAlpha toward targetAlpha.
	/// </summary>
	private float changePerSec = 1.0f;
	private bool bUpperFade = true;
	public bool useInitTransScene = true;
	public string initTransSceneName = string.Empty;
	public string invitationCode = string.Empty;
	public string playerName = string.Empty;
	public string countryId = string.Empty;
	public string pageboyId = string.Empty;
	private Dictionary<int, Navigator> pageboyImageMap = new Dictionary<int, Navigator>();
	/// <summary>
	/// One chosen colour index per navigator slot; Awake adds four zeros, and that count bounds the
	/// indices registerNavigator and registerNavigatorColor accept.
	/// </summary>
	private List<int> navigatorColorIds = new List<int>();
	private int navigatorSelectId = 0;
	private Texture2D defaultNavigatorColorTexture;
	private string bushoId = string.Empty;
	private Texture bushoTex = null;
	private Texture bushoLargeNameTex = null;
	private Texture navigatorColorTex = null;
	private Texture bushoAttributeBGTex = null;
	private Dictionary<string, Texture2D> navigatorSexTextures = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Counter per flag name; a name counts as locked while its counter is above zero.
	/// </summary>
	private Dictionary<string, int> locks = new Dictionary<string, int>();
	private NavigatorTableAccessor navigatorTableAccessor;
	private CountrySettingAccessor countrySettingAccessor;
	private BattleVoiceManager voiceManager;

	public GameObject globalBGBand_;
	public bool enableInvitationCode_ = false;

	public bool EnableInvitationCode {
		get {
			return enableInvitationCode_;
		}
	}

	//=== MonoBehaviour methods.

	void Awake() 
	{
		// Replaces any inspector value with the configuration setting.
		enableInvitationCode_ = ServiceLocator<Configs>.Instance.IsOpenContent;

		Transform faderTrans = this.transform.FindChild("Fader");
		if( faderTrans )
			fader = faderTrans.gameObject;

		faderState = faderWait;
		
		// Navigatorは4人分必要.
		navigatorColorIds.Add( 0 );
		navigatorColorIds.Add( 0 );
		navigatorColorIds.Add( 0 );
		navigatorColorIds.Add( 0 );
	}

	/// <summary>
	/// Runs in Start and every Update, so debug toggles changed at runtime take effect on the next
	/// frame.
	/// </summary>
	void check()
	{
		LoginDebug.openIDs[0] = debug0;
		LoginDebug.openIDs[1] = debug1;
		LoginDebug.openIDs[2] = debug2;
		LoginDebug.openIDs[3] = debug3;
	}

	void Start() 
	{
		navigatorTableAccessor = Singleton<NavigatorTableAccessor>.Instance;
		countrySettingAccessor = Singleton<CountrySettingAccessor>.Instance;

		GameObject bg = GameObject.Find( "BGImage" );
		bg.SetActiveRecursively( true );

		// prepare SimpleSprite of japan map.
		buildJapanMap( bg );

		if( useInitTransScene )
		{
			// The optional LoginFirstTransition object is prepared and told which scene follows;
			// without it nothing is set up here.
			GameObject transition = GameObject.Find("LoginFirstTransition");
			if( transition != null ) 
			{
				LoginDebug.Log("detect first transition.");
				LoginTransitionScene transScene = transition.GetComponent<LoginTransitionScene>();
				if( transScene != null ) {
					transScene.ready();
					transScene.setNext( initTransSceneName );
				}
			}
		}

		// Used by every playVoice overload and only present after Start.
		voiceManager = base.gameObject.AddComponent<BattleVoiceManager>();

		check();

		// The path lookup is a fallback for an unassigned field and may leave it null, which
		// setGlobalBGBandActivity tolerates.
		if (null == globalBGBand_) {
			globalBGBand_ = GameObject.Find("/root/BGImage/GlobalBGBand");
		}
	}

	/// <summary>
	/// Scales the 1000x600 map to cover the screen using the larger axis ratio, never below 1: on
	/// 1280x720, rate_w is 1.28 and rate_h 1.2, so the map becomes 1280x768 and overflows
	/// vertically; on 800x480 both ratios are 0.8 and the clamp keeps 1000x600.
	/// </summary>
	void buildJapanMap( GameObject bg )
	{
		Transform japanMap = bg.transform.FindChild( "BG1024" );
		SimpleSprite spr_japan = japanMap.GetComponent<SimpleSprite>();
		
		Vector2 original_size = new Vector2( 1000.0f, 600.0f );
		float rate_w = ServiceLocator<Configs>.Instance.ScreenWidth / original_size.x;
		float rate_h = ServiceLocator<Configs>.Instance.ScreenHeight / original_size.y;
		float rate = rate_w < rate_h ? rate_h : rate_w;
		if( rate < 1.0f ) rate = 1.0f;
		float vp_width = original_size.x * rate;
		float vp_height = original_size.y * rate;
		// Shifting by half the size centres the sprite on its local origin.
		spr_japan.SetOffset( new Vector3( -vp_width/2, -vp_height/2, 0 ) );
		spr_japan.Setup( vp_width, vp_height, new Vector2( 0.0f, original_size.y ), original_size );
		japanMap.localPosition = Vector3.zero;
	}
	
	void Update()
	{
		check();
		
		// フェード更新
		updateFader();
	}

	//=== Methods.

	// Faderをアップデート.
	void updateFader()
	{
		// The state runs first so the colour written below carries this frame's alpha.
		faderState();

		Color c = fader.renderer.material.color;
		c.a = curAlpha;
		fader.renderer.material.color = c;
	}

	/// <summary>
	/// Idle state: once setFade makes the target differ, fixes the sign of changePerSec and hands
	/// over to faderChanging, which starts moving on the next frame.
	/// </summary>
	void faderWait()
	{
		// 変化中でないならそのまま
		if( curAlpha == targetAlpha )
			return;

		LoginDebug.Log("fader request change.");

		// 終了値がいくつなのか
		bUpperFade = targetAlpha > curAlpha;

		// 秒間の値の向きを調整
		if( bUpperFade )
			changePerSec = Mathf.Abs( changePerSec );
		else
			changePerSec = Mathf.Abs( changePerSec ) * -1;

		faderState = faderChanging;
	}

	/// <summary>
	/// Direction is recomputed each frame, so a setFade issued mid-fade turns toward the new
	/// target. Example: from 1 to 0 at 2 per second, a 0.016 s frame lowers alpha by 0.032; after
	/// about 0.5 s it reaches or passes 0, is clamped to exactly 0 and the state returns to
	/// faderWait. At a rate of 0 the alpha never moves and the state stays here.
	/// </summary>
	void faderChanging()
	{
		// 終了値がいくつなのか
		bUpperFade = targetAlpha > curAlpha;

		// 秒間の値の向きを調整
		if( bUpperFade )
			changePerSec = Mathf.Abs( changePerSec );
		else
			changePerSec = Mathf.Abs( changePerSec ) * -1;

		curAlpha += changePerSec * Time.deltaTime;

		if( bUpperFade ){
			// フェード初期より大きい(フェードイン)
			if( curAlpha >= targetAlpha ){
				curAlpha = targetAlpha;
				faderState = faderWait;

				LoginDebug.Log("fade finish.");
			}
		}
		else{
			// フェード初期より小さい(フェードアウト)
			if( curAlpha <= targetAlpha ){
				curAlpha = targetAlpha;
				faderState = faderWait;

				LoginDebug.Log("fade finish.");
			}
		}
	}

	/// <summary>
	/// Only records the request; the fader reacts in the next Update, and the sign of changePerSec
	/// is ignored.
	/// </summary>
	public void setFade( float targetAlpha, float changePerSec )
	{
		this.targetAlpha = targetAlpha;
		this.changePerSec = changePerSec;

		LoginDebug.Log("set fade. target = " + targetAlpha + ", val/sec = " + changePerSec );
	}

	/// <summary>
	/// Each lockFlag needs a matching unlockFlag. The name must already exist, normally through
	/// resetFlag, because the dictionary indexer throws KeyNotFoundException for an unknown key
	/// here and in unlockFlag.
	/// </summary>
	public void lockFlag( string name )
	{
		locks[name] += 1;
	}

	public void unlockFlag( string name )
	{
		locks[name] -= 1;
	}

	/// <summary>
	/// Unknown names and counters at or below zero read as unlocked, including counters driven
	/// negative by extra unlockFlag calls.
	/// </summary>
	public bool isLocking( string name )
	{
		if( locks.ContainsKey(name) == false ) return false;
		if( locks[name] <= 0 ) return false;
		return true;
	}

	/// <summary>
	/// Creates or clears the counter; call it before the first lockFlag for a name.
	/// </summary>
	public void resetFlag( string name )
	{
		locks[name] = 0;
	}

	/// <summary>
	/// The callback runs later with the server's answer. It reports true only when the response
	/// holds an invitation table containing playerId, and only then is the code kept for
	/// createNewPlayer; a missing invitation entry reads as null and reports false.
	/// </summary>
	public void registerInvitationCode( string code, Callback callback )
	{
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(System.Object sender) {
			WebApiClient api = (WebApiClient)sender;
			api.registerInvitationCode( code, delegate( System.Object res ) {
				Hashtable result = (Hashtable)res;
				Hashtable invitation = (Hashtable)result["invitation"];
				Debug.Log(invitation);
				if(invitation != null && invitation.ContainsKey("playerId")){
					invitationCode = code;
					callback( true );
				}
				else{
					callback( false );
				}
			} );
		} );
	}

	//新規選手用
	//名前入力ダイアログで順次呼ばれる
	public void registerName( string name )
	{
		playerName = name;
	}

	/// <summary>
	/// Keeps the name locally through the one-argument overload only when the server reports
	/// succeeded; a response that is not a Hashtable reports false.
	/// </summary>
	public void registerName( string name, Callback callback )
	{
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(System.Object sender) {
			WebApiClient api = (WebApiClient)sender;
			api.registerName( name, delegate( object res ) {
				Hashtable result = res as Hashtable;
				if(result != null){
					bool succeeded = (bool)result["succeeded"];
					if(succeeded){
						registerName( name );
					}
					callback( succeeded );
				}
				else{
					callback( false );
				}
			} );
		} );
	}

	/// <summary>
	/// Returns false without sending anything when the selected navigator has no map entry;
	/// otherwise queues the call and returns true at once. The callback gets true whenever the
	/// server answers, whatever it holds.
	/// </summary>
	public bool createNewPlayer( Callback callback )
	{
		// Colour indices are 0-based, the server name 1-based: index 0 becomes color1, index 2
		// color3.
		string navigatorColorName = "color" + (navigatorColorIds[ navigatorSelectId ] + 1);		
		if( false == pageboyImageMap.ContainsKey( navigatorSelectId ) ) return false;
		pageboyId = pageboyImageMap[ navigatorSelectId ].navigatorId;

		// With invitation codes disabled, any earlier registered code is dropped so none is sent.
		if(!enableInvitationCode_){
			invitationCode = string.Empty;
		}
		
		ServiceLocator<RpcQueue>.Instance.reliable( delegate(System.Object sender) {
			WebApiClient api = (WebApiClient)sender;
			api.createPlayer( playerName, countryId, pageboyId, navigatorColorName, invitationCode, delegate( System.Object result ) {	
				callback( true );
			} );
		} );
		return true;
	}

	public string getInvitationCode()
	{
		return invitationCode;
	}

	//新規選手用
	public string getName()
	{
		return playerName;
	}

	//ここから新規選手登録時に使用するデータ.

	public void registerCountryId( string countryId )
	{
		this.countryId = countryId;
	}

	public string getCountryId()
	{
		return countryId;
	}

	public string getAttribute() {
		return countrySettingAccessor.getAttribute(countryId);
	}

	public void registerBushoTexture( Texture tex )
	{
		bushoTex = tex;
	}

	public Texture getBushoTexture()
	{
		return bushoTex;
	}

	public void registerNavigatorColorTexture( Texture tex )
	{
		navigatorColorTex = tex;
	}

	public Texture getNavigatorColorTexture()
	{
		return navigatorColorTex;
	}

	public void registerBushoAttributeBGTexture( Texture tex )
	{
		bushoAttributeBGTex = tex;
	}

	public Texture getBushoAttributeBGTexture()
	{
		return bushoAttributeBGTex;
	}

	public void registerBushoId( string id )
	{
		bushoId = id;
	}

	public string getBushoId()
	{
		return bushoId;
	}

	public void registerBushoLargeNameTexture( Texture tex )
	{
		bushoLargeNameTex = tex;
	}
	public Texture getBushoLargeNameTexture()
	{
		return bushoLargeNameTex;
	}

	/// <summary>
	/// Replaces any earlier entry for the same index; the list is stored as given, not copied.
	/// </summary>
	public void registerNavigatorColorImageNames( string navigatorId, int selectId, List<string> imageNameList )
	{
		Navigator n = new Navigator();
		n.navigatorId = navigatorId;
		n.colorImageList = imageNameList;
		
		pageboyImageMap[ selectId ] = n;
	}

	public string getNavigatorId(int selectId) {
		if( false == pageboyImageMap.ContainsKey( selectId ) ) return string.Empty;
		return pageboyImageMap[ selectId ].navigatorId;
	}

	/// <summary>
	/// Loaded on first request, then reused.
	/// </summary>
	public Texture getDefaultNavigatorColorTexture()
	{
		if( null == defaultNavigatorColorTexture ) {
			defaultNavigatorColorTexture = SceneResources.load<Texture2D>("blank_card_color");
		}
		return defaultNavigatorColorTexture;
	}

	/**
	* みらい色取得
	 */
	public int getCurNavigatorColorNum()
	{
		// The selected index must be registered, otherwise the dictionary indexer throws.
		return pageboyImageMap[ navigatorSelectId ].colorImageList.Count;
	}
	/// <summary>
	/// Out-of-range ids answer null at once, synchronously; otherwise the callback runs when the
	/// asynchronous asset load finishes.
	/// </summary>
	public void requestCurNavigatorColorTexture( int id, TexCallback callback )
	{
		//更新は2013夏なのでデータがある色数になる
		if( id >= getCurNavigatorColorNum() )
		{
			callback( null );
			return;
		}

		//bushoTexが空聞いている時は放置。遷移の順番で登録されると思ってる。多分大丈夫。
		// みらいのitem_idを取得
		string navigatorId =  pageboyImageMap[ navigatorSelectId ].navigatorId;
		string itemId = Singleton<NavigatorTableAccessor>.Instance.getItemId( navigatorId, id + 1 );		// 衣装IDは1オリジン

		// 衣装ID用のテクスチャを読む
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName( itemId );
		string litName = iconName + "_02";										// アイコンは3種類あり、_02は、立ち絵用。
		// The bundle URL comes from the base icon name, while the asset loaded from it is the _02
		// variant.
		string assetUrl = AssetPathConverter.convertUnity3dUrl( iconName );
		
		ServiceLocator<AsyncAssetLoader>.Instance.load( assetUrl, litName, string.Empty, delegate( Texture2D tex ) {
			callback( tex );
		} );
	}
	/// <summary>
	/// Indices beyond the four slots filled in Awake are ignored, keeping the previous selection.
	/// </summary>
	public void registerNavigator( int selectId )
	{
		if( selectId >= navigatorColorIds.Count )
			return;
		navigatorSelectId = selectId;
	}

	/// <summary>
	/// Colour is remembered per navigator, so switching navigators keeps each one's choice.
	/// </summary>
	public void registerNavigatorColor( int selectId ,int colorId )
	{
		if( selectId >= navigatorColorIds.Count )
			return;

		navigatorColorIds[ selectId ] = colorId;
	}

	public int getCurNavigatorColorId()
	{
		return navigatorColorIds[ navigatorSelectId ];
	}

	public int getCurNavigatorId()
	{
		return navigatorSelectId;
	}


	/// <summary>
	/// Empty when the navigator index is unregistered or colorId is past the end of its image list.
	/// </summary>
	public string getNavigatorTextureName( int selectId, int colorId )
	{
		if( false == pageboyImageMap.ContainsKey( selectId ) ) return string.Empty;
		if( colorId >= pageboyImageMap[ selectId ].colorImageList.Count ) return string.Empty;
		return pageboyImageMap[selectId].colorImageList[ colorId ];
	}

	public void registerNavigatorTexture( Texture tex )
	{
		pageboyTex = tex;
	}

	public Texture getNavigatorTexture()
	{
		return pageboyTex;
	}

	/// <summary>
	/// Only male, female and unknown are accepted, anything else returns null; each texture is
	/// loaded once and cached.
	/// </summary>
	public Texture getSexTexture(string sex)
	{
		// "ui7_010_048_1":  ユニバース
		// "ui7_010_049_1"： ミレニアム
	
		Dictionary<string, string> texName = new Dictionary<string, string>
		{
			{"male","ui7_010_048_1"},
			{"female","ui7_010_049_1"},
			{"unknown", "blank_card_color"},
		};

		if(!texName.ContainsKey(sex)) return null;

		if(!navigatorSexTextures.ContainsKey(sex)){
			navigatorSexTextures[sex] = SceneResources.load<Texture2D>(texName[sex]);
		}

		return navigatorSexTextures[sex];
	}

	public Texture getLargeCountryTexture(int countryIndex)
	{

		// The index is zero-padded to two digits after an extra 0, so 5 loads ui7_030_005_1 and 47
		// loads ui7_030_047_1.
		if (countryIndex < 1 ||  countryIndex > 47 ) return null;
		string texNumber = string.Format ("{0:00}", countryIndex);
		return SceneResources.load<Texture2D>("ui7_030_" + "0" + texNumber + "_1");
	}

	public Texture getCurCountryLargeNameTexture()
	{
		// countryId needs digits at positions 7 and 8; a shorter or non-numeric id makes Substring
		// or int.Parse throw.
		string countryN = countryId.Substring (7, 2);
		int countryNumber = int.Parse (countryN);
		return getLargeCountryTexture (countryNumber);
	}


	/// <summary>
	/// Male gives 027, 029, 031 for human, oni, evil; any other sex gives 028, 030, 032. An
	/// unrecognised attribute keeps the initial 027 for both sexes.
	/// </summary>
	public Texture getCurPesonAttribTexture()
	{
		string navigatorId = pageboyImageMap[ navigatorSelectId ].navigatorId;
		string sex = navigatorTableAccessor.getSexType( navigatorId );
		string attrib = getAttribute();
		string ui7_010 = "027";

		if (sex == "male") {
			if (attrib == "human") {
				ui7_010 = "027";
			} else if (attrib == "oni") {
				ui7_010 = "029";
			} else if (attrib == "evil") {
				ui7_010 = "031";
			}			
		} else {
			if (attrib == "human") {
				ui7_010 = "028";
			} else if (attrib == "oni") {
				ui7_010 = "030";
			} else if (attrib == "evil") {
				ui7_010 = "032";
			}
		}

		return SceneResources.load<Texture2D>("ui7_010_" + ui7_010 +  "_1");
	}

	/// <summary>
	/// With voice off, playCall still gets the voice but nothing plays. An ended voice is reloaded
	/// and played, with playCall running from the load callback; otherwise it replays and playCall
	/// runs immediately.
	/// </summary>
	public void playVoice (BattleVoiceInfo info, PlayCall playCall)
	{
		BattleVoiceManager.Voice voice = voiceManager.getVoice (info.keyName);
		Configs config = ServiceLocator<Configs>.Instance;

		if (config.VoiceSetting == Configs.SwitchType.Off) {
			playCall (voice);
			return;
		}

		if (voice.isEnd ()) {
			voiceManager.load (info, delegate (BattleVoiceManager.Voice vo) {
				vo.play ();
				playCall (vo);
			});
		} else {
			voice.play ();
			playCall (voice);
		}

	}
	/// <summary>
	/// Same flow without a callback; with voice off nothing is fetched or played.
	/// </summary>
	public void playVoice (BattleVoiceInfo info)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		if (config.VoiceSetting == Configs.SwitchType.Off) {
			return;
		}

		BattleVoiceManager.Voice voice = voiceManager.getVoice (info.keyName);
		
		if (voice.isEnd ()) {
			voiceManager.load (info, delegate (BattleVoiceManager.Voice vo) {
					vo.play ();
			});
		} else {
			voice.play ();
		}
	}

	/// <summary>
	/// An ended voice is loaded by voice id and scene before playing.
	/// </summary>
	public void playVoice (string keyName, string voiceId, NavigatorVoiceTableAccessor.VoiceScene voiceScene)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		if(config.VoiceSetting == Configs.SwitchType.Off){
			return;
		}
		
		BattleVoiceManager.Voice voice = voiceManager.getVoice(keyName);
		
		if(voice.isEnd()){
			voiceManager.load(keyName, voiceId, voiceScene, delegate(BattleVoiceManager.Voice vo){
				vo.play();
			});
		}else{
			voice.play();
		}
	}

	/// <summary>
	/// No effect when no band was assigned or found.
	/// </summary>
	public void setGlobalBGBandActivity(bool isActive)
	{
		if (null != globalBGBand_)
			globalBGBand_.gameObject.active = isActive;
	}


	public delegate void PlayCall(BattleVoiceManager.Voice voice);
}
