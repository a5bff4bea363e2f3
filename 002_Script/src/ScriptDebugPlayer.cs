/*
 * Debug MonoBehaviour that drives script playback through an on-screen IMGUI menu. While a script
 * plays it shows restart and stop buttons, otherwise a refresh button, plus a centered scrollable
 * list of file buttons when the list has entries and nothing is playing. playScript first tears
 * down any running player through onScriptFinish, then creates a new Script.Player on the
 * environment built in Start. Escape toggles the menu and the attached log window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


/**
 *	SLED actionscriptの動作させるためのテストクラス
 */
public class ScriptDebugPlayer : MonoBehaviour
{
	private bool isPlaying_ = false;
	// インスペクタに貼り付けられてないと動かない sledactionscript単独デバッグの場合に使うもので普段は使わないので無視する
	public DebugLogWindow debugLog_ = null;

	private Script.Environment environment_ = null;
	
	private List<string> filelist_ = new List<string>();
	private bool isValidDebugMenu_ = true;
	
	private string scriptName_ = string.Empty;
	private Vector2 scrollPosition_ = new Vector2( 0.0f, 0.0f );
	private Rect windowRect_ = new Rect(16, 16, 248, 640);
	private Script.Player scriptPlayer_ = null;
	
	/**
	 * ゲーム開始時にあらかじめシナリオファイルの一覧を取得しておく
	 */
	private void Start()
	{
		refreshScriptList();
		Script.StanderdLibrary.debugLog_g = debugLog_;	// for test messaage
		
		// environmentを作成
		environment_ = new Script.Environment();

		// environmentにユーザー変数を定義しておく
		Script.Variables vars = environment_.Variable;
		// Scripts played here can read playerName from the environment's variables.
		vars["playerName"] = "MyPlayerName";
	}
	
	private void collectFiles( DirectoryInfo dir )
	{
	}

	private void refreshScriptList()
	{
		filelist_.Clear();
	}
	
	/**
	 *	更新時に呼ばれる
	 */
	private void OnGUI()
	{
		if( isValidDebugMenu_ == false )
		{
			return;
		}
		
		GUILayout.BeginArea( new Rect( 32, 96, 128, 128 ));
		if( true == isPlaying_)
		{
			if( GUILayout.Button( "restart" ) )
			{
				playScript( scriptName_ );
			}
			if( GUILayout.Button( "Stop" ) )
			{
				onScriptFinish();
			}
		}
		else
		{
			if( GUILayout.Button( "refresh" ))
			{
				refreshScriptList();
			}
		}
		GUILayout.EndArea();
		
		// ファイルリストが空なら描画しない
		if( filelist_.Count == 0 )
		{
			return;
		}
		
		// スクリプト実行中なら描画しない
		if( isPlaying_ == true )
		{
			return;
		}
		
		// 画面の真ん中辺りに表示
		windowRect_.x = ( Screen.width - windowRect_.width ) / 2;
		GUILayout.BeginArea( windowRect_ );
		scrollPosition_ = GUILayout.BeginScrollView( scrollPosition_, GUILayout.Width( 240 ), GUILayout.Height( 688 ) );
		foreach( string filename in filelist_ )
		{
			if( GUILayout.Button( filename ))
			{
				playScript( filename );
				// Only one script starts per GUI event, because the loop ends at the first clicked
				// entry.
				break;
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}	
	
	/**
	 * スクリプトを再生する
	 */
	private void playScript( string filename )
	{
		// Tears down a running player first, which is how the restart button replays the same
		// file.
		onScriptFinish();
		isPlaying_ = true;
		
		scriptName_ = filename;
		scriptPlayer_ = new Script.Player( environment_ );
		// onScriptFinish doubles as the end callback, so a script that ends on its own also clears
		// isPlaying_ and flushes the asset cache.
		scriptPlayer_.play( filename, null, onScriptFinish );
	}
		
	/**
	 * スクリプト実行が終了したらコールバックされる
	 */
	private void onScriptFinish()
	{
		isPlaying_ = false;
		if( scriptPlayer_ != null )
		{
			scriptPlayer_.stop();
			scriptPlayer_ = null;
		}
		
		// リソースを開放する
		ServiceLocator<AssetCache>.Instance.unloadFlushForce(false);
	}

	private void Update()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{	
			isValidDebugMenu_ = !isValidDebugMenu_;
			
			if( null != debugLog_ )	{	
				debugLog_.gameObject.active = isValidDebugMenu_;
			}
		}
	}

}
