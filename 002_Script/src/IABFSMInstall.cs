/*
 * Downloads every file listed in InstallFileDataBase and shows the progress. trBuilder shows the
 * GUI, trFileLoad waits for the file list, startInstall queues it, and trInstall keeps at most
 * four loads running through Loader until every file is counted as done. If cache space shrinks
 * during a fresh install, trCapacityError shows a dialog: its left button ends the install and its
 * right button calls reloadTop. trEndWait fades out, frees the cache group and the file list, and
 * changes to the game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Resource install state.
/// </summary>
[AddComponentMenu("Game/Common/FSM/IABGUIInstall")]
public class IABFSMInstall : IABFSMBase
{
	IABGUIInstall gui_;
	private float progressVal_;
	private int cachFileNum_;
	private int loadFileNum_;
	private int nLoadEndFile_;
	private readonly string assetGroup_ = "CacheFile";
	private readonly int loadLimit_  = 4;
	private int nLoad_;
	
	private List<string>			queueFileList_ = new List<string>();		//ファイルリスト
	private Hashtable				assetBundleDatabase_;
	private	InstallFileDataBase		assetDataBuild_;
	private FileDataBase			fileDataBase_;
	
	/// <summary>
	/// Caching.spaceOccupied as seen by the last load callback; it starts at 0.
	/// </summary>
	private long					oldSpaceOccupied_;
	private bool					bCapacityError_;
	private float					rateNow_;
	private float					rateTarget_;
	
	private GameObject	dialog_;
	private int count_;
	
	/// <summary>
	/// Create
	/// </summary>
	public IABFSMInstall( IABControl control ) : base( control )
	{
		Control.visibleGui( IABFSMUpdater.Mode.Install );
		gui_ = Control.ControlObject( IABControl.DisplayIAB.Current ).GetComponent<IABGUIInstall>();
		gui_.Visible = false;
		
		transition( new State( trBuilder ) );
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
	}
	
	public static IABFSMInstall create( IABControl control )
	{
		return new IABFSMInstall( control );
	}
	
	private void startInstall()
	{
		int nCount = 0;
		
		fileDataBase_ = Singleton<FileDataBase>.Instance;
		assetDataBuild_ = Singleton<InstallFileDataBase>.Instance;
		string[] keys = assetDataBuild_.Keys;
		foreach( string key in keys )
		{
			string fileName = key;
			queueFileList_.Add( fileName );
			nCount++;
		}
		
		loadFileNum_ = 0;
		nLoadEndFile_ = 0;
		nLoad_ = 0;
		
		rateNow_ = 0.0f;
		rateTarget_ = 0.0f;
		
		bCapacityError_ = false;
		dialog_ = null;
		
		transition( new State( trInstall ) );
	}
	
	private void endInstall()
	{
		transition( new State( trEndWait ) );
	}
	
	private int	trBuilder( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			gui_.Visible = true;
			
			progressVal_ = 0.0f;
			break;
			
		case FSMBase.Signal.Execute:
			transition( new State( trFileLoad ) );
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}

	private int	trFileLoad( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			// A list that is not ready is set up with the install flag, and Execute polls until
			// IsValid. A ready list starts the install right away.
			if ( !Singleton<InstallFileDataBase>.Instance.IsValid )
			{
				Singleton<InstallFileDataBase>.Instance.setup( Control.IsInstall );
			}
			else { startInstall(); }
			
			break;
			
		case FSMBase.Signal.Execute:
			if ( Singleton<InstallFileDataBase>.Instance.IsValid ) { startInstall(); }
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		return 0;
	}

	private int	trInstall( int signal )
	{
		switch (signal)
		{
		case FSMBase.Signal.Enter:
			break;

		case FSMBase.Signal.Execute:
			// Each Execute tops the number of loads in flight back up to loadLimit_, taking files
			// in queue order.
			while ( nLoad_ < loadLimit_ )
			{
				if ( loadFileNum_ >= queueFileList_.Count ) { break; }
				string fileName = queueFileList_[loadFileNum_];
				loadFileNum_++;
				
				int nResourceVersion;
				// A file already in FileDataBase is skipped (-1) if its name ends in the other
				// layout's postfix; otherwise it uses the current RevisionSpNo. A new file uses
				// AssetsFileVersion when that is valid and lists it, and otherwise the version in
				// its table entry. A file missing from the install table is skipped, and skipped
				// files count as done.
				if ( assetDataBuild_.isExist( fileName ) )
				{
					Hashtable hashtable = assetDataBuild_.get( fileName );
					bool bExists = fileDataBase_.isExist( fileName );
					if ( bExists )
					{
						bool bMatchPostfixFile = checkLayout( fileName );
						if ( !bMatchPostfixFile ) { nResourceVersion = -1; }
						else
						{
							nResourceVersion = ServiceLocator<Configs>.Instance.RevisionSpNo;
						}
					}
					else
					{
						AssetsFileVersion version = Singleton<AssetsFileVersion>.Instance;
						// From here fileName is the converted URL, and the load and the cache
						// flush below use that value.
						fileName = AssetPathConverter.convertUrl( fileName );
						if ( version.IsValid && version.isExist( fileName ) ) { nResourceVersion = version.getVersion( fileName ); }
						else { nResourceVersion = (int)((double)hashtable["version"]); }
					}
				}
				else { nResourceVersion = -1; }
				
				if ( 0 <= nResourceVersion )
				{
					nLoad_++;
					ServiceLocator<Loader>.Instance.load(
						assetGroup_,
						fileName,
						true,
						nResourceVersion,
						delegate( string name, AssetBundle www )
						{
							if ( www != null ) { ServiceLocator<AssetCache>.Instance.unloadFlushForce( assetGroup_, fileName, true, true ); }
							
							nLoad_--;
							nLoadEndFile_++;
							
							if ( Control.IsInstall )
							{
								// During a fresh install, an occupied-space reading lower than the
								// previous one counts as a capacity error, raised only once; 300
								// followed by 280 would trigger it.
								if ( oldSpaceOccupied_ > Caching.spaceOccupied )
								{
									if ( !bCapacityError_ )
									{
										gui_.isPause( true );
										bCapacityError_ = true;
										transition( new State( trCapacityError ) );
									}
								}
								else
								{
									oldSpaceOccupied_ = Caching.spaceOccupied;
								}
							}
						},
						true
					);
				}
				else { nLoadEndFile_++; }
			}
			
			// Progress is finished files plus the loader's current share, divided by the queue
			// size: 3 done, 0.5 loading and 10 queued give 0.35. The shown rate moves 1/64 of the
			// gap each frame, so 0.3 becomes about 0.3008.
			rateTarget_ = ( (float)nLoadEndFile_ + ServiceLocator<Loader>.Instance.loadingPercent() ) / (float)queueFileList_.Count;
			rateNow_ += ( rateTarget_ - rateNow_ ) / 64f;
			if ( 1f < rateNow_ ) { rateNow_ = 1f; }
			gui_.setRate( rateNow_ );
			
			// With an empty queue, the first Execute already ends the install.
			if (nLoadEndFile_ >= queueFileList_.Count)
			{
				endInstall();
			}
			
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Returns false when the base name ends with the other layout's postfix: Mid for the Low
	/// layout, and Low for every other layout.
	/// </summary>
	private bool checkLayout( string fileName )
	{
		bool ret;
		
		string rootName = System.IO.Path.GetFileNameWithoutExtension( fileName );
		string [] postfixArray = new string[1];
		switch ( ServiceLocator<Configs>.Instance.Layout )
		{
		case Configs.LayoutType.Low: postfixArray[0] = "Mid"; break;
		case Configs.LayoutType.Mid:
		case Configs.LayoutType.Hi:
		default: postfixArray[0] = "Low"; break;
		}

		if ( checkPostFix( rootName, postfixArray[0] ) ) { ret = false; }
		else { ret = true; }
		
		return ret;
	}

	private bool checkPostFix( string fileName, string postFix )
	{
		// Case-insensitive check that the first match sits at the end: "bgLow" with "Low" gives 5
		// - 3 = 2 and IndexOf 2, so true.
		return( fileName.Length - postFix.Length == fileName.IndexOf( postFix, System.StringComparison.OrdinalIgnoreCase ) );
	}
	
	private int trCapacityError( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			createErrorDialog( Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_INSTALL_ERROR") );
			break;
			
		case FSMBase.Signal.Execute:
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}
		
		return 0;
	}

	private void createErrorDialog( string msg )
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		
		string button1 = messageTable.getMessage("SP_MSG_INSTALL_ERROR_CONTINUE");
		string button2 = messageTable.getMessage("SP_MSG_INSTALL_ERROR_GAMEEND");

        gui_.createErrorDialog( msg, button1, button2 );
		
		Control.sePlay( IABControl.SoundCode.WindowOpen, 1f, false );
	}

	public override void OnDialogLeftButton()
	{
		Control.sePlay( IABControl.SoundCode.Ok, 1f, false );
		// Continuing ends the install at once, and no further queued files are started.
		endInstall();
	}
	
	public override void OnDialogRightButton()
	{
		Control.sePlay( IABControl.SoundCode.Cancel, 1f, false );
		AppWrapper.ExternalCall( "reloadTop", new object[] { string.Empty } );
	}
	
	private int trEndWait( int signal )
	{
		switch ( signal )
		{
		case FSMBase.Signal.Enter:
			ServiceLocator<Fader>.Instance.play( 1f, 1f );
			count_ = 0;
			break;
			
		case FSMBase.Signal.Execute:
			// count_ starts at 0 and grows on each Execute that does not pass, so leaving takes at
			// least 62 Execute calls and a stopped fader.
			if ( ServiceLocator<Fader>.Instance.IsRunning == false && count_ > 60 )
			{
                ServiceLocator<AssetCache>.Instance.unloadGroup( assetGroup_, false );
				ServiceLocator<AssetCache>.Instance.unloadFlushForce( true );
				ServiceLocator<Loader>.Instance.resetRetryCount();
				assetDataBuild_ = null;
				// The install table is cleared before nextScene stores the revision and changes
				// scene.
				Singleton<InstallFileDataBase>.Instance.clear();
				Singleton<InstallFileDataBase>.clear();
				
				Control.nextScene();
			}
			else { count_++; }
			break;
			
		case FSMBase.Signal.Exit:
			break;
		}

		return 0;
	}
}
