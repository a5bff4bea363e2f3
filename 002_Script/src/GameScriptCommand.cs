/*
 * Exposes game audio and navigator lookups to the script runtime as named functions. The
 * constructor binds them into the given environment's function table and records each bound name
 * so that clear can unbind them later. Script calls reach the private handlers, which forward to
 * the SoundPlayer service, the user status and the navigator table. Voice clips load
 * asynchronously under numeric handles kept in voiceList_. Scripts load, play (directly or at
 * random) and remove clips by handle, and clear destroys every loaded clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 *	Burn scriptコマンド
 */
public class GameScriptCommand
{
	/// <summary>
	/// Next handle that loadVoice hands out; it is post-incremented, so handles run 0, 1, 2 in load
	/// order.
	/// </summary>
	private uint voiceId_ = 0;
	/// <summary>
	/// Holds the name returned by each bind call; clear replays this list to unbind them.
	/// </summary>
	private List<string> functionList_ = new List<string>();
	/// <summary>
	/// Holds only clips whose async load has completed, because the entry is added later, in the
	/// load callback.
	/// </summary>
	private Dictionary<uint, AudioClip> voiceList_ = new Dictionary<uint, AudioClip>();

	/**
	 * コンストラクタ
	 */
	public GameScriptCommand( Script.Environment env )
	{
		bindFunctions( env );
	}
	
	/**
	 * 関数をバインドする
	 */
	private void bindFunctions( Script.Environment env )
	{
		Script.Functions funcs = env.Funcstion;
		functionList_.Add( funcs.bind<string>( "game_getMyNavigator", getMyNavigator ) );
		functionList_.Add( funcs.bind<string>( "game_playSe", playSe ) );
		functionList_.Add( funcs.bind<float, float>( "game_fadeSe", fadeSe ) );
		functionList_.Add( funcs.bind<string, float>( "game_playBGM", playBGM ) );
		functionList_.Add( funcs.bind<string, float>( "game_playCrossFadeBGM", playCrossFadeBGM ) );
		functionList_.Add( funcs.bind<float>( "game_stopBGM", stopBGM ) );
		functionList_.Add( funcs.bind<float, float>( "game_fadeVoice", fadeVoice ) );
		functionList_.Add( funcs.bind<string>( "game_getCurrentBGM", getCurrentBGM ) );
		functionList_.Add( funcs.bind<string>( "game_getCurrentBGM", getCurrentBGM ) );
		functionList_.Add( funcs.bind<uint, string>( "game_loadVoice", loadVoice ) );
		functionList_.Add( funcs.bind<uint>( "game_playVoice", playVoice ) );
		functionList_.Add( funcs.bind( "game_playRandomVoice", playRandomVoice ) );
		functionList_.Add( funcs.bind<uint>( "game_removeVoice", removeVoice ) );
		functionList_.Add( funcs.bind( "game_removeAllVoice", removeAllVoice ) );
	}

	/// <summary>
	/// Unbinds the recorded names from the function table of Singleton&lt;Script.Environment&gt;,
	/// destroys every loaded clip and forgets the names, so the bindings and clips stay in place
	/// until this is called.
	/// </summary>
	public void clear()
	{
		Script.Functions funcs = Singleton<Script.Environment>.Instance.Funcstion;
		foreach( string funcname in functionList_)
		{
			funcs.unbind( funcname );
		}
				
		removeAllVoice();
		functionList_.Clear();
	}
	
	private string getMyNavigator()
	{
		string myNavi = Singleton<UserStatus>.Instance.Navi.activeNavigator_;
		string myNaviColor = Singleton<UserStatus>.Instance.Navi.activeColorId_;
		return Singleton<NavigatorTableAccessor>.Instance.getImage( myNavi, myNaviColor );
	}
	
	private void playSe( string seId)
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay( seId );
	}
		
	
	private void fadeSe( float volume, float sec )
	{
		ServiceLocator<SoundPlayer>.Instance.seFadeStart( volume, sec ); 	// instant
	}
	
	
	private void fadeVoice( float volume, float sec )
	{
		ServiceLocator<SoundPlayer>.Instance.voiceFadeStart( volume, sec ); 	// instant
	}
	
	private void playBGM( string bgmId, float fadeTime)
	{
		// An empty id or the literal "none" is treated as a request to stop the music, using the
		// same fade time.
		if( bgmId == string.Empty || "none" == bgmId )
		{
			stopBGM( fadeTime );
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( bgmId, fadeTime );
	}
	
	private void playCrossFadeBGM( string bgmId, float fadeTime)
	{
		if( bgmId == string.Empty )
		{
			stopBGM( fadeTime );
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.bgmPlayStream( bgmId, fadeTime );
	}
	
	private void stopBGM(float fadeTime)
	{
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW( fadeTime );
	}
	
	private string getCurrentBGM()
	{
		return ServiceLocator<SoundPlayer>.Instance.BgmId;
	}

	
	private uint loadVoice( string voiceName )
	{
		// The handle is captured before the load starts and is returned at once, so playVoice or
		// removeVoice on it return without effect until the callback below has stored the clip.
		uint voiceId = voiceId_++;
		ServiceLocator<AsyncAssetLoader>.Instance.loadAsync( AssetPathConverter.convertUnity3dUrl( voiceName ), voiceName, string.Empty, (AudioClip result ) => {
				voiceList_.Add( voiceId, result );
		});
		return voiceId;	
	}
	
	private void playVoice( uint handle )
	{
		if( voiceList_.ContainsKey( handle ) == false )
		{
			return;
		}
		
		AudioClip voice = voiceList_[ handle ];
		ServiceLocator<SoundPlayer>.Instance.voicePlay( voice, 1.0f );
	}
	
	private void playRandomVoice()
	{
		if( voiceList_.Count == 0 )
		{
			return;
		}
		
		// Picks the n-th key in dictionary order; with 3 clips, chosenIndex is 0, 1 or 2.
		uint chosenIndex = ( uint )UnityEngine.Random.Range( 0, voiceList_.Count );
		// i is post-incremented inside the comparison, so the first key is compared against 0 and
		// the second against 1.
		int i = 0;
		foreach( uint handle in voiceList_.Keys )
		{
			if( chosenIndex != i++ )
			{
				continue;
			}
			
			playVoice( handle );
			break;
		}
	}
	
	private void removeVoice( uint handle )
	{
		if( voiceList_.ContainsKey( handle ) == false )
		{
			return;
		}
		
		AudioClip voice = voiceList_[ handle ];
		// Passing true lets DestroyImmediate destroy the clip even if it is an asset, and removing
		// the entry means the handle no longer resolves.
		UnityEngine.Object.DestroyImmediate( voice, true );
		voiceList_.Remove( handle );
	}
	
	private void removeAllVoice()
	{
		foreach( KeyValuePair<uint, AudioClip> pair in voiceList_ )
		{
			UnityEngine.Object.DestroyImmediate( pair.Value, true );
		}

		voiceList_.Clear();
	}
}
