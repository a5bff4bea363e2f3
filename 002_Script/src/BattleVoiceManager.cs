/*
 * Loads battle voice clips through the asset loader and keeps them in voiceMap by key. The list
 * overload of load looks up each info's file names. It then loads either every file into one
 * Voice's voices list, or a single file picked by elem modulo the count or at random. The other
 * overloads load one clip and also pass the Voice to a callback. Voice.play starts a clip and
 * enters it in playingVoiceList, which Update ticks until the elapsed time passes the clip length.
 * Nothing loads when the voice setting is Off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoiceScene = VoiceTableAccessor.VoiceScene;

// 戦闘用ボイスのロードとアクセスを行います。
public class BattleVoiceManager : MonoBehaviour
{
	/*
	 * Voice Load callback: void func(Voice voice)
	 */
	public delegate void Callback(Voice voice);
	
	public class Voice
	{
		private BattleVoiceManager manager;
		private AudioClip audio;
		private AudioSource audioSource;
		public List<Voice> voices = new List<Voice>();	// 複数ボイスがあるケース用
		private float elapsed = 0.0f;
		
		public Voice() {}
		public Voice(BattleVoiceManager manager, AudioClip audio)
		{
			this.manager = manager;
			this.audio = audio;
		}
		
		/// <summary>
		/// Adds the frame time to elapsed; it is ticked only while the voice sits in
		/// playingVoiceList.
		/// </summary>
		public bool update()
		{
			elapsed += Time.deltaTime;
			return isEnd();
		}
		
		// 再生に成功したか
		public bool play()
		{
			if (null == audio)
			{
				BattleDebug.LogWarning("audio is not found...", 11);
				return false;
			}
			
			audioSource = ServiceLocator<SoundPlayer>.Instance.voicePlay(audio, 1f);
			if (null == audioSource)	// ここで true でも、実際に流れてくるとは限らず
			{
				BattleDebug.LogWarning("AudioSource is not found...", 11);
				return false;
			}
			
			manager.playingVoiceList.Add(this);	// とりあえず、きちんと再生を始めたので、playingVoiceに登録しておく
			return true;
		}
		
		/// <summary>
		/// Counts as ended when there is no source or the source has no clip. Otherwise it ends
		/// once elapsed exceeds the clip length; for example, a 2.0 s clip ends on the first frame
		/// after 2.0 s.
		/// </summary>
		public bool isEnd()
		{
			if (null == audioSource)
			{
				BattleDebug.LogWarning("Audio is not load, so AudioSouce is null.", 11);
				return true;
			}
			else if (null == audioSource.audio)
			{
				BattleDebug.LogWarning("AudioSource does not have audio.");
				return true;
			}
			
			if (elapsed > audio.length) { return true; }
			return false;
		}
		
		/// <summary>
		/// Unlike isEnd, reads the source's own playing state instead of the elapsed timer.
		/// </summary>
		public bool isPlaying()
		{
			if (null == audioSource)
			{
				BattleDebug.LogWarning("Audio is not load, so AudioSouce is null.", 11);
				return false;
			}
			else if (null == audioSource.audio)
			{
				BattleDebug.LogWarning("AudioSource does not have audio.");
				return false;
			}
			// 再生が終わってしまっている場合
			
			if (audioSource.isPlaying){ return true; }
			return false;
		}
	}
	
	private static readonly string fileGroupName_g = "vsBattle";
	private Dictionary<string, Voice> voiceMap = new Dictionary<string, Voice>();
	private List<Voice> playingVoiceList = new List<Voice>();
	
	void Update()
	{
		// The index advances only when nothing was removed, so no voice is skipped after a
		// removal.
		for (int i = 0; i < playingVoiceList.Count;)
		{
			Voice playingVoice = playingVoiceList[i];
			bool bEnd = playingVoice.update();
			
			if (bEnd)
			{
				playingVoiceList.Remove(playingVoice);
			}
			else
			{
				++i;
			}
		}
	}
	
	public void load(List<BattleVoiceInfo> infos)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		// With voices switched off nothing is loaded, so later getVoice calls fall back to empty
		// Voices.
		if (config.VoiceSetting == Configs.SwitchType.Off) { return; }
		
		foreach (BattleVoiceInfo info in infos)
		{
			if (info.voiceId != string.Empty)
			{
				// An info whose id is empty, or whose table lookup returns null, is skipped.
				ArrayList voiceTable =  Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(info.voiceId, info.type);
				if (null == voiceTable)
				{
					continue;
				}
				
				int r = 0;
				string keyName = info.keyName;
				if (info.useAllVoices)
				{
					// すべて登録する
					AsyncAssetLoader.Impl<AudioClip>.Callback	getAllVoicesCallback = (AudioClip result) =>
					{
						// Clips arrive one callback at a time. The first becomes the map entry and
						// also the first item of its own voices list; later ones are appended, so
						// getVoiceRandomly can pick among all clips loaded so far.
						Voice voice = new Voice(this, result);
						if (!voiceMap.ContainsKey(keyName))
						{
							voiceMap[keyName] = voice;
							voice.voices.Add(voice);
						}
						else
						{
							voiceMap[keyName].voices.Add(voice);
						}
					};
					foreach (string voiceFileName in voiceTable)
					{
						ServiceLocator<AsyncAssetLoader>.Instance.load(AssetPathConverter.convertUnity3dUrl(voiceFileName), voiceFileName, fileGroupName_g, getAllVoicesCallback);
					}
				}
				else
				{
					if (info.useElem)
					{
						// Picks by number, wrapping around the table: elem 7 with 3 files selects
						// index 1.
						r = info.elem % voiceTable.Count;		// ナンバーで取得
					}
					else
					{
						r = UnityEngine.Random.Range(0, voiceTable.Count);
					}
					// 1つだけ登録する
					AsyncAssetLoader.Impl<AudioClip>.Callback	getOneVoiceCallback = (AudioClip result) =>
					{
						Voice voice = new Voice(this, result);
						// A key that already holds a voice keeps it, and the new clip is not
						// stored.
						if (!voiceMap.ContainsKey(keyName))
						{
							voiceMap[keyName] = voice;
						}
					};
					string voiceFileName = (string)voiceTable[r];
					ServiceLocator<AsyncAssetLoader>.Instance.load(AssetPathConverter.convertUnity3dUrl(voiceFileName), voiceFileName, fileGroupName_g, getOneVoiceCallback);
				}
			}
		}
	}
	
	/*
	 *  不使用 debug ボイスを使用する場合に使用
	 */
	public bool load(BattleVoiceInfo info, Callback callback)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		if (config.VoiceSetting == Configs.SwitchType.Off) { return false; }
		
		if (info.voiceId != string.Empty)
		{
			ArrayList voiceTable =  Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(info.voiceId, info.type);
			if (null == voiceTable)
			{
				return false;
			}
			
			int r = UnityEngine.Random.Range(0, voiceTable.Count);
			string keyName = info.keyName;
			AsyncAssetLoader.Impl<AudioClip>.Callback clip2VoiceCallback = (AudioClip result) =>
			{
				Voice voice = new Voice(this, result);
				if (!voiceMap.ContainsKey(keyName))
				{
					voiceMap[keyName] = voice;
				}
				callback(voice);
			};
			
			ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(AssetPathConverter.convertUnity3dUrl((string)voiceTable[r]), (string)voiceTable[r], fileGroupName_g, clip2VoiceCallback);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same flow, but with the navigator voice table; the first loader argument is built from
	/// voiceId rather than from the chosen file name.
	/// </summary>
	public bool load(string keyName, string voiceId, NavigatorVoiceTableAccessor.VoiceScene voiceScene, Callback callback)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		if (config.VoiceSetting == Configs.SwitchType.Off) { return false; }
		
		if (voiceId != string.Empty)
		{
			ArrayList voiceTable =  Singleton<NavigatorVoiceTableAccessor>.Instance.getVoiceFileNames(voiceId, voiceScene);
			if (null == voiceTable)
			{
				return false;
			}
			
			int r = UnityEngine.Random.Range(0, voiceTable.Count);
			AsyncAssetLoader.Impl<AudioClip>.Callback clip2VoiceCallback = (AudioClip result) =>
			{
				Voice voice = new Voice(this, result);
				if (!voiceMap.ContainsKey(keyName))
				{
					voiceMap[keyName] = voice;	// とりあえず、こういう感じに対応する感じですかね
				}
				callback(voice);
			};
			
			ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(AssetPathConverter.convertUnity3dUrl(voiceId), (string)voiceTable[r], fileGroupName_g, clip2VoiceCallback);
			return true;
		}
		
		return false;
	}
	
	/*
	 *  一つ一つ指定して取得します
	 */
	public bool load(string keyName, string voiceId, int index, NavigatorVoiceTableAccessor.VoiceScene voiceScene, Callback callback)
	{
		Configs config = ServiceLocator<Configs>.Instance;
		if (config.VoiceSetting == Configs.SwitchType.Off) { return false; }
		
		if (voiceId != string.Empty)
		{
			ArrayList voiceTable =  Singleton<NavigatorVoiceTableAccessor>.Instance.getVoiceFileNames(voiceId, voiceScene);
			if ((null == voiceTable) || (index >= voiceTable.Count))
			{
				return false;
			}
			
			int r = index;
			AsyncAssetLoader.Impl<AudioClip>.Callback clip2VoiceCallback = (AudioClip result) =>
			{
				Voice voice = new Voice(this, result);
				if (!voiceMap.ContainsKey(keyName))
				{
					voiceMap[keyName] = voice;	// とりあえず、こういう感じに対応する感じですかね
				}
				callback(voice);
			};
			
			ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(AssetPathConverter.convertUnity3dUrl(voiceId), (string)voiceTable[r], fileGroupName_g, clip2VoiceCallback);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// An unknown key yields a new empty Voice, whose play returns false, so callers get an object
	/// rather than null.
	/// </summary>
	public Voice getVoice(string keyName)
	{
		if(!voiceMap.ContainsKey(keyName))
		{
			Debug.LogWarning("Voice wasn't found in voice manager: " + keyName);
			return new Voice();
		}
		return voiceMap[keyName];
	}

	/// <summary>
	/// A voice loaded singly has an empty voices list and is returned itself. An all-voices entry
	/// returns a random member, which may be the stored head.
	/// </summary>
	public Voice getVoiceRandomly(string keyName)
	{
		if(!voiceMap.ContainsKey(keyName))
		{
			Debug.LogWarning("Voice wasn't found in voice manager: " + keyName);
			return new Voice();
		}
		
		// 複数ある場合
		if(voiceMap[keyName].voices.Count == 0)
		{
			return voiceMap[keyName];
		}
		
		int index = UnityEngine.Random.Range(0, voiceMap[keyName].voices.Count);
		return voiceMap[keyName].voices[index];
	}
}
