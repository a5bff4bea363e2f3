/*
 * Opens the treasure HTML page: callHTML spawns an HTMLOpener, and only once that opener fires
 * does it create the mediator, register the reward id and callback on it and pass on the static
 * debug flag.
 */
using UnityEngine;

public class HTMLTreasure : MonoBehaviour {

	public delegate void Callback(bool isError);

	private static bool bDebug = false;

	public static void callHTML(string id, Callback callback) {
		//オープン処理（ここで時間的ロック）
		HTMLOpener opener = new GameObject("HTMLOpener").AddComponent<HTMLOpener>();
		opener.setCallback(delegate {
			//メインオブジェクト生成
			GameObject mediatorObject = new GameObject("__HTMLTreasureMediatorObject__");
			HTMLTreasureMediator mediator = mediatorObject.AddComponent<HTMLTreasureMediator>();
			mediator.register(id, callback);
			mediator.setDebug(bDebug);
		});

	}

	public static void setDebugMode(bool isDebug) {
		bDebug = isDebug;
	}

	public static bool getDebugMode() {
		return bDebug;
	}
}
