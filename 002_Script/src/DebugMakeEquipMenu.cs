using UnityEngine;
using System.Collections;

/// <summary>
/// Debug menu that has the server make an equipment item from a base id (debugCreateEquip) and
/// shows the answer.
/// </summary>
public class DebugMakeEquipMenu : MonoBehaviour {
	private string baseId_ = string.Empty;
	private string result_ = string.Empty;
	private bool isRequesting_ = false;

	void OnGUI() {
		GUILayout.BeginArea(new Rect(20, 40, Screen.width-20, 640));
		GUILayout.Label("装備ID");
		baseId_ = GUILayout.TextField(baseId_, GUILayout.Width(320));
		// One request at a time; an empty id is not sent.
		if ( GUILayout.Button("作成", GUILayout.Width(120), GUILayout.Height(40)) && !isRequesting_ && string.Empty != baseId_ ) {
			request(baseId_);
		}
		GUILayout.Label(result_);
		GUILayout.EndArea();

		GUILayout.BeginArea( new Rect( Screen.width-32-128, 64, 128, 512) );
		// 都に戻る
		if ( GUILayout.Button("城下町", GUILayout.Width(120), GUILayout.Height(40) ) ) {
			ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
		}
		GUILayout.EndArea();
	}

	private void request(string baseId) {
		isRequesting_ = true;
		result_ = "...";
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient client = (WebApiClient)sender;
			client.debugCreateEquip(baseId, new Hashtable(), new Hashtable(), delegate(object result) {
				result_ = baseId + " : " + MiniJSON.JsonEncode(result);
				isRequesting_ = false;
			});
		});
	}

	public void setup() {
		ServiceLocator<Fader>.Instance.play(0.0f, 0.5f);
	}
}
