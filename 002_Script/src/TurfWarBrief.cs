/*
 * Runs the briefing scene's startup and teardown. Start registers the scene camera, then either
 * leaves for the "politic" scene when the briefing cache is not valid or sets up the world map,
 * music and status bar. A coroutine then swaps the UI manager's WinCamera and GlobalCamera, and
 * destroy swaps them back and restores the WinCamera depth that the coroutine saved.
 */
using UnityEngine;
using System.Collections;

public class TurfWarBrief : MonoBehaviour
{
	public Camera camera_;

	public TurfWarWorldMap worldMap_;

	private float saveWinCameraDepth_;

	void Awake()
	{
        ServiceLocator<Fader>.Instance.play( 1f, 0f );
	}

	void Start()
	{
		ServiceLocator<FullScreenChanger>.Instance.addFullScreenCamera(camera_);

		onSetup ();

		StartCoroutine( swapCamera( "/ServiceLocatorRoot/WinCamera", "/ServiceLocatorRoot/GlobalCamera" ) );

	}

	// Update is called once per frame
	void Update ()
	{
	
	}


	void onSetup()
	{
        // When the cache is not valid the scene is left at once, so the camera, map and music
        // setup below never runs.
        if( false == Singleton<TurfWarBriefCache>.Instance.IsValid )
		{
            ServiceLocator<StreamingSceneChanger>.Instance.process("politic", 0.5f, null);
            return;
		}

		UIManager.instance.AddCamera (camera_, -1, 10000f, UIManager.instance.uiCameras.Length);

        worldMap_.setup();

        StatusView.Instance.setTimerView(false);

		ServiceLocator<Fader>.Instance.play(0f, 0.5f);
        ServiceLocator<SoundPlayer>.Instance.bgmPlayStream("music_war", 0.5f);

        var status = StatusView.Instance;
        status.enableGotoMypage(false);
        status.setTimerView(false);
	}

	public void destroy()
	{
		// Coroutines are stopped first so a still-running swapCamera cannot swap cameras or change
		// depth after the teardown swap below.
		StopAllCoroutines ();


		Transform winCameraTransform = transform.Find( "/ServiceLocatorRoot/WinCamera" );
		Transform globalCameraTransform = transform.Find( "/ServiceLocatorRoot/GlobalCamera" );

		if( winCameraTransform != null && globalCameraTransform != null )
		{
			GlobalCamera.swapUIManagerCamera (winCameraTransform.GetComponent<Camera> (), globalCameraTransform.GetComponent<Camera> ());
		}

		winCameraTransform.GetComponent<Camera>().depth = saveWinCameraDepth_;
	}


	IEnumerator swapCamera( string camera1, string camera2 )
	{
		Transform firstCameraTransform = null;
		Transform secondCameraTransform = null;

		bool bloop = true;
		// Transform.Find with a leading slash searches from the scene root. Each frame retries
		// only the camera not yet found, until both exist.
		while( bloop )
		{
			if( firstCameraTransform == null )
			{
				firstCameraTransform = transform.Find( camera1 );
			}

			if( secondCameraTransform == null )
			{
				secondCameraTransform = transform.Find( camera2 );
			}

			if( firstCameraTransform == null || secondCameraTransform == null )
			{
				yield return null;
				continue;
			}

			bloop = false;
			break;

		}

		while( GlobalCamera.swapUIManagerCamera (firstCameraTransform.GetComponent<Camera> (), secondCameraTransform.GetComponent<Camera> ()) == false )
		{
			yield return null;
		}

		// The depth is saved before it is raised to 8 so that destroy can put it back.
		saveWinCameraDepth_ = firstCameraTransform.GetComponent<Camera> ().depth;
		firstCameraTransform.GetComponent<Camera> ().depth = 8f;
	}

}
