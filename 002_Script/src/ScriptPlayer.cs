/*
 * Wraps a Script.Environment and Script.Player pair for game scenes. setup builds both, optionally
 * binding the standard library and the user's name, and play and stop forward to the player,
 * returning without effect until setup has run.
 */
using UnityEngine;
using Script;

//---------------------------------------------------------------------
// スクリプト再生クラス
//---------------------------------------------------------------------
public class ScriptPlayer
{
	public void setup( bool isSharedVariables, bool isSharedFunctions, bool isCommonSetting )
	{
		environment_ = new Environment( isSharedVariables, isSharedFunctions );
		if( isCommonSetting )
		{
			setupCommon();
		}

		player_ = new Player( environment_ );
	}
    
	// 共通セットアップ
	private void setupCommon()
	{
		Variables vars = environment_.Variable;
		
		// ライブラリのバインド
		Script.StanderdLibrary.setup( environment_ );
		// Burn用スクリプトコマンドは継承する側でやる
		
		// ユーザー名
		vars[ "playerName" ] = Singleton<UserStatus>.Instance.Entry.userName_;
	}
	
	// スクリプト再生
	public void play( string fileName, ScriptPlayer.Callback callback )
	{
		if( player_ == null )
		{
			return;
		}
		
		// When playback completes, the player is stopped before the caller's callback runs.
		player_.play( fileName, null, () => {
			stop();
			callback();
		});
	}
	
	// スクリプト再生停止
	public void stop()
	{
		if( player_ == null )
		{
			return;
		}
		
		player_.stop();
	}

	private void OnDestroy()
	{
		if( player_ == null )
		{
			return;
		}
		
		player_.stop();
		player_ = null;
	}

	public Layouter Layouter {
		get {
			// Null until setup has created the player.
			if(player_ == null)
				return null;
			return player_.Layouter;
		}
	}
	public Environment Environment {
		get {
			return environment_;
		}
	}
	
	public delegate void Callback();

	
	private Player	player_ = null;
	private Environment environment_ = null;
}
