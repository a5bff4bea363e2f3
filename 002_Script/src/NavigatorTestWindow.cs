/*
 * Debug window for auditioning navigator voices. Sliders pick a voice id from naviVoice_ and a
 * scene from naviScene_. Update fetches the matching file list from NavigatorVoiceTableAccessor
 * every frame, and onDraw lets a file and a volume be chosen and played. Playing loads the clip
 * asynchronously from a bundle path derived from the voice id and hands it to SoundPlayer. The
 * voice table is fetched in Awake, and until then Update leaves the list empty.
 */
using UnityEngine;
using System.Collections;

/**
 * ナビゲーター音声確認用ウインドウ */
public class NavigatorTestWindow : MonoBehaviour
{

	/**
	 * ナビ音声ID */
	static private string[] naviVoice_ = new string[]{
		"vse017_2_010101",
		"vse015_2_010101",
		"vse013_2_010101",
		"vse019_2_010101",
		"vse018_2_010201",
		"vse016_2_010201",
		"vse014_2_010201",
		"vse020_2_010201",
	};
	
	/**
	 * 音声シーン */
	static private NavigatorVoiceTableAccessor.VoiceScene[] naviScene_ = new NavigatorVoiceTableAccessor.VoiceScene[]{
		NavigatorVoiceTableAccessor.VoiceScene.FirstGreeting,
		NavigatorVoiceTableAccessor.VoiceScene.NormalGreeting,
		NavigatorVoiceTableAccessor.VoiceScene.TenkaStart,
		NavigatorVoiceTableAccessor.VoiceScene.GenkiStart,
		NavigatorVoiceTableAccessor.VoiceScene.EventStart,
		NavigatorVoiceTableAccessor.VoiceScene.Attack,
		NavigatorVoiceTableAccessor.VoiceScene.Calling,
		NavigatorVoiceTableAccessor.VoiceScene.Wish,
		NavigatorVoiceTableAccessor.VoiceScene.Wish2,
		NavigatorVoiceTableAccessor.VoiceScene.ItemUse,
		NavigatorVoiceTableAccessor.VoiceScene.Select,
		NavigatorVoiceTableAccessor.VoiceScene.Confirm,
		NavigatorVoiceTableAccessor.VoiceScene.HarvestAll,
		NavigatorVoiceTableAccessor.VoiceScene.BuildingStart,
		NavigatorVoiceTableAccessor.VoiceScene.OptionSelect,
		NavigatorVoiceTableAccessor.VoiceScene.PlayerSelect,
		NavigatorVoiceTableAccessor.VoiceScene.kuziSelect,
		NavigatorVoiceTableAccessor.VoiceScene.Exile,
		NavigatorVoiceTableAccessor.VoiceScene.NoActionPoint,
		NavigatorVoiceTableAccessor.VoiceScene.FriendMap,
		NavigatorVoiceTableAccessor.VoiceScene.Report,
		NavigatorVoiceTableAccessor.VoiceScene.Acknowledge,
		NavigatorVoiceTableAccessor.VoiceScene.Admiration,
		NavigatorVoiceTableAccessor.VoiceScene.Assent,
		NavigatorVoiceTableAccessor.VoiceScene.Apologize,
		NavigatorVoiceTableAccessor.VoiceScene.Remonstrate,
		NavigatorVoiceTableAccessor.VoiceScene.Blessing,
		NavigatorVoiceTableAccessor.VoiceScene.Sad,
		NavigatorVoiceTableAccessor.VoiceScene.Angry,
		NavigatorVoiceTableAccessor.VoiceScene.Celebrate,
	};
	
	/// <summary>
	/// Indexes into naviVoice_, naviScene_ and naviFileList_; the sliders in onDraw keep the first
	/// two within their arrays.
	/// </summary>
	private int naviIndex_     = 0;
	private int sceneIndex_    = 0;
	private int fileIndex_    = 0;
	
	/// <summary>
	/// Replaced every frame by Update; it is null when the chosen voice id or scene has no entry.
	/// </summary>
	private ArrayList   naviFileList_ = new ArrayList();
	private Rect        windowRect_   = new Rect(536, 64, 216, 240);

	/// <summary>
	/// Percent from 0 to 100, scaled to 0.0 to 1.0 when playing.
	/// </summary>
	private int         voiceVolume_  = 100;                     // ボイスの音量
	
	/// <summary>
	/// ナビゲータテーブル.
	/// </summary>
	private NavigatorVoiceTableAccessor voiceTable_ = null;
	
	//=========================================================================
	//						MonoBehaviour
	//=========================================================================
	void Awake()
	{
		ServiceLocator<Fader>.Instance.play(0,0);
		this.setup();
	}

	void Update()
	{
		if (this.voiceTable_ != null) {
			// Re-querying every frame keeps the list matched to whatever the sliders currently
			// select.
			naviFileList_ = this.voiceTable_.getvoiceFileNamesList(naviVoice_[naviIndex_], naviScene_[sceneIndex_]);
		}
	}

	void OnGUI()
	{
		// Window id 2 identifies this window to GUILayout; storing the returned rect keeps the
		// window where it was dragged.
		windowRect_ = GUILayout.Window(2, windowRect_, onDraw, "Navi Voice Test!");
	}
	
	static public int focusedWindow {
		get {
			// Reads Unity's non-public static GUI.focusedWindow field by reflection; if the field
			// is not found, the property reports 0.
			System.Reflection.FieldInfo field = typeof(GUI).GetField("focusedWindow", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
			return (field !=null) ? (int)(field.GetValue(null)) : 0;
		}
	}

	private void onDraw(int id)
	{
		bool forcePlay = false;
		
		/* navi */
		GUILayout.Label("navi  : "+ naviVoice_[naviIndex_]);
		// Casting the float slider value to int truncates it, so the last entry (index 7 of the 8
		// voice ids) is selected only with the slider at its right end.
		naviIndex_    = (int)GUILayout.HorizontalSlider(naviIndex_   ,			0	,			naviVoice_.Length-1	);
		
		/* voiceScene */
		GUILayout.Label("voiceScene  : "+	 naviScene_[sceneIndex_]	);
		sceneIndex_    = (int)GUILayout.HorizontalSlider(sceneIndex_   ,			0	,			naviScene_.Length-1	);
		
		if (naviFileList_ != null && 0 < naviFileList_.Count) {
			// A new list may be shorter than the previous one, so fileIndex_ is pulled back to the
			// last valid entry before it is used as an index.
			if (naviFileList_.Count <= fileIndex_) {
				fileIndex_ = naviFileList_.Count - 1;
			}
			GUILayout.Label("fileName  : "+ naviFileList_[fileIndex_]);
			fileIndex_    = (int)GUILayout.HorizontalSlider(fileIndex_   ,			0	,			naviFileList_.Count-1);
		}
		
		GUILayout.Label("volume: "+ voiceVolume_+"%");
		voiceVolume_ = (int)GUILayout.HorizontalSlider(voiceVolume_,			0,			100);
		
		if ((GUILayout.Button("play") || forcePlay) && naviFileList_ != null && fileIndex_ < naviFileList_.Count) {
			// A volume of 100 becomes 1.0f and 50 becomes 0.5f.
			playNavigatorVoice(naviVoice_[naviIndex_], (string)naviFileList_[fileIndex_], voiceVolume_ * 0.01f);
		}
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	private void setup() {
		this.voiceTable_ = Singleton<NavigatorVoiceTableAccessor>.Instance;
	}

	/// <summary>
	/// ナビゲーター音声を再生する
	/// </summary>
	/// <param name="voiceId">ナビVoiceID(テーブル)</param>
	/// <param name="fileName">アセット名</param>
	/// <param name="volume">ボリューム</param>
	private bool playNavigatorVoice(string voiceId, string fileName, float volume) {
		// The bundle path comes from the voice id and fileName names the clip inside it. Playback
		// happens only in the load callback, so this method returns true before any sound plays.
		ServiceLocator<AsyncAssetLoader>.Instance.load(AssetPathConverter.convertUnity3dUrl(voiceId), fileName, "navigatorVoice", (AudioClip result)=>{
			ServiceLocator<SoundPlayer>.Instance.voicePlay(result, volume);
		});
		return true;
	}
}
