/*
 * Finds the strategy building icon under a screen cursor position. It casts a ray from a camera
 * and tests each hit's texture coordinate against the icon it belongs to. The near pickers return
 * the closest icon that passes and the far pickers the most distant one. Each pair keeps its own
 * per-frame cache and its own flag saying whether the pointer was over UI on its last poll. The
 * overloads that take hits expect calcRayCast's array sorted nearest first, and calcRayCast has
 * already done the screen-bounds check they skip.
 */
using UnityEngine;
using System;

/// <summary>
/// 通常Picker
/// </summary>
public class StrategyBuildingIconPicker {
	private UIManager uiManager_ = null;
	// Inputをチェックするカメラ
	public Camera camera_ = null;

	/// <summary>
	/// UIManagerもとめてくる
	/// </summary>
	public void setup(Camera camera) {
		camera_ = camera;
		// The UIManager is looked up once here, and every pick call reuses it for its UI-hit and
		// input-block checks.
		uiManager_ = (UIManager)UnityEngine.Object.FindObjectOfType(typeof(UIManager));
	}
	
	// 一番近いやつを返す(マウスMove)
	public StrategyBuildingIcon pickNear(Vector2 cursorPos) {
		// A second call in the same frame returns the icon found earlier in that frame, even for
		// another cursor position. Only a successful pick stamps the frame, so a frame with no
		// icon found yet is computed again.
		if (lastFrameCount_ == Time.frameCount) {
			// The cache is a WeakReference, so Target can come back null if the icon has been
			// collected.
			return (StrategyBuildingIcon)targetCache_.Target;
		}
		// 何かにあたっていたらUI領域
		nearHitUILastPoll = uiManager_.DidAnyPointerHitUI();
		if (null != uiManager_) {
			if (nearHitUILastPoll || uiManager_.blockInput) {
				return null;
			}
		}

		// マウスの動きがおかしかったら終了
		if( cursorPos.x < 0 || cursorPos.y < 0 || cursorPos.x > Screen.width || cursorPos.y > Screen.height) {
			return null;
		}

		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
		if (hits.Length == 0) {
			return null;
		}

		// Sorting by ascending distance puts the nearest collider first, so the loop returns the
		// closest icon that passes isHit.
		Array.Sort(hits, delegate(RaycastHit lhs, RaycastHit rhs) {
			return lhs.distance.CompareTo(rhs.distance);
		});

		foreach (RaycastHit hit in hits) {
			StrategyBuildingIcon building = findStrategyBuilding(hit);
			if (null == building) {
				continue;
			}
			// A collider hit is not enough on its own. If isHit rejects the texture coordinate,
			// the loop moves on to the next collider along the ray.
			if (building.isHit(hit.textureCoord)) {
				targetCache_.Target = building;
				lastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		return null;
	}

	// 一番奥のやつを返す(マウスDown)
	public StrategyBuildingIcon pickFar(Vector2 cursorPos) {
		if (farLastFrameCount_ == Time.frameCount) {
			return (StrategyBuildingIcon)farTargetCache_.Target;
		}
		// 何かにあたっていたらUI領域
		farHitUILastPoll = uiManager_.DidAnyPointerHitUI();
		if (null != uiManager_) {
			if (farHitUILastPoll || uiManager_.blockInput) {
				return null;
			}
		}

		// マウスの動きがおかしかったら終了
		if( cursorPos.x < 0 || cursorPos.y < 0 || cursorPos.x > Screen.width || cursorPos.y > Screen.height) {
			return null;
		}

		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
		if (hits.Length == 0) {
			return null;
		}

		Array.Sort(hits, delegate(RaycastHit lhs, RaycastHit rhs) {
			// Comparing rhs with lhs sorts by descending distance, so the farthest icon that
			// passes isHit wins.
			return rhs.distance.CompareTo(lhs.distance);
		});

		foreach (RaycastHit hit in hits) {
			StrategyBuildingIcon building = findStrategyBuilding(hit);
			if (null == building) {
				continue;
			}
			if (building.isHit(hit.textureCoord)) {
				farTargetCache_.Target = building;
				farLastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		return null;
	}

	public RaycastHit[] calcRayCast(Vector2 cursorPos) {
		// マウスの動きがおかしかったら終了
		if (cursorPos.x < 0 || cursorPos.y < 0 || cursorPos.x > Screen.width || cursorPos.y > Screen.height) {
			return null;
		}

		Ray ray = camera_.ScreenPointToRay(cursorPos);
		// The origin stays at the cursor's point, but the direction becomes world forward, so the
		// cast runs along +Z whatever the camera's orientation.
		ray.direction = Vector3.forward;
		RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
		if (hits.Length == 0) {
			return null;
		}

		Array.Sort(hits, delegate(RaycastHit lhs, RaycastHit rhs) {
			return lhs.distance.CompareTo(rhs.distance);
		});
		
		return hits;
	}

	// 一番近いやつを返す(マウスMove)
	public StrategyBuildingIcon pickNear(Vector2 cursorPos, RaycastHit[] hits) {
		// This overload shares lastFrameCount_ and targetCache_ with the other pickNear, so within
		// one frame both overloads return whatever the first successful call found.
		if( lastFrameCount_ == Time.frameCount ) {
			return (StrategyBuildingIcon)targetCache_.Target;
		}
		
		// 何かにあたっていたらUI領域
		nearHitUILastPoll = uiManager_.DidAnyPointerHitUI();
		if (null != uiManager_) {
			if (nearHitUILastPoll || uiManager_.blockInput) {
				return null;
			}
		}

		if (hits == null || hits.Length == 0) {
			return null;
		}

		int length = hits.Length;
		for (int i = 0; i < length; i++) {
			RaycastHit hit = hits[i];
			StrategyBuildingIcon building = findStrategyBuilding(hit);
			if (null == building) {
				continue;
			}

			if (building.isHit(hit.textureCoord)) {
				targetCache_.Target = building;
				lastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		return null;
	}

	/// <summary>
	/// フィールド上にあるStrategyBuildingIconを返す
	/// </summary>
	public StrategyBuildingIcon pickFar(Vector2 cursorPos, RaycastHit[] hits) {
		if (farLastFrameCount_ == Time.frameCount) {
			return (StrategyBuildingIcon)farTargetCache_.Target;
		}

		// 何かにあたっていたらUI領域
		farHitUILastPoll = uiManager_.DidAnyPointerHitUI();
		if (null != uiManager_) {
			if (farHitUILastPoll || uiManager_.blockInput) {
				return null;
			}
		}

		if (hits == null || hits.Length == 0) {
			return null;
		}
		
		// Walking the ascending array from its end visits the farthest hit first, which matches
		// pickFar's descending sort.
		for (int i = hits.Length - 1; 0 <= i; i--) {
			RaycastHit hit = hits[i];
			StrategyBuildingIcon building = findStrategyBuilding(hit);
			if (null == building) {
				continue;
			}
			if (building.isHit(hit.textureCoord)) {
				farTargetCache_.Target = building;
				farLastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Returns the StrategyBuildingIcon on the nearest ancestor of the hit collider. It returns
	/// null when the collider has no parent, lacks the building tag, or has no ancestor with the
	/// component. The collider's own object is not searched.
	/// </summary>
	private StrategyBuildingIcon findStrategyBuilding(RaycastHit hit) {
		StrategyBuildingIcon building = null;
		if (null == hit.transform.parent) { return null; }
		
		// pickしやすいようにボックスをつけてるので探す
		String tagName = hit.transform.gameObject.tag;
		if (PoliticBuildingModel.buildingTabName_g != tagName) {
			return null;
		}
		GameObject go = hit.transform.gameObject;
		for( Transform trans = go.transform.parent; null != trans; trans = trans.parent ) {
			building = trans.gameObject.GetComponent<StrategyBuildingIcon>();
			if( null != building ) {
				break;
			}
		}
		return building;
	}

	// 前に発火したやつがほしいので
	private int lastFrameCount_ = -1;
	/// <summary>
	/// Time.frameCount starts at 0, so the initial -1 can never match and the first call always
	/// does a full pick.
	/// </summary>
	private int farLastFrameCount_ = -1;
	/// <summary>
	/// Near and far picks keep separate caches, so a move pick and a press pick in the same frame
	/// don't return each other's result.
	/// </summary>
	private WeakReference targetCache_ = new WeakReference (null);
	private WeakReference farTargetCache_ = new WeakReference (null);

	//前回呼び出し時にUIにあたっていたか
	private bool nearHitUILastPoll = false;
	public bool NearHitUILastPoll {
		get {
			return nearHitUILastPoll;
		}
	}

	//前回呼び出し時にUIにあたっていたか
	private bool farHitUILastPoll = false;
	public bool FarHitUILastPoll {
		get {
			return farHitUILastPoll;
		}
	}
}
