/*
 * Keeps one persistent camera alive across scene loads and provides static helpers that reorder
 * cameras in the UIManager's uiCameras list, which the list's order uses to decide which camera
 * gets input first. Depth changes and list order are kept in step: setUICameraDepth re-sorts the
 * list by depth after each change, and swapWinGlobalCamera swaps the list entries of the window
 * and global cameras whenever it moves the window camera's depth. Cameras are looked up by
 * absolute hierarchy path with GameObject.Find, so a camera missing from the scene makes the
 * helpers do nothing.
 */
using UnityEngine;

public class GlobalCamera : MonoBehaviour {
	/// <summary>
	/// The leading slash makes GameObject.Find match only a root-level object, so these paths must
	/// start at the hierarchy root.
	/// </summary>
	public const string statusCameraName = "/ServiceLocatorRoot/GlobalCamera";
	public const string windowCameraName = "/ServiceLocatorRoot/WinCamera";
	public const string mainCameraName = "/MainCamera";

	/// <summary>
	/// In Unity a camera with higher depth renders later, so by default the window camera (15)
	/// draws over the global camera (9).
	/// </summary>
	public const int windowCameraDefaultDepth = 15;
	public const int globalCameraDefaultDepth = 9;
	Camera camera_;
	
	void Awake(){
		DontDestroyOnLoad(gameObject);
		
		// Caches the camera once so changeSize and the Camera property avoid repeated lookups; it
		// stays valid because the object survives scene loads.
		camera_ = camera;
	}
	
	public void registUIManagerCamera() {
		UIManager um = (UIManager)FindObjectOfType(typeof(UIManager));
		// UIManagerがない
		if(um == null) {
			return;
		}

		um.AddCamera(GetComponent<Camera>(), -1, 10000f, 0);
	}

	/// <summary>
	/// Removes only the first list entry holding this camera, then stops; if none matches, the list
	/// is unchanged.
	/// </summary>
	public void unregistUIManagerCamera() {
		UIManager um = (UIManager)FindObjectOfType(typeof(UIManager));
		// UIManagerがない
		if(um == null) {
			return;
		}

		for(int idx = 0;idx < um.uiCameras.Length;++idx) {
			if(um.uiCameras[idx].camera == camera) {
				um.RemoveCamera(idx);
				return;
			}
		}
	}
	
	public void changeSize(float size){
		camera_.orthographicSize = size;
	}

	public Camera Camera {
		get {
			return camera_;
		}
	}
	
	/// <summary>
	/// Returns true only if both cameras are in the list at different positions and their entries
	/// were swapped.
	/// </summary>
	public static bool swapUIManagerCamera(Camera cam1, Camera cam2) {
		UIManager um = (UIManager)FindObjectOfType(typeof(UIManager));
		// UIManagerがない
		if(um == null) {
			return false;
		}

		bool result = false;

 		// Length serves as a "not found" marker. The loop does not break, so if cam1 appears more
 		// than once the last match is used.
 		int camIndex = um.uiCameras.Length;
		for(int idx = 0;idx < um.uiCameras.Length;++idx) {
			if(um.uiCameras[idx].camera == cam1) {
				camIndex = idx;
			}
		}
		
		if(camIndex < um.uiCameras.Length) {
			// Swaps with the first cam2 entry other than cam1's own slot, so passing the same
			// camera twice never swaps.
			for(int idx = 0;idx < um.uiCameras.Length;++idx) {
				if(idx != camIndex && um.uiCameras[idx].camera == cam2) {
					// swap
					EZCameraSettings tmp = um.uiCameras[idx];
					um.uiCameras[idx] = um.uiCameras[camIndex];
					um.uiCameras[camIndex] = tmp;
					
					result = true;
					break;
				}
			}
		}
		return result;
	}

	// bWintop true: 前面にwinCamera, false: 後ろにwinCamera
	public static void swapWinGlobalCamera(bool bWintop, int depth = -1) {
		GameObject winCamObj = GameObject.Find(windowCameraName);
		GameObject globalCamObj = GameObject.Find(statusCameraName);
		
		if(winCamObj != null && globalCamObj != null) {
			Camera winCamera = winCamObj.GetComponent<Camera>();

			bool change = false;
			if(bWintop) {
				if(winCamera.depth != windowCameraDefaultDepth) {
					winCamera.depth = windowCameraDefaultDepth;
					change = true;
				}
			}
			else {
				// Lowers the window camera only if it is still at its default depth, so repeated
				// calls don't keep swapping. Example: depth -1 becomes 9 - 1 = 8, just below the
				// global camera.
				if(winCamera.depth == windowCameraDefaultDepth) {
					if(depth < 0) {
						depth = globalCameraDefaultDepth - 1;
					}
					winCamera.depth = depth;
					change = true;
				}
			}

			// 変更があったとき
			if(change) {
				Camera globalCam = globalCamObj.GetComponent<Camera>();
				// UIManagerにcameraを登録して置き換え
				swapUIManagerCamera(winCamera, globalCam);
			}
		}
	}


	/// <summary>
	/// カメラのデプスを設定:defaultは maincamera < statusCamera, winCamera
	/// 返り値:	デプス値の設定前の値
	/// </summary>
	/// <param name="sCamera">camera's object name</param>
	/// <param name="depth">depth</param>
	public static float setUICameraDepth(string sCamera, float depth) {
		GameObject cameraObj = GameObject.Find(sCamera);
		// If the camera object isn't found, the requested depth itself is returned as the "old"
		// value and nothing changes.
		float oldDepth = depth;
		
		if(cameraObj != null) {
			Camera camera = cameraObj.GetComponent<Camera>();
			oldDepth = camera.depth;
			camera.depth = depth;

			// カメラリストを見てイベント渡しの順序を変更
			sortUICamera();
		}
		return oldDepth;
	}
	
	/// <summary>
	/// windowCameraDepth, globalCameraDepthを元に戻す
	/// </summary>
	public static void setDefaultCameraDepth() {
		setUICameraDepth(windowCameraName, windowCameraDefaultDepth);
		setUICameraDepth(statusCameraName, globalCameraDefaultDepth);
	}

	/// <summary>
	/// Bubble sort into descending depth order: each inner pass moves the highest remaining depth
	/// forward to position sort. Example: depths [9, 15, 0] become [15, 9, 0] after the first pass.
	/// </summary>
	private static void sortUICamera() {
		UIManager um = (UIManager)FindObjectOfType(typeof(UIManager));
		// UIManagerがない
		if(um == null) {
			return;
		}

		// 簡易sort
		for(int sort = 0;sort < um.uiCameras.Length - 1;++sort) {
			// 後ろから見ているのは処理判定が描画の逆順になるから
			for(int idx = um.uiCameras.Length - 1;idx > sort;--idx) {
				EZCameraSettings upper = um.uiCameras[idx - 1];
				EZCameraSettings lower = um.uiCameras[idx];

				if(upper.camera.depth < lower.camera.depth) {
					// swap
					um.uiCameras[idx - 1] = lower;
					um.uiCameras[idx] = upper;
				}
			}
		}
	}


	public void Start(){
	}
	
}
