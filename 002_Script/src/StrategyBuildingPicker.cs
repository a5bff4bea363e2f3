/*
 * Picks the StrategyBuilding under a screen cursor. It casts a ray from camera_ through every
 * collider along the way, maps each hit to a building through the nearest ancestor that carries
 * that component, and accepts the first building whose isHit test passes on the hit's texture
 * coordinate. pickNear walks the hits from closest to farthest, and pickFar walks them from
 * farthest to closest. The overloads that take a hit array expect the closest-first order that
 * calcRayCast produces, so one raycast can serve both directions. Near and far picks each keep
 * their own per-frame result cache, held through a WeakReference, and setup must run before any
 * pick because camera_ is used directly.
 */
using System;
using UnityEngine;

using Ray = UnityEngine.Ray;
using RaycastHit = UnityEngine.RaycastHit;
using Vector2 = UnityEngine.Vector2;

public class StrategyBuildingPicker
{
	UIManager		uiManager_;
	public Camera	camera_;
	
	/// <summary>
	/// Frame number of the last successful near pick; the initial -1 cannot equal Time.frameCount,
	/// so the first call always raycasts.
	/// </summary>
	int lastFrameCount_ = -1;
	int farLastFrameCount_ = -1;
	/// <summary>
	/// Weak holder of the last near pick; if the target has been collected, Target reads null and a
	/// same-frame repeat returns null.
	/// </summary>
	System.WeakReference targetCache_ = new System.WeakReference(null);
	System.WeakReference farTargetCache_ = new System.WeakReference(null);
	
	public void setup(Camera camera)
	{
		camera_		= camera;
		uiManager_	= GameObject.FindObjectOfType(typeof(UIManager)) as UIManager;
	}

	public StrategyBuilding pickNear(Vector2 cursorPos)
	{
		// A repeat call in the same frame returns the cached pick whatever cursorPos is; the cache
		// is written only on success, so after a miss a later call in that frame raycasts again.
		if (lastFrameCount_ == Time.frameCount)
		{
			return targetCache_.Target as StrategyBuilding;
		}
		
		if (null != uiManager_)
		{
		    // Input over UI, or input while blockInput is set, yields null and leaves the cache
		    // untouched.
		    if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}
			
		// Points outside 0..Screen.width by 0..Screen.height are rejected; the edge values
		// themselves pass.
		if (cursorPos.x < 0 || cursorPos.y < 0 ||
			cursorPos.x > Screen.width || cursorPos.y > Screen.height)
		{
			return null;
		}
				
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		// RaycastAll returns hits in no guaranteed order, hence the sort below.
		RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
		if (hits.Length == 0)
		{
			return null;
		}
				
		// Ascending distance, so the first accepted building is the one nearest the camera.
		Array.Sort<RaycastHit>(hits,(RaycastHit lhs, RaycastHit rhs)=>{
			return lhs.distance.CompareTo(rhs.distance);
		});
				
		// A hit with no building, or one whose isHit rejects the texture coordinate, is skipped
		// and the search moves on to the next hit.
		foreach (RaycastHit hit in hits)
		{
			StrategyBuilding building = findStrategyBuilding(hit);

			if (null == building)
			{
				continue;
			}
				
			//	クリッピング判定
			if (building.isHit(hit.textureCoord))
			{
				// Records the building and frame together so further calls this frame skip the
				// raycast.
				targetCache_.Target = building;
				lastFrameCount_ = Time.frameCount;
				return building;
			}
		}
				
		return null;
	}

	/// <summary>
	/// Same steps as pickNear but prefers the farthest accepted building; it uses its own cache
	/// pair, so near and far picks in one frame do not overwrite each other.
	/// </summary>
	public StrategyBuilding pickFar(Vector2 cursorPos)
	{
		if (farLastFrameCount_ == Time.frameCount)
		{
			return farTargetCache_.Target as StrategyBuilding;
		}
		
		if (null != uiManager_)
		{
		    if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}
		
		if (cursorPos.x < 0 || cursorPos.y < 0 ||
			cursorPos.x > Screen.width || cursorPos.y > Screen.height)
		{
			return null;
		}
		
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
		if (hits.Length == 0)
		{
			return null;
		}

		Array.Sort<RaycastHit>(hits,(RaycastHit lhs, RaycastHit rhs)=>{
			// rhs is compared to lhs, which gives descending distance with the farthest hit first.
			return rhs.distance.CompareTo(lhs.distance);
		});
		
		foreach (RaycastHit hit in hits)
		{
			StrategyBuilding building = findStrategyBuilding(hit);

			if (null == building)
			{
				continue;
			}
			
			//	クリッピング判定
			if (building.isHit(hit.textureCoord))
			{
				farTargetCache_.Target = building;
				farLastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the hits sorted nearest first, or null when the cursor is off screen or nothing is
	/// hit; it makes no UI check and does no caching.
	/// </summary>
	public RaycastHit[] calcRayCast(Vector2 cursorPos)
	{
		if (cursorPos.x < 0 || cursorPos.y < 0 ||
			cursorPos.x > Screen.width || cursorPos.y > Screen.height)
		{
			return null;
		}
				
		Ray ray = camera_.ScreenPointToRay(cursorPos);
		RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
		if (hits.Length == 0)
		{
			return null;
		}
				
		Array.Sort<RaycastHit>(hits,(RaycastHit lhs, RaycastHit rhs)=>{
			return lhs.distance.CompareTo(rhs.distance);
		});
		return hits;
	}

	/// <summary>
	/// Works from precomputed hits and never reads cursorPos; null or empty hits give null.
	/// </summary>
	public StrategyBuilding pickNear(Vector2 cursorPos, RaycastHit[] hits)
	{
		if (lastFrameCount_ == Time.frameCount)
		{
			return targetCache_.Target as StrategyBuilding;
		}
		
		if (null != uiManager_)
		{
		    if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}
		if (hits == null || hits.Length == 0)
		{
			return null;
		}
				
		for (int i = 0; i < hits.Length; ++i)
		{
			RaycastHit hit = hits[i];
			StrategyBuilding building = findStrategyBuilding(hit);

			if (null == building)
			{
				continue;
			}
				
			//	クリッピング判定
			if (building.isHit(hit.textureCoord))
			{
				targetCache_.Target = building;
				lastFrameCount_ = Time.frameCount;
				return building;
			}
		}
				
		return null;
	}

	public StrategyBuilding pickFar(Vector2 cursorPos, RaycastHit[] hits)
	{
		if (farLastFrameCount_ == Time.frameCount)
		{
			return farTargetCache_.Target as StrategyBuilding;
		}
		
		if (null != uiManager_)
		{
		    if (uiManager_.DidAnyPointerHitUI() || uiManager_.blockInput)
			{
				return null;
			}
		}
		if (hits == null || hits.Length == 0)
		{
			return null;
		}

		// Walking backward over a nearest-first array visits the farthest hit first, matching
		// pickFar's own descending sort.
		for(int i = hits.Length - 1; 0 <= i; --i)
		{
			RaycastHit hit = hits[i];
			StrategyBuilding building = findStrategyBuilding(hit);

			if (null == building)
			{
				continue;
			}
			
			//	クリッピング判定
			if (building.isHit(hit.textureCoord))
			{
				farTargetCache_.Target = building;
				farLastFrameCount_ = Time.frameCount;
				return building;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The hit object must have a parent and carry the tag PoliticBuildingModel.buildingTabName_g;
	/// its ancestors are then searched upward and the first StrategyBuilding found is returned,
	/// while the hit object itself is never checked for the component.
	/// </summary>
	StrategyBuilding findStrategyBuilding(RaycastHit hit)
	{
		StrategyBuilding building = null;
		
		// A root object has no ancestors to search, so it cannot belong to a building.
		if (null == hit.transform.parent)
		{
			return null;
		}
				
		string tag = hit.transform.gameObject.tag;
		if (PoliticBuildingModel.buildingTabName_g != tag)
		{
			return null;
		}
		
		GameObject hitObject = hit.transform.gameObject;
		for (Transform parent = hitObject.transform.parent; null != parent; parent = parent.parent)
		{
			building = parent.gameObject.GetComponent<StrategyBuilding>();
			if (null != building)
			{
				return building;
			}
		}
		
		return null;
	}
}
