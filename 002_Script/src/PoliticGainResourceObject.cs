/*
 * Drives one spawned icon. It bounces along a short path in map space, then waits up to three
 * seconds or until onMouseOver_ is set. Next it moves under the UI camera and flies to the
 * resource's target, destroying itself when the move completes. The reward is credited in
 * OnDestroy, so destroying the object by any route credits it. The creator must set both cameras
 * and Resource before calling setPopTargetObj.
 */
using UnityEngine;
using System.Collections;

public class PoliticGainResourceObject : MonoBehaviour
{
	const string msgObjName = "ResourcesMsg";
	private PoliticGainResource resource_;
	private Camera mapCamera_;
	private Camera uiCamera_;			//UIカメラ
	private bool firstMove_;			//移動開始後一回目かどうかの判定用
	private bool onMouseOver_;		//移動中にクリックされたか
	
	void Start()
	{
		// Replaces the material with the one the library's find returns for it.
		renderer.sharedMaterial = Singleton<MaterialLibrary>.Instance.find(renderer.sharedMaterial);
	}

	void OnDestroy()
	{
		getGainResource();
		// Reading renderer.material gives this object its own material instance, which is
		// destroyed here.
		DestroyImmediate(renderer.material);
	}
		
	public Camera MapCamera_
	{
		get {return mapCamera_;}
		set {mapCamera_ = value;}
	}
	public Camera UICamera_
	{
		get {return uiCamera_;}
		set {uiCamera_ = value;}
	}

	public PoliticGainResource Resource
	{
		get {return resource_;}
		set {resource_ = value;}
	}

	public void setPopTargetObj(Vector3 pos1, Vector3 pos2)
	{
		Vector3 screenPos = MapCamera_.WorldToScreenPoint(transform.position);
		// Pixel offsets are added in screen space and converted back to world points on the map
		// camera.
		Vector3[] moveTarget2ways = {transform.position, MapCamera_.ScreenToWorldPoint(screenPos + pos1), MapCamera_.ScreenToWorldPoint(screenPos + pos2)};
		// iTween calls toResourceTarget by name when the bounce ends.
		iTween.MoveTo(gameObject, iTween.Hash("path", moveTarget2ways, "movetopath", true, "time", 0.7f, "easetype", iTween.EaseType.easeOutBounce, "oncomplete", "toResourceTarget"));
	}

	delegate void mouseOverCallback();

	/// <summary>
	/// Ends at whichever comes first, the timeout or onMouseOver_, and runs the callback in both
	/// cases.
	/// </summary>
	IEnumerator waitForTimeOrMouseOver(float waitTime, mouseOverCallback callback)
	{
		float time = 0;
		firstMove_ = true;
		while(!onMouseOver_ && time < waitTime)
		{
			time += Time.deltaTime;
			yield return null;
		}
		callback();
		firstMove_ = false;
	}
	
	public void toResourceTarget()
	{
		StartCoroutine(waitForTimeOrMouseOver(3.0f, changeCamera));
	}

	public void getGainResource()
	{
		Resource.getGainResource();
	}
	
	public void changeCamera()
	{
		// Passing through screen coordinates keeps the icon at the same visual spot when it
		// switches cameras.
		Vector3 pos = MapCamera_.WorldToScreenPoint(transform.position);
		transform.position = UICamera_.ScreenToWorldPoint(pos);
		transform.parent = UICamera_.transform;												//子供オブジェクトのposはこれをしないとおかしな位置になってしまう
		// Scales by the ratio of orthographic sizes: a UI size of 2 and a map size of 4 give a
		// scale of 0.5.
		transform.localScale = Vector3.one * UICamera_.orthographicSize / MapCamera_.orthographicSize;
		transform.rotation = Quaternion.identity;
		GetComponent<PackedSprite>().renderCamera = UICamera_;

		// Arcs through a point 80 units up and right before reaching the resource's target; iTween
		// then calls destoroyThis by name.
		var moveTarget2ways = new Vector3[] {transform.position, transform.position + new Vector3(80, 80, 0), resource_.TargetObj.transform.position};
		iTween.MoveTo(gameObject, iTween.Hash("path", moveTarget2ways, "movetopath", true, "time", 1.0f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "destoroyThis"));

		ServiceLocator<SoundPlayer>.Instance.sePlay("se015");
	}

	public void playAnim(string animName)
	{
		GetComponent<PackedSprite>().PlayAnim(animName);
	}

	public void destoroyThis()
	{
		Destroy(this.gameObject);
	}
}
