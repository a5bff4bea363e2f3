/*
 * Plays inspector-configured sound effects on delays. Start takes the sound player from the
 * service locator and launches one coroutine per entry, each timing from Start on its own, so
 * entries set to 0.5 and 1.0 sound at 0.5 s and 1.0 s.
 */
using UnityEngine;
using System.Collections;

// SE再生Timing記入用class インスペクタで展開できるようにSerializableする
[System.Serializable]
public class SePlayData
{
	public string id;
	public float waitTime;
}

//---------------------------
// エフェクトSEを扱うクラス
//---------------------------
public class BattleEffectSEPlayerCS : MonoBehaviour
{
	//-----------------
	//Inspector表示メンバ
	//-----------------
	// インスペクタで設定する各SE音情報
	public SePlayData[] seData;

	//-----------------
	//Private メンバ
	//-----------------
	private SoundPlayer soundPlayer_;

	// SE再生処理 (１つのSE毎にコルーチンが１つ立ち上がる)
	void Start ()
	{
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;

		foreach(var se in seData){
			StartCoroutine( SePlay(se) );
		}
	}

	// SE再生本処理
	IEnumerator SePlay( SePlayData seData )
	{
		// An entry without an id ends at once, without waiting or playing.
		if( seData.id == null || seData.id.Length == 0 ){
			yield break;
		}

		// 指定秒数待ってからSEを鳴らす
		yield return new WaitForSeconds( seData.waitTime );
		soundPlayer_.sePlay( seData.id );
	}
}
