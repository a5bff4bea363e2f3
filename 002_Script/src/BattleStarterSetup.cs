/*
 * The main camera and the battle camera get an orthographic size of half the screen height scaled
 * to a 1280-wide layout; it is applied at Start and again whenever SceneStarter invokes the
 * registered callback.
 */
using UnityEngine;

/// <summary>
/// シーンから Starter を呼びだされたときに、バトルに関する
/// 事前設定を行なうクラス。
/// </summary>
public class BattleStarterSetup : MonoBehaviour
{
/// <summary>
/// Example: a 1920x1080 screen gives 1080 * 0.5 * 1280 / 1920 = 360, so the view always spans 1280
/// units across.
/// </summary>
private readonly float  orthographicSize = ServiceLocator<Configs>.Instance.ScreenHeight * 0.5f * 1280 / ServiceLocator<Configs>.Instance.ScreenWidth;
static readonly string[]    updateCamera_  = {
	"/MainCamera",
	"/BattleSceneCamera",
	};
	void updateCamera()
	{
		for( int i = updateCamera_.Length; 0 < i--; ){
			Camera  camera  = GameObject.Find( updateCamera_[ i ] ).GetComponent<Camera>();
			camera.orthographicSize = orthographicSize;
		}
	}

	void Start() {
	ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible( false );

		GameObject      root                    = transform.Find( "/root/starter" ).gameObject;
		SceneStarter    sceneStarter            = root.GetComponent<SceneStarter>();
		// SceneStarter calls this later to re-fit the cameras, for example after the screen
		// changes.
		sceneStarter.updateCameraCallBack_      =
			new SceneStarter.UpdateCameraCallBack( updateCamera );
		updateCamera();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
