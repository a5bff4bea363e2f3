/*
 * Finds the PoliticBuilding under a screen point by raycasting through camera_ and testing each
 * hit's texture coordinate against that building's collision mask. Near picks take the first
 * masked hit from nearest to farthest and far picks go from farthest to nearest. Each pick is
 * stored per frame in a weak reference, so later calls in the same frame return the stored
 * building without a new raycast and the cache does not keep the building alive. The overloads
 * that take hits expect calcRayCast's array, sorted nearest first. setup has to run before any
 * pick, and a pointer over the UI or blockInput makes every pick fail.
 */
using UnityEngine;
using System;

public class PoliticBuildingPicker {

	private UIManager uiManager_ = null;

	public Camera camera_;

	/// <summary>
	/// pickNear, both of its overloads and checkPick share lastFrameCount_ and targetCache_.
	/// pickFar uses the "far" pair, and checkPick2 uses the "3" pair.
	/// </summary>
	private int lastFrameCount_ = -1;
	private int farLastFrameCount_ = -1;
	private WeakReference targetCache_ = new WeakReference(null);
	private WeakReference farTargetCache_ = new WeakReference(null);
	private int lastFrameCount3_ = -1;
	private WeakReference targetCache3_ = new WeakReference(null);

	public PoliticBuildingPicker() {
	}

	public void setup(Camera camera) {
		camera_ = camera;
		// If no UIManager is found, the UI checks below are skipped.
		uiManager_ = (UIManager)GameObject.FindObjectOfType(typeof(UIManager));
	}
	
	public PoliticBuilding pickNear(Vector2 cursorPos) {
		// The cached result is returned for any cursor position in the same frame, and it can be
		// null once the building has been collected.
		if (lastFrameCount_ == Time.frameCount) {
			return (PoliticBuilding)targetCache_.Target;
		}

		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}

		// cursorPos in screen space
		if(0.0f > cursorPos.x || 0.0f > cursorPos.y || 
		   Screen.width < cursorPos.x || Screen.height < cursorPos.y) {
			return null;
		}
		
		// Cast the ray
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] allHits= Physics.RaycastAll(ray, Mathf.Infinity);
		if(allHits.Length == 0) {
			return null;
		}
		
		// Sorted ascending by distance, so the first building whose mask reports a hit wins even
		// when a closer unmasked mesh lies in front of it.
		Array.Sort<RaycastHit>(allHits, delegate(RaycastHit lhs, RaycastHit rhs) {
			return lhs.distance.CompareTo(rhs.distance);
		});
		
		foreach(RaycastHit hit in allHits) {
			PoliticBuilding building = findPoliticBuilding(hit);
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

	public PoliticBuilding pickFar(Vector2 cursorPos) {
		if (farLastFrameCount_ == Time.frameCount) {
			return (PoliticBuilding)farTargetCache_.Target;
		}
		
		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}
		
		// cursorPos in screen space
		if(0.0f > cursorPos.x || 0.0f > cursorPos.y || 
		   Screen.width < cursorPos.x || Screen.height < cursorPos.y) {
			return null;
		}
		
		// Cast the ray
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] allHits= Physics.RaycastAll(ray, Mathf.Infinity);
		if(allHits.Length == 0) {
			return null;
		}
		
		// Sorted descending, so the farthest masked building is chosen.
		Array.Sort<RaycastHit>(allHits, delegate(RaycastHit lhs, RaycastHit rhs) {
			return rhs.distance.CompareTo(lhs.distance);
		});
		
		foreach(RaycastHit hit in allHits) {
			PoliticBuilding building = findPoliticBuilding(hit);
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

	// building detail view から撤去処理のpickng.
	public RaycastHit[] calcRayCast(Vector2 cursorPos) {
		if(0.0f > cursorPos.x || 0.0f > cursorPos.y || 
		   Screen.width < cursorPos.x || Screen.height < cursorPos.y) {
			return null;
		}

		// Cast the ray
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] allHits= Physics.RaycastAll(ray, Mathf.Infinity);
		if(allHits.Length == 0) {
			return null;
		}
		
		Array.Sort<RaycastHit>(allHits, delegate(RaycastHit lhs, RaycastHit rhs) {
			return lhs.distance.CompareTo(rhs.distance);
		});

		return allHits;
	}

	// building detail view から撤去処理のpickng.
	public PoliticBuilding pickNear(Vector2 cursorPos, RaycastHit[] hits) {

		if (lastFrameCount_ == Time.frameCount) {
			return (PoliticBuilding)targetCache_.Target;
		}
		
		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}

		if (null == hits || hits.Length == 0) {
			return null;
		}

		for(int i=0; i<hits.Length; ++i) {
			RaycastHit hit = hits[i];
			PoliticBuilding building = findPoliticBuilding(hit);
            if (null == building)
            {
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
	
	// building detail view から撤去処理のpickng.
	public PoliticBuilding pickFar(Vector2 cursorPos, RaycastHit[] hits) {
		
		if (farLastFrameCount_ == Time.frameCount) {
			return (PoliticBuilding)farTargetCache_.Target;
		}
		
		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}

		if (null == hits || hits.Length == 0) {
			return null;
		}
		
		// Walks the nearest-first array backwards to get the farthest masked building.
		for(int i=hits.Length - 1; 0 <= i; --i) {
			RaycastHit hit = hits[i];
			PoliticBuilding building = findPoliticBuilding(hit);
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

	public bool checkPick(Vector2 cursorPos, RaycastHit[] hits, PoliticBuilding selectBuilding) {
		// Returns true if a pick in this frame already found selectBuilding.
		if (lastFrameCount_ == Time.frameCount && (PoliticBuilding)targetCache_.Target == selectBuilding) {
			return true;
		}
		
		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return false;
			}
		}
		
		if (null == hits || hits.Length == 0) {
			return false;
		}
		
		for(int i=0; i<hits.Length; ++i) {
			RaycastHit hit = hits[i];
			PoliticBuilding building = findPoliticBuilding(hit);
			if (null == building) {
				continue;
			}
			
			if (building.isHit(hit.textureCoord)) {
				// The cache is filled by the first masked hit even when it is not selectBuilding,
				// the same building pickNear would return.
				if (lastFrameCount_ != Time.frameCount) {
					targetCache_.Target = building;
					lastFrameCount_ = Time.frameCount;
				}
				if (building == selectBuilding) {
					return true;
				}
			}
		}

		return false;
	}
	
	public bool checkPick2(Vector2 cursorPos, RaycastHit[] hits, PoliticBuilding selectBuilding) {
		// Uses its own cache and isHit2, which reads the mask even when the building is forced or
		// its collision is not valid.
		if (lastFrameCount3_ == Time.frameCount && (PoliticBuilding)targetCache3_.Target == selectBuilding) {
			return true;
		}
		
		if(null != uiManager_) {
            if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return false;
			}
		}
		
		if (null == hits || hits.Length == 0) {
			return false;
		}
		
		for(int i=0; i<hits.Length; ++i) {
			RaycastHit hit = hits[i];
			PoliticBuilding building = findPoliticBuilding(hit);
			if (null == building) {
				continue;
			}
			
			if (building.isHit2(hit.textureCoord)) {
				if (lastFrameCount3_ != Time.frameCount) {
					targetCache3_.Target = building;
					lastFrameCount3_ = Time.frameCount;
				}
				if (building == selectBuilding) {
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Accepts only hits on a parented collider carrying the building tag, then walks up from the
	/// parent to the first ancestor that has a PoliticBuilding. It returns null when no ancestor
	/// has one.
	/// </summary>
	private PoliticBuilding findPoliticBuilding(RaycastHit hit) {

		PoliticBuilding building = null;

		if (null == hit.transform.parent) { // If parent is null, model.collider is child object.
			return null;
		}

		string tagName = hit.transform.gameObject.tag;
		if (PoliticBuildingModel.buildingTabName_g != tagName) {
			return null;
		}

		// search model object
		var go = hit.transform.gameObject;
		for (var p = go.transform.parent; null != p; p = p.parent) {
			building = p.gameObject.GetComponent<PoliticBuilding>(); // do not use 'as' operator. Null check will be no operation.
			if (null != building) {
				break;
			}
		}
		return building;
	}
}
