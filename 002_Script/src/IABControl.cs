/*
 * Runs the resource install screen. It chooses between install and upgrade from the revision
 * stored in PlayerPrefs and reads the matching sizes and times from the message table. It then
 * fills the install GUI with a random pick of item ids and starts the IABFSMUpdater state machine,
 * which it steps from Update. States call back into it to switch the active GUI, play sounds and
 * leave for the game scene.
 */
using UnityEngine;

/// <summary>
/// Resource install control.
/// </summary>
[AddComponentMenu("Game/Common/FSM/IABControl")]
public class IABControl : MonoBehaviour
{
	public enum SoundCode
	{
		Ok = 0,
		Cancel,
		WindowOpen,
		
		Num,
	}
	
	public enum DisplayIAB
	{
		Current = 0,
		
		Num = 1,
	}
		
	/// <summary>
	/// A stored revision of 0 means a full install is due; any other value below the current
	/// revision means an upgrade.
	/// </summary>
	public static readonly string installRevisionKey_ = "InstallRivisionKey";
	
	private IABFSMUpdater		updater_;
	private IABFSMUpdater.Mode	controlIABMode_;
	private bool				bInstall_;
	private int					timeInstall3G_ = 30;
	private int					timeInstallLTE_ = 20;
	private int					timeInstallWifi_ = 15;
	private int					downloadMSize_ = 500;
	private int					unpackedMSize_ = 1000;
	
	private static readonly int shuffleCount_ = 100;
	private static readonly int selectBushoCount_ = 10;
	private static readonly string[] BushoId_ =
	{
			"item01_0000101",
			"item01_0001301",
			"item01_0004001",
			"item01_0005401",
			"item01_0008501",
			"item01_0009301",
			"item01_0011101",
			"item01_0012301",
			"item01_0014201",
			"item01_0015901",
			"item01_0017201",
			"item01_0019301",
			"item01_0022201",
			"item01_0023001",
			"item01_0026001",
			"item01_0031101",
			"item01_0031701",
			"item01_0034101",
			"item01_0035701",
			"item01_0040201",
			"item01_0044501",
			"item01_0047901",
			"item01_0061401",
			"item01_0067301",
			"item01_0068901",
			"item01_0075701",
			"item01_0078701",
			"item01_0081401",
			"item01_0084201",
			"item01_0086601",
			"item01_0087901",
			"item01_0089101",
			"item01_0091601",
			"item01_0093801",
			"item01_0097901",
			"item01_0099701",
			"item01_0101201",
			"item01_0102001",
			"item01_0103801",
			"item01_0107201",
			"item01_0108401",
			"item01_0111001",
			"item01_0112401",
			"item01_0114501",
			"item01_0117501",
			"item01_0118601",
			"item01_0121801",
	};
	private static readonly string[] SoundRes_ =
	{
		"sp/sound/ok_a",
		"sp/sound/cancel",
		"yesno_window",
	};
	
	public GameObject back_ = null;
	public GameObject IABGUIConfirm_ = null;
	public GameObject IABGUIInstall_ = null;
	           
	private GameObject[]	controlObject_ = new GameObject[(int)DisplayIAB.Num];
	private AudioClip[]		audioClip_;
	
	/// <summary>
	/// Drops the first character and parses the rest, so "X500" gives 500; int.Parse throws on any
	/// other form.
	/// </summary>
	private int StringToInt( string val )
	{
		return int.Parse( val.Substring( 1, val.Length - 1 ) );
	}
	
	private void Awake()
	{
		// A stored 0, meaning nothing saved or a reset, selects the _INSTALL_ messages; any other
		// value selects the _UPGRADE_ ones.
		bInstall_ = ( PlayerPrefs.GetInt( installRevisionKey_, 0 ) == 0 ) ? true : false;
		string keyname;
		if ( bInstall_ ) { keyname = "_INSTALL_"; }
		else { keyname = "_UPGRADE_"; }
		
		string val;
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		val = messageTable.getMessage( "SP_MSG" + keyname + "3G_TIME" );
		timeInstall3G_ = StringToInt( val );
		
		val = messageTable.getMessage( "SP_MSG" + keyname + "LTE_TIME" );
		timeInstallLTE_ = StringToInt( val );
		
		val = messageTable.getMessage( "SP_MSG" + keyname + "WIFI_TIME" );
		timeInstallWifi_ = StringToInt( val );
		
		string tag;
		string middle = "ANDROID_";
		Configs configs = ServiceLocator<Configs>.Instance;
		// For example, an upgrade on a Mid layout reads SP_MSG_UPGRADE_DLOAD_SIZE_ANDROID_MID; an
		// unknown layout falls back to HI.
		tag = "SP_MSG" + keyname + "DLOAD_SIZE_" + middle;
		switch ( configs.Layout )
		{
		case Configs.LayoutType.Low: tag += "LOW"; break;
		case Configs.LayoutType.Mid: tag += "MID"; break;
		case Configs.LayoutType.Hi : tag += "HI"; break;
		default: tag += "HI"; break;
		}
		
		val = messageTable.getMessage( tag );
		downloadMSize_ = StringToInt( val );
		
		tag = "SP_MSG" + keyname + "UNPACK_SIZE_" + middle;
		switch ( configs.Layout )
		{
		case Configs.LayoutType.Low: tag += "LOW"; break;
		case Configs.LayoutType.Mid: tag += "MID"; break;
		case Configs.LayoutType.Hi : tag += "HI"; break;
		default: tag += "HI"; break;
		}
		
		val = messageTable.getMessage( tag );
		unpackedMSize_ = StringToInt( val );
		
		audioClip_ = new AudioClip[(int)SoundCode.Num];
		// SoundRes_ must list its paths in SoundCode order, since the enum value is the array
		// index.
		for ( int n = 0; n < (int)SoundCode.Num; ++n )
		{
			audioClip_[n] = Resources.Load( SoundRes_[n], typeof(AudioClip) ) as AudioClip;
		}
	}
	
	private void Start()
	{
		SimpleSprite back = back_.GetComponent<SimpleSprite>();
		back.SetSize( ServiceLocator<Configs>.Instance.ScreenWidth, ServiceLocator<Configs>.Instance.ScreenHeight );
		
		IABGUIInstall gui = IABGUIInstall_.GetComponent<IABGUIInstall>();
		
		int[] temp = new int[BushoId_.Length];
		for ( int n = 0; n <BushoId_.Length; ++n ) { temp[n] = n; }
		
		System.Random rnd = new System.Random();
		// Makes 100 random pair swaps of the indices, skipping equal pairs, and adds the first 10
		// ids picked. Because indices are only swapped, no id repeats; BushoId_ needs at least
		// selectBushoCount_ entries.
		for ( int n = 0; n < shuffleCount_; ++n )
		{
			int srcidx = rnd.Next( BushoId_.Length );
			int dstidx = rnd.Next( BushoId_.Length );
			
			if ( srcidx != dstidx )
			{
				int val = temp[srcidx];
				temp[srcidx] = temp[dstidx];
				temp[dstidx] = val;
			}
		}
		
		for ( int n = 0; n < selectBushoCount_; ++n )
		{
			gui.addBusho( BushoId_[temp[n]] );
		}
		
		// Both GUI roots start hidden; each state makes its own GUI visible.
		IABGUIConfirm_.SetActiveRecursively( false );
		IABGUIInstall_.SetActiveRecursively( false );
		
		// FSMの生成
		updater_ = new IABFSMUpdater( this );
		updater_.start();
		updater_.changeMode( IABFSMUpdater.Mode.WaitStart );
	}

	private void OnDestroy()
	{
		audioClip_ = null;
	}
	
	private void Update()
	{
		updater_.update();
	}
	
	public void visibleGui( IABFSMUpdater.Mode mode )
	{
		// Acts only on a mode change. The old current GUI root is deactivated and the new one
		// recorded; modes other than Confirm and Install leave no current object. Nothing is
		// activated here.
		if ( controlIABMode_ != mode )
		{
			if ( controlObject_[ (int)DisplayIAB.Current ] != null )
			{
				controlObject_[ (int)DisplayIAB.Current ].SetActiveRecursively( false );
				controlObject_[ (int)DisplayIAB.Current ] = null;
			}
			
			switch( mode )
			{
			case IABFSMUpdater.Mode.Confirm:
				controlObject_[ (int)DisplayIAB.Current ] = IABGUIConfirm_;
				break;
			case IABFSMUpdater.Mode.Install:
				controlObject_[ (int)DisplayIAB.Current ] = IABGUIInstall_;
				break;
			}
			
			controlIABMode_ = mode;
		}
	}
	
	public GameObject ControlObject( DisplayIAB idx )
	{
		return controlObject_[(int)idx];
	}

	public void nextScene()
	{
		// Saving the current revision makes IsMustInstall false on later runs.
		setInstallRevisionKey( ServiceLocator<Configs>.Instance.RevisionSpNo );
		ServiceLocator<SceneChanger>.Instance.process( "game", 0f );
	}
	
	public bool IsInstall { get { return bInstall_; } }
	
	public int timeInstall3G { get { return timeInstall3G_; } }
	public int timeInstallLTE { get { return timeInstallLTE_; } }
	public int timeInstallWifi { get { return timeInstallWifi_; } }
	public int downloadMSize { get { return downloadMSize_; } }
	public int unpackedMSize { get { return unpackedMSize_; } }
	
	public void sePlay( SoundCode code, float volume, bool isLoop )
	{
		// Skipped once OnDestroy has dropped the clips.
		if ( audioClip_ != null )
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay( audioClip_[(int)code], volume, isLoop );
		}
	}
	
	public IABFSMUpdater FSMUpdater { get { return updater_; } }
	public IABFSMBase CurrentState{ get { return updater_.CurrentState; } }
	
	public static bool IsMustInstall
	{
		get
		{
			return ( PlayerPrefs.GetInt( installRevisionKey_, 0 ) < ServiceLocator<Configs>.Instance.RevisionSpNo );
		}
	}
	
	public static void resetInstallRevisionKey()
	{
		setInstallRevisionKey( 0 );
	}
	
	public static void updateInstallRevisionKey()
	{
		// Stores the revision minus one. With revision 5 it stores 4, so IsMustInstall is true
		// and, the value being nonzero, the next Awake takes the upgrade path.
		setInstallRevisionKey( ServiceLocator<Configs>.Instance.RevisionSpNo -1 );
	}
	
	public static void setInstallRevisionKey( int revision )
	{
		PlayerPrefs.SetInt( installRevisionKey_, revision );
		// Saved at once so the value survives the app quitting.
		PlayerPrefs.Save();
	}
}
