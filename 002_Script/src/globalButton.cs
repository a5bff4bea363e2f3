using UnityEngine;

/// <summary>
/// UIButton Utility
/// </summary>
public class GlobalButton : MonoBehaviour
{
	public static string backButtonName				= "globalBackButton";
	public static string politicButtonName			= "globalPoliticButton";
	public static string backButtonNonLayoutName	= "globalNonLayoutBackButton";
	public static string politicButtonNonLayoutName = "globalNonLayoutPoliticButton";
	public static string yesButtonName				= "globalYesButton";
	public static string noButtonName				= "globalNoButton";
	public static string closeButtonName			= "globalCloseButton";
	public static string decideButtonName			= "globalDecideButton";
	public static string rejectButtonName			= "globalRejectButton";

	/// <summary>
	/// ボタンを生成する。レイアウト未設定。
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	private static GameObject CreateButton(string name, Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		// The prefab is loaded by name, so the name must match an existing resource.
		GameObject button = Instantiate(SceneResources.load<GameObject>(name)) as GameObject;
		button.transform.parent = parent;
		// The button is activated before the UIButton lookup because GetButton only searches
		// active children.
		button.SetActiveRecursively(true) ; 			// display button

		// メッソド, スクリプト(オブジェクト)情報を登録する
		UIButton uiButton = GetButton(button);
		uiButton.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
		uiButton.methodToInvoke = methodToInvoke;

		// 子組みになったとき、offsetがボタンの位置を中央に戻す
		button.transform.localPosition = Vector3.zero;
		return button;
	}

	/// <summary>
	/// ボタンを生成する。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject Create(string name, Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		GameObject buttonObject = CreateButton(name, parent, scriptWithMethodToInvoke, methodToInvoke);

		// Edit Z-Position
		EZScreenPlacement place = GetScreenPlacement(buttonObject);
		place.relativeTo.horizontal = EZScreenPlacement .HORIZONTAL_ALIGN.SCREEN_CENTER;
		place.relativeTo.vertical = EZScreenPlacement .VERTICAL_ALIGN.SCREEN_CENTER;
		// Placement is computed with the main camera, whatever the parent's camera.
		place.SetCamera(Camera .mainCamera);

		place.PositionOnScreen();
		// PositionOnScreen leaves the camera's x and y in the local position. These are subtracted
		// so the button lands at screen center relative to the parent.
		place.transform.localPosition -= new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);

		Vector3 lp = place.transform.localPosition;
		// Z is reset to 0 so the button keeps its parent's depth.
		lp.z = 0;
		place.transform.localPosition = lp;
			
		return buttonObject;
	}

	/// <summary>
	/// 戻るボタンを生成。適切な位置に置きEZScreenPlacementの情報を付与する
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateBackButton(Transform parent,
			MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return Create(backButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// 政治ボタンを生成。適切な位置に置きEZScreenPlacementの情報を付与する
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreatePoliticButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return Create(politicButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	// -------------------------------------------------------------- 

	/// <summary>
	/// 戻るボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutBackButton(Transform parent,
			MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(backButtonNonLayoutName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// 政治ボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutPoliticButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(politicButtonNonLayoutName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// YESボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutYesButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(yesButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// Noボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutNoButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(noButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// Decideボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutDecideButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(decideButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// Rejectボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutRejectButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(rejectButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// Closeボタンを生成。レイアウト未設定。
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="scriptWithMethodToInvoke">Script with method to invoke.</param>
	/// <param name="methodToInvoke">Method to invoke.</param>
	public static GameObject CreateNonLayoutCloseButton(
			Transform parent, MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke)
	{
		return CreateButton(closeButtonName, parent, scriptWithMethodToInvoke, methodToInvoke);
	}

	/// <summary>
	/// ボタン（UIButton）情報の取得.
	/// </summary>
	/// <returns>The button.</returns>
	/// <param name="go">Go.</param>
	public static UIButton GetButton(GameObject go)
	{
		// This returns the last UIButton found in the hierarchy, or null if there is none. Callers
		// then fail when they dereference the result.
		UIButton[] ub = go.transform.GetComponentsInChildren<UIButton>() ; 
		UIButton v = null ;
		foreach(UIButton p in ub) {
			v = p ; 
		}
		return v ;
	}

	/// <summary>
	/// UIButtonに対応したEZScreenPlacementの取得
	/// </summary>
	/// <returns>The screen placement.</returns>
	/// <param name="go">uibutton.</param>
	public static EZScreenPlacement GetScreenPlacement(GameObject go)
	{
		// Only the root object is checked. A placement on a child is not found.
		return go.GetComponent<EZScreenPlacement>() ; 
	}

	// --------------------------------------------------------------
	// Layout Methods

	/// <summary>
	/// ボタンを右下に配置する
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	public static void LayoutRightBottom(GameObject go) 
	{
		UIButton button = GetButton(go);
		button.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;
		// Low layout uses smaller corner offsets: (4, -3) instead of (7, -7).
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			button.transform.localPosition = new Vector3(4, -3, -1);
		} else {
			button.transform.localPosition = new Vector3(7, -7, -1);
		}

		EZScreenPlacement place = GetScreenPlacement(go);

		place.relativeTo.horizontal = EZScreenPlacement .HORIZONTAL_ALIGN.SCREEN_RIGHT;
		place.relativeTo.vertical = EZScreenPlacement .VERTICAL_ALIGN.SCREEN_BOTTOM;
		place.SetCamera(Camera .mainCamera);

		place.PositionOnScreen();
		// The camera's x and y are removed as in Create. Z keeps the -1 set above.
		place.transform.localPosition -= 
			new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
	}

	/// <summary>
	/// Button Position.
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	/// <param name="camera"></param>
	/// <param name="horizontal"></param>
	/// <param name="vertical"></param>
	public static void Layout(GameObject go,
			Camera camera, EZScreenPlacement.HORIZONTAL_ALIGN horizontal, EZScreenPlacement.VERTICAL_ALIGN vertical)
	{
		// This sets alignment and camera without calling PositionOnScreen, so the button does not
		// move until the placement is refreshed.
		EZScreenPlacement place = GetScreenPlacement(go);
		place.relativeTo.horizontal = horizontal;
		place.relativeTo.vertical = vertical;
		place.SetCamera(camera);
	}

	/// <summary>
	/// ボタンを右下に配置する
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	/// <param name="camera"></param>
	public static void LayoutRightBottom(GameObject go, Camera camera) 
	{
		UIButton button = GetButton(go);
		button.Anchor = SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT;
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			button.transform.localPosition = new Vector3(4, -3, -1);
		} else {
			button.transform.localPosition = new Vector3(7, -7, -1);
		}

		Layout(go, camera, 
			EZScreenPlacement .HORIZONTAL_ALIGN.SCREEN_RIGHT,
			EZScreenPlacement .VERTICAL_ALIGN.SCREEN_BOTTOM);
	}

	/// <summary>
	/// ボタンを右上に配置する.
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	public static void LayoutRightTop(GameObject go) 
	{
		UIButton button = GetButton(go);
		button.Anchor = SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT;

		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			// Low layout places the button at (0, 3). Other layouts use (5, 5).
			button.transform.localPosition = new Vector3(0, 3, -1);
		} else {
			button.transform.localPosition = new Vector3(5, 5, -1);
		}
		EZScreenPlacement place = GetScreenPlacement(go);
		place.relativeTo.horizontal = EZScreenPlacement .HORIZONTAL_ALIGN.SCREEN_RIGHT;
		place.relativeTo.vertical = EZScreenPlacement .VERTICAL_ALIGN.SCREEN_TOP;
		place.SetCamera(Camera .mainCamera);

		place.PositionOnScreen();
		place.transform.localPosition -= 
			new Vector3(
					Camera.main.transform.position.x,
					Camera.main.transform.position.y,
					0);
	}

	/// <summary>
	/// ボタンを左上に配置する.
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	/// <param name="camera"></param>
	public static void LayoutLeftTop(GameObject go, Camera camera) 
	{
		UIButton button = GetButton(go);
		button.Anchor = SpriteRoot.ANCHOR_METHOD.UPPER_LEFT;
		Layout(go, camera, EZScreenPlacement .HORIZONTAL_ALIGN.SCREEN_LEFT,
				EZScreenPlacement .VERTICAL_ALIGN.SCREEN_TOP);
	}

	/// <summary>
	/// ボタンのレイアウト位置を指定する
	/// </summary>
	/// <param name="go">gameObject(ボタンが配置されているもの).</param>
	/// <param name="pos">position</param>
	public static void SetPos(GameObject go, Vector3 pos)
	{
		UIButton button = GetButton(go);
		button.transform.localPosition = pos;
	}

	/// <summary>
	/// EZScreenPlacementにUIカメラを設定する
	/// </summary>
	/// <param name="go">UIButton.</param>
	/// <param name="cm">UIカメラ.</param>
	public static void SetCamera(GameObject go, Camera cm)
	{
		EZScreenPlacement place = GetScreenPlacement(go);
		place.SetCamera(cm);
		// Unlike Layout, this repositions the button immediately using the new camera.
		place.PositionOnScreen();
	}

	/// <summary>
	/// ボタンを押されたときに呼び出されるメソッド情報を再設定する.
	/// </summary>
	/// <param name="go">UIButton.</param>
	/// <param name="scriptWithMethodToInvoke">script(クラス)</param>
	/// <param name="methodToInvoke">(クラス内の)ボタンタップ時に呼び出されるメッソド</param>
	public static void SetInvoke(GameObject go,
			MonoBehaviour scriptWithMethodToInvoke, string methodToInvoke )
	{
		// Only the last UIButton is rebound, as chosen by GetButton.
		UIButton button = GetButton(go);
		button.scriptWithMethodToInvoke = scriptWithMethodToInvoke ; 
		button.methodToInvoke = methodToInvoke ; 		
	}
}
