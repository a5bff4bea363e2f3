/*
 * Loads a building prefab and its collision bit mask, caches both in singleton asset libraries,
 * puts one instance of the prefab in place and answers hit tests against the mask. load looks up
 * the file group for a resource name and, with direct loading on, reuses cached assets or starts a
 * LoadingRequest right away; with it off, requests are batched per resource name in
 * LoadingRequestLibrary until startLoadingRequestAll runs them. A LoadingRequest loads the model
 * first and then the group's ".bin" mask, and passes both to every queued SetupDelegate. setup
 * only queues setupDirect on SetupCallbackQueue, and clear cancels a queued setup through
 * isDestroy_. setupDirect instantiates the prefab, tags and disables its mesh colliders, and a
 * coroutine turns those colliders back on at the end of the frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PoliticBuildingModel : IndirectModel {

	public PoliticBuildingModel() {
	}

	~PoliticBuildingModel() {
	}

	/// <summary>
	/// The ".bin" suffix is appended to the file group to name the collision mask asset inside the
	/// same bundle as the model.
	/// </summary>
	private static readonly string collisionFileExtName_g = ".bin";
	private static readonly string buildingFilePathName_g = "building";
	private static readonly string productFilePathName_g = "product";
	private static readonly string prefixPathName_g = "assets/";

	private static readonly string buildingGroupName_g = "PoliticBuildingModel";
	public static readonly string buildingTabName_g = "Building";
	
	private BitsTexture collisionTexture_;

	private bool isLoading_;

	/// <summary>
	/// Static, so it switches every instance between loading at once and batched loading through
	/// LoadingRequestLibrary.
	/// </summary>
	private static bool isDirectLoading__ = true;

	public static bool isDirectLoading {
		get {
			return isDirectLoading__;
		}
		set {
			isDirectLoading__ = value;
		}
	}

	private uint modelLoadingHandle_ = 0;
	private uint textLoadingHandle_ = 0;
	
	private string fileGroup_ = string.Empty;
	private string resourceName_ = string.Empty;
	
	/// <summary>
	/// Sets isDestroy_, which makes any setup callback still queued return without instantiating
	/// anything.
	/// </summary>
	public void clear() {
		collisionTexture_ = null;
		if (null != Model) {
			UnityEngine.Object.DestroyObject(Model);
			Model = null;
		}
		isDestroy_ = true;
	}
	
	/// <summary>
	/// Each library is emptied and then its singleton is dropped, and only when that singleton
	/// currently exists.
	/// </summary>
	public static void clearCache() {
		if (Singleton<AssetLibrary<TexCache>>.Valid) {
			Singleton<AssetLibrary<TexCache>>.Instance.clear();
			Singleton<AssetLibrary<TexCache>>.clear();
		}
		if (Singleton<AssetLibrary<UnityEngine.GameObject>>.Valid) {
			Singleton<AssetLibrary<UnityEngine.GameObject>>.Instance.clear();
			Singleton<AssetLibrary<UnityEngine.GameObject>>.clear();
		}
		if (Singleton<AssetLibrary<LoadingRequestLibrary>>.Valid) {
			Singleton<AssetLibrary<LoadingRequestLibrary>>.Instance.clear();
			Singleton<AssetLibrary<LoadingRequestLibrary>>.clear();
		}
	}

	/// <summary>
	/// Example: "building00012" gives "assets/building", and any group not starting with
	/// "building", such as "product3", gives "assets/product".
	/// </summary>
	private string getFilePath(string fileGroup) {
		return prefixPathName_g + (fileGroup.StartsWith(buildingFilePathName_g) ? buildingFilePathName_g : productFilePathName_g);
	}

	/// <summary>
	/// The library is emptied right after the requests start, so a later load with the same name
	/// starts a new batch instead of joining this one.
	/// </summary>
	public static void startLoadingRequestAll() {
		Singleton<LoadingRequestLibrary>.Instance.call();
		Singleton<LoadingRequestLibrary>.Instance.clear();
	}

	public void load(string resourceName) {
		if (string.Empty == resourceName) {
			Debug.LogError("error: resourcesName is empty");
			return;
		}
		string fileGroup = Singleton<BuildingModelsTableAccessor>.Instance.getFileGroup(resourceName);
		// Same group and resource while not destroyed means this model is already loaded or
		// loading, so nothing is requested again.
		if (fileGroup == fileGroup_ && resourceName == resourceName_ && !isDestroy_) {
			return;
		}
		// An unknown resource falls back to a fixed default group and resource name.
		if (fileGroup == string.Empty) {
			fileGroup = "building00000";
			resourceName = "building000_001_01_01_1_1";
		}
		
		collisionTexture_ = null;
		
		fileGroup_ = fileGroup;
		resourceName_ = resourceName;
		
		// Stays true until setupDirect runs; the flag is not reset on the early returns above.
		isLoading_ = true;
		
		if(fileGroup == string.Empty) {
			Debug.LogWarning("fileGroup no exist: " + resourceName);
			fileGroup = "building00000";
			resourceName = "building000_001_01_01_1_1";
		}

		isDestroy_ = false;

		if (isDirectLoading) {
			// The prefab cache is keyed by resource name and the mask cache by file group, so
			// buildings from one group share one mask.
			UnityEngine.GameObject prefabCache = Singleton<AssetLibrary<UnityEngine.GameObject>>.Instance.find(resourceName);
			TexCache texCache = Singleton<AssetLibrary<TexCache>>.Instance.find(fileGroup);
			if(null != prefabCache && null != texCache) {
				setup(prefabCache, texCache.bitsTexture_);
				return;
			}
		}

		if (isDirectLoading) {
			LoadingRequest requester = new LoadingRequest(fileGroup, resourceName, setup);
			requester.request();
		}
		else {
			// Batched mode: a second load of the same resource adds its setup to the pending
			// request, and the prefab is loaded once for all callers.
			LoadingRequest requester = Singleton<LoadingRequestLibrary>.Instance.find(resourceName);
			if(null == requester) {
				requester = new LoadingRequest(fileGroup, resourceName, setup);
				Singleton<LoadingRequestLibrary>.Instance.add(resourceName, requester);
			}
			else {
				requester.add(setup);
			}
		}
	}
	/// <summary>
	/// Runs the instantiation later through the shared callback queue; if clear runs before the
	/// callback, the isDestroy_ check skips it.
	/// </summary>
	public void setup(UnityEngine.GameObject prefab, BitsTexture bitsTexture) {
		var callbackQueue = ServiceLocator<SetupCallbackQueue>.Instance;
		
		callbackQueue.add(delegate {
			if (isDestroy_) { // There are when become incomplete.
				return;
			}
			setupDirect(prefab, bitsTexture);
		});
	}

	public void setupDirect(UnityEngine.GameObject prefab, BitsTexture bitsTexture) {
		// Destroys the previous instance first, so a reload never leaves two copies. clear also
		// sets isDestroy_, which is set back to false right after.
		clear();
		isDestroy_ = false;
		UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab);
		// Colliders have to be tagged and reparented before Model is assigned, because the picker
		// finds buildings through those tags.
		UnityEngine.GameObject activeCollider = setCollidersTag(go);
		UnityEngine.GameObject activeAnim = setAnimationEffector(go, activeCollider);

		Model = go;
		collisionTexture_ = bitsTexture;

		isLoading_ = false;
	}

	/// <summary>
	/// Walks backwards and skips colliders destroyed since they were queued; Unity's null
	/// comparison is true for destroyed objects. colliders_ is shared, so colliders queued by
	/// several setups in one frame are all enabled here.
	/// </summary>
	private IEnumerator onEnableCollisions() { // wait end of frame will solve a problem: raycast does not match clicking near the center.

		yield return new WaitForEndOfFrame();
		
		for (int i = colliders_.Count - 1;0 <= i;i--) {
			var cld = colliders_[i];
			if (null == cld) {
				continue;
			}
			cld.enabled = true;
		}
		colliders_.Clear();
		
		yield break;
	}

	private UnityEngine.GameObject setCollidersTag(UnityEngine.GameObject root) {
		// Every MeshCollider gets the tag that PoliticBuildingPicker.findPoliticBuilding checks,
		// is moved directly under the root and starts disabled as a trigger. Returns the last
		// collider's object, or null when there are none.
		MeshCollider[] colliders = root.GetComponentsInChildren<MeshCollider>();
		if(colliders.Length == 0) {
			return null;
		}

		UnityEngine.GameObject lastColliderGo = null;
		
		foreach (MeshCollider col in colliders) {
			
			col.tag = buildingTabName_g;
			col.transform.parent = root.transform;
			col.enabled = false;
			col.isTrigger = true;
			colliders_.Add(col);
			
			lastColliderGo = col.gameObject;
		}
		
		if(null != lastColliderGo) {
			// A new "worker" object hosts the coroutine that turns the colliders back on.
			var callerGo = new UnityEngine.GameObject("worker");
			var caller = callerGo.AddComponent<OneTimeCoroutineCaller>();
			caller.call(this.onEnableCollisions);
		}

		return lastColliderGo;
	}

	private UnityEngine.GameObject setAnimationEffector(UnityEngine.GameObject root, UnityEngine.GameObject modifier) {
		Animation myAnimation = root.GetComponent<Animation>();
		if(null == myAnimation) {
			return null;
		}

		// remove animation unless performance is Hi
		Configs configs = ServiceLocator<Configs>.Instance;
		// Animation is kept only when the performance setting is Hi; otherwise it is stopped and
		// removed.
		if (Configs.PerformanceType.Hi != configs.Performance) {
			myAnimation.playAutomatically = false;
			myAnimation.Stop();
			UnityEngine.Object.Destroy(myAnimation);

			return null;
		}

		return null;
	}

	public class TexCache {

		public BitsTexture bitsTexture_;

		/// <summary>
		/// Builds the mask from the raw bytes of the ".bin" text asset.
		/// </summary>
		public TexCache(TextAsset text) {
			bitsTexture_ = new BitsTexture(text.bytes);
		}
	};

	/// <summary>
	/// One pending load of a model and its collision mask, shared by every SetupDelegate added
	/// before it finishes.
	/// </summary>
	public class LoadingRequest {

		private uint modelLoadingHandle_ = 0;
		private uint textLoadingHandle_ = 0;

		private string filename_ = string.Empty;
		private string fileGroup_ = string.Empty;
		private string resourceName_ = string.Empty;
		private TexCache assetTexCache_;
		private UnityEngine.GameObject assetMdlCache_;

		private AsyncAssetLoader loader_;
		
		private System.Collections.ArrayList setupList_;
		
		public LoadingRequest(string fileGroup, string resourceName, SetupDelegate callback) {
			fileGroup_ = fileGroup;
			resourceName_ = resourceName;
			
			setupList_ = new System.Collections.ArrayList();
			setupList_.Add(callback);
		}
		
		public void add(SetupDelegate callback) {
			setupList_.Add(callback);
		}
		
		public void request() {
			loader_ = ServiceLocator<AsyncAssetLoader>.Instance;
			// A handle of 0 means nothing is in flight; any earlier loads are cancelled so that
			// only one pair of callbacks is active.
			if (0 != modelLoadingHandle_ || 0 != textLoadingHandle_) {
				loader_.cancel<UnityEngine.GameObject>(modelLoadingHandle_);
				loader_.cancel<TextAsset>(textLoadingHandle_);
				modelLoadingHandle_ = 0;
				textLoadingHandle_ = 0;
			}
			
			filename_ = AssetPathConverter.convertUnity3dUrl(fileGroup_);

			modelLoadingHandle_ = loader_.loadAsync(filename_, resourceName_, buildingGroupName_g, modelLoadingCallback);
		}
		
		public delegate void SetupDelegate(UnityEngine.GameObject prefab, BitsTexture bitsTexture);
		
		private void modelLoadingCallback(UnityEngine.GameObject prefab) {
			// A prefab already cached under this resource name wins over the one just loaded, so
			// every request shares the first prefab.
			assetMdlCache_ = Singleton<AssetLibrary<UnityEngine.GameObject>>.Instance.find(resourceName_);
			if(null == assetMdlCache_) {
				assetMdlCache_ = prefab;
				Singleton<AssetLibrary<UnityEngine.GameObject>>.Instance.add(resourceName_, assetMdlCache_);
			}

			if (0 != textLoadingHandle_) {
				loader_.cancel<TextAsset>(textLoadingHandle_);
				textLoadingHandle_ = 0;
			}
			
			// The mask is loaded only when its group is not cached yet; otherwise setup runs at
			// once with the cached TexCache.
			assetTexCache_ = Singleton<AssetLibrary<TexCache>>.Instance.find(fileGroup_);
			if(null == assetTexCache_) {
				textLoadingHandle_ = loader_.loadAsync(filename_, fileGroup_ + collisionFileExtName_g, buildingGroupName_g, textLoadingCallback);
			} else {
				setup();
			}
		}
		
		private void textLoadingCallback(TextAsset text) {
			assetTexCache_ = new TexCache(text);
			Singleton<AssetLibrary<TexCache>>.Instance.add(fileGroup_, assetTexCache_);
			setup();
		}
		
		/// <summary>
		/// Calls the queued delegates in the order they were added, then empties the list. If the
		/// model is missing, only an error is logged and the delegates stay queued.
		/// </summary>
		private void setup() {
			if(null != assetMdlCache_) {
				for(int i = 0; i < setupList_.Count; ++i) {
					SetupDelegate deleg = (SetupDelegate)setupList_[i];
					deleg(assetMdlCache_, assetTexCache_.bitsTexture_);
				}
				setupList_.Clear();
			} else {
				Debug.LogError("faild model Load = " + filename_ + " asset = " + resourceName_);
			}
			modelLoadingHandle_ = 0;
			textLoadingHandle_ = 0;
		}
	};
	
	public class LoadingRequestLibrary {
		private Dictionary<uint, LoadingRequest> library_;
		
		public LoadingRequestLibrary() {
			library_ = new Dictionary<uint, LoadingRequest>();
		}
		
		/// <summary>
		/// Keys are hashed as CRC32 of the lowercased name, so names that differ only in letter
		/// case share one entry.
		/// </summary>
		public LoadingRequest find(string key) {
			uint hashedKey = createKey(key);
			LoadingRequest asset;
			if (false == library_.TryGetValue(hashedKey, out asset)) {
				return null;
			}
			return asset;
		}
		
		/// <summary>
		/// An existing entry for the same key is replaced by the new request.
		/// </summary>
		public LoadingRequest add(string key, LoadingRequest asset) {
			uint hashedKey = createKey(key);
			LoadingRequest cache;
			if (false == library_.TryGetValue(hashedKey, out cache)) {
				library_.Add(hashedKey, asset);
				return asset;
			}
			library_[hashedKey] = asset;
			return asset;
		}
		
		public void clear() {
			library_.Clear();
		}

		private uint createKey(string key) {
			return CRC32.Compute(key.ToLower());
		}

		public void call() {
			foreach(KeyValuePair<uint, LoadingRequest> requester in library_) {
				requester.Value.request();
			}
		}
	};

	public delegate void modelLoadingDelegate(UnityEngine.GameObject prefab);

	public delegate void textLoadingDelegate(TextAsset text);

	/// <summary>
	/// A forced hit skips all checks. The mask is read with y flipped: texture coordinate (0.25,
	/// 0.8) looks up (0.25, 0.2).
	/// </summary>
	public bool isHit(Vector2 pos) {
		if (isForceHit_) {
			return true;
		}

		if (false == IsValidCollision) {
			return false;
		}
		if (null == collisionTexture_) {
			return false;
		}
		return collisionTexture_[pos.x, 1.0f - pos.y];
	}

	/// <summary>
	/// Same lookup without the force, validity and null checks.
	/// </summary>
	public bool isHit2(Vector2 pos) {
		return collisionTexture_[pos.x, 1.0f - pos.y];
	}

	public bool IsLoading {
		get {
			return isLoading_;
		}
	}
	
	private List<MeshCollider> colliders_ = new List<MeshCollider>();
	
	private bool isForceHit_ = false;

	public bool IsForceHit {
		set {
			isForceHit_ = value;
		}
	}

	private bool isDestroy_ = false;

	/// <summary>
	/// Sets local z on each direct child of Model whose z is not 100, and returns the old z of the
	/// last child it changed, or 0 when none changed.
	/// </summary>
	public float SetPosZ(float z) {
		float retVal = 0f;
		if (Model && Renderer.name != "motion_box") {
			foreach (Transform t in Model.transform) {
				var pos = t.localPosition;
				if (100f != pos.z) {
					retVal = pos.z;
					pos.z = z;
					t.localPosition = pos;
				}
			}
		}
		return retVal;
	}
}
