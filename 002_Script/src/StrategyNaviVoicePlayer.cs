/*
 * Loads the voice clips listed for one voice id and scene category, then plays one of them by
 * index or at random. setup stores the id and category, then runs loadSound as a coroutine on a
 * new GameObject that carries a OneTimeCoroutineCaller. loadSound asks VoiceTableAccessor for the
 * file names and starts one async load per name. Each callback appends its clip, so list positions
 * follow the order in which the loads finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; //List

public class StrategyNaviVoicePlayer {
	private VoiceTableAccessor.VoiceScene type_;
	private List<AudioClip> voiceList_ = new List<AudioClip>();
	private string id_ = string.Empty;
	
	public StrategyNaviVoicePlayer() {
	}
	
	public void setup(string voiceId, VoiceTableAccessor.VoiceScene category) {
		id_ = voiceId;
		type_ = category;

		OneTimeCoroutineCaller caller = new GameObject().AddComponent<OneTimeCoroutineCaller>();
		caller.call(loadSound);
	}
	
	public void clear () {
		voiceList_.Clear();
	}
	
	private IEnumerator loadSound() {
		ArrayList voiceArray = Singleton<VoiceTableAccessor>.Instance.getVoiceFileNames(id_, type_);
		if (null == voiceArray) {
			yield break;
		}
		voiceList_.Clear();

		for (int i = 0; i < voiceArray.Count; i++) {
			string voiceName = (string)voiceArray[i];
			ServiceLocator<AsyncAssetLoader>.Instance.loadAsync(AssetPathConverter.convertUnity3dUrl(voiceName), voiceName, string.Empty, new AsyncAssetLoader.Impl<AudioClip>.Callback(delegate(AudioClip result) {
				voiceList_.Add(result);
			}));
		}
		
		// Waits until every requested clip has been added. A play call made before then sees a
		// shorter list.
		while (voiceList_.Count < voiceArray.Count) {
			yield return 0;
		}
	}
	
	/*
	ランダム再生
	 */
	public void playRandom() {
		// The integer Random.Range excludes its upper bound. On an empty list it returns 0, and
		// play then returns without sound because Count <= index.
		int index = Random.Range(0,voiceList_.Count);
		play(index);
	}

	/*
	インデックス再生
	 */
	public void play(int index) {
		if (voiceList_.Count <= index) {
			return;
		}

		ServiceLocator<SoundPlayer>.Instance.voicePlay(voiceList_[index],1.0f);
	}
}
