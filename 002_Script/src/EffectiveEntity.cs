/*
 * Wraps one visual effect (a loaded texture or model, or a full-screen colour plane) behind
 * EffectiveEntity, which forwards play, stop, visibility and teardown to whichever Interface
 * implementation the asset produced. Loading is asynchronous, so the wrapper stores the requested
 * visibility and applies it once setup builds the entity. Each implementation attaches an
 * EffectiveAnimation to its object and passes play and stop straight to it. EffectiveSprite also
 * registers its texture in EffectiveSpriteRef under "group:name.unity3d" and frees the texture and
 * asset cache only when that shared count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectiveEntity : MonoBehaviour {

	public interface Interface {
		void play(int id, float sec);
		void stop();

		bool Visible { get; set; }
		bool IsPlaying { get; }
		void clear();
	}

	/// <summary>
	/// Stays null until the asynchronous load finishes or createPlane runs; every forwarding member
	/// checks for null, so calls made before then do nothing.
	/// </summary>
	private Interface entity_;
	private int anchor_;
	private bool isVisible_;
	private bool isCleared_;

	public void load(string name, string groupName, int anchor, Transform root) {
		anchor_ = anchor;
		ServiceLocator<AsyncAssetLoader>.Instance.loadObject(
			Script.StanderdLibrary.getFullPathName(name), name, groupName, delegate(Object loadedAsset) {
				// The load can finish after clear or after the object is destroyed; Unity's
				// overloaded == makes a destroyed component compare equal to null, so no entity is
				// built on a dead object.
				if (isCleared_ || this == null) {
					return;
				}
				setup(loadedAsset, root, groupName);
			}
		);
	}

	public void createPlane(Color color, Transform root) {
		entity_ = new EffectivePlane(color, transform, root);
	}

	/// <summary>
	/// Sets isCleared_ so that a load still in flight is dropped by the callback in load instead of
	/// building an entity after teardown.
	/// </summary>
	public void clear() {
		if (entity_ != null) {
			entity_.clear();
			entity_ = null;
		}
		DestroyObject(gameObject);
		isVisible_ = false;
		isCleared_ = true;
	}

	public void play(int id, float sec) {
		if (entity_ != null) {
			entity_.play(id, sec);
		}
	}

	public void stop() {
		if (entity_ != null) {
			entity_.stop();
		}
	}

	/// <summary>
	/// The flag is kept even while entity_ is null, so visibility set before the asset arrives is
	/// applied in setup.
	/// </summary>
	public bool Visible {
		get { return isVisible_; }
		set {
			isVisible_ = value;
			if (entity_ != null) {
				entity_.Visible = value;
			}
		}
	}

	public bool IsPlaying {
		get {
			if (entity_ != null) {
				return entity_.IsPlaying;
			}
			return false;
		}
	}

	public Interface Entity {
		get { return entity_; }
	}

	/// <summary>
	/// The asset type picks the implementation: a Texture2D becomes an EffectiveSprite and a
	/// GameObject is cloned into an EffectiveModel. Any other type leaves entity_ null, so the
	/// wrapper stays inert.
	/// </summary>
	private void setup(Object loadedAsset, Transform root, string groupName) {
		Texture2D texture = loadedAsset as Texture2D;
		if (null != texture) {
			entity_ = new EffectiveSprite(texture, anchor_, transform, root, groupName);
			entity_.Visible = isVisible_;
			return;
		}
		GameObject model = loadedAsset as GameObject;
		if (null != model) {
			entity_ = new EffectiveModel((Instantiate(model) as GameObject), transform, root);
			entity_.Visible = isVisible_;
			return;
		}
	}
}


public class EffectiveModel : EffectiveEntity.Interface {
	private GameObject model_;
	private EffectiveAnimation animation_;
	private Animation motion_;
	private ModelEffectModifier effector_;

	private MeshRenderer[] renderers_;
	private bool[] isRenderFlags_;

	public EffectiveModel(GameObject model, Transform parent, Transform root) {
		setup(model, parent, root);
	}

	private void setup(GameObject model, Transform parent, Transform root) {
		model_ = model;
		// The model is put under the wrapper's transform and moved to its local origin.
		model_.transform.parent = parent;

		Vector3 position = model_.transform.localPosition;
		position.x = 0.0f;
		position.y = 0.0f;
		position.z = 0.0f;
		model_.transform.localPosition = position;

		// Scales with screen height against a 720 baseline, so a 1080-high screen gives 1080/720 =
		// 1.5 on x and y, with z left at 1.
		float scale = ServiceLocator<Configs>.Instance.ScreenHeight / 720.0f;
		model_.transform.localScale = new Vector3(scale, scale, 1.0f);

		float width = 512.0f;
		float height = 512.0f;

		MeshRenderer renderer = model_.GetComponent<MeshRenderer>();
		if (null != renderer) {
			// Without a MeshRenderer on the root the size stays at 512×512; otherwise it becomes
			// the world-space maximum corner of the renderer's bounds.
			width = renderer.bounds.max.x;
			height = renderer.bounds.max.y;
		}

		effector_ = new GameObject("modifier").AddComponent<ModelEffectModifier>();
		effector_.transform.parent = parent;
		effector_.transform.localPosition = Vector3.zero;

		effector_.isSequentialAnimationPlay = true;
		// When the modifier cannot drive the model, the model's own legacy Animation is used
		// instead, and only if it has a clip. Playback is stopped and autoplay turned off, so the
		// clip starts later from the Visible setter.
		if (!effector_.setup(model)) {
			effector_.enabled = false;
			motion_ = model.GetComponent<Animation>();
			if (null != motion_ && null != motion_.clip) {
				motion_.Stop();
				motion_.playAutomatically = false;
			} else {
				motion_ = null;
			}
		}

		// 暫定処理：アクティブ状態を変更すると、1フレーム、
		//			移動が遅れたような挙動をするため、
		//			レンダリングを切る対応をしている
		renderers_ = model_.gameObject.GetComponentsInChildren<MeshRenderer>();
		// Records each child renderer's enabled state so that onFrameSkip can restore the authored
		// state rather than forcing every renderer on.
		isRenderFlags_ = new bool[renderers_.Length];
		for (int i=0; i<renderers_.Length; ++i) {
			isRenderFlags_[i] = renderers_[i].enabled;
		}
		model_.SetActiveRecursively(false);
		effector_.enabled = false;

		animation_ = model_.gameObject.AddComponent<EffectiveAnimation>();
		animation_.setup(width, height, root);
	}

	/// <summary>
	/// Hides every child renderer until the end of the current frame, then puts back the states
	/// saved in setup.
	/// </summary>
	private IEnumerator onFrameSkip() {
		for (int i=0; i<renderers_.Length; ++i) {
			renderers_[i].enabled = false;
		}
		yield return new WaitForEndOfFrame();
		for (int i=0; i<renderers_.Length; ++i) {
			renderers_[i].enabled = isRenderFlags_[i];
		}
	}

	public void clear() {
		// The null check makes a second clear do nothing.
		if (null == model_) {
			return;
		}
		animation_.stop();
		Object.Destroy(animation_.gameObject);
		Object.Destroy(model_.gameObject);
		model_ = null;
		animation_ = null;
	}

	public void play(int id, float sec) {
		animation_.play(id, sec);
	}

	public void stop() {
		animation_.stop();
	}

	public bool IsPlaying {
		get { 
			if (null != motion_) {
				// A looping legacy clip never finishes, so only EffectiveAnimation decides when
				// the effect ends; a one-shot clip counts as playing until both it and the
				// animation have stopped.
				if (motion_.wrapMode == WrapMode.Loop) {
					return animation_.IsPlaying;
				}
				return motion_.isPlaying || animation_.IsPlaying;
			}
			return animation_.IsPlaying;
		}
	}

	public bool Visible {
		get { return model_.active; }
		set {
			// The previous state must be read before activation changes it, because the effector
			// and frame skip run only on a hidden-to-visible transition.
			bool prev = Visible;
			model_.gameObject.SetActiveRecursively(value);

			if (value && null != motion_ && !motion_.isPlaying) {
				motion_.Play(motion_.clip.name);
			}

			if (value && prev != value) {
				effector_.enabled = value;
				// The coroutine is hosted on the effector's separate object; it has just been
				// enabled, so the one-frame render blackout can run there.
				effector_.StartCoroutine(onFrameSkip());
			}
		}
	}
}

public class EffectivePlane : EffectiveEntity.Interface {
	private SimpleSprite sprite_;
	private EffectiveAnimation animation_;
	private Color color_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public EffectivePlane(Color color, Transform parent, Transform root) {
		setup(color, parent, root);
	}

	/// <summary>
	/// Builds a full-screen, centre-anchored plane tinted with the given colour. Its renderer
	/// starts disabled until Visible is set.
	/// </summary>
	private void setup(Color color, Transform parent, Transform root) {
		sprite_ = new GameObject("plane").AddComponent<SimpleSprite>();
		if (null == sprite_) {
			return;
		}
		MeshRenderer renderer = sprite_.GetComponent<MeshRenderer>();
		if (null == renderer) {
			return;
		}

		color_ = color;
		renderer.enabled = false;

		Material material = SceneResources.load<Material>("transition");
		Texture2D texture = SceneResources.load<Texture2D>("test_wipe01");

		material.SetColor("_Color", color_);
		renderer.material = material;
		material.SetTexture("_MaskTex", texture);
		// The plane shows only the colour and the mask, with no main texture.
		material.SetTexture("_MainTex", null);
		
		renderer.sharedMaterial = material;

		sprite_.anchor = SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER;

		Vector2 screenSize = ServiceLocator<Configs>.Instance.ScreenSize;
		float width = screenSize.x;
		float height = screenSize.y;

		sprite_.Setup(
			width, height,
			new Vector2(0.0f, height),
			new Vector2(width, height),
			renderer.material
		);
		sprite_.CalcSize();

		sprite_.transform.parent = parent;
		sprite_.transform.localPosition = Vector3.zero;

		animation_ = sprite_.gameObject.AddComponent<EffectiveAnimation>();
		animation_.setup(width, height, root);

		// Both colours start at the plane's colour, so an animation fades from that tint.
		animation_.targetColor_ = animation_.orignalColor_ = color_;
	}


	public void clear() {
		if (null == sprite_) {
			return;
		}
		animation_.stop();
		Object.Destroy(animation_.gameObject);
		Object.Destroy(sprite_.gameObject);
		sprite_ = null;
		animation_ = null;
	}

	public void play(int id, float sec) {
		animation_.play(id, sec);
	}

	public void stop() {
		animation_.stop();
	}

	public bool IsPlaying {
		get { return animation_.IsPlaying; }
	}

	public bool Visible {
		get {
			MeshRenderer r = sprite_.GetComponent<MeshRenderer>();
			return r.enabled;
		}
		set {
			MeshRenderer r = sprite_.GetComponent<MeshRenderer>();
			// Showing or hiding switches the sprite component and its renderer together.
			sprite_.enabled = r.enabled = value;
		}
	}
}

public class EffectiveSprite : EffectiveEntity.Interface {
	private SimpleSprite sprite_;
	private EffectiveAnimation animation_;
	private string groupName_;
	private string fileName_;

	private Color color_ = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	/// <summary>
	/// Registers a reference for "groupName:textureName.unity3d"; the overload below skips
	/// registration.
	/// </summary>
	public EffectiveSprite(Texture2D texture, int anchor, Transform parent, Transform root, string groupName) {
		groupName_ = groupName;
		fileName_ = texture.name + ".unity3d";
		ServiceLocator<EffectiveSpriteRef>.Instance.load(groupName_, fileName_);
		setup(texture, anchor, parent, root);
	}

	public EffectiveSprite(Texture2D texture, int anchor, Transform parent, Transform root) {
		setup(texture, anchor, parent, root);
	}

	private void setup(Texture2D texture, int anchor, Transform parent, Transform root) {
		sprite_ = new GameObject(texture.name).AddComponent<SimpleSprite>();
		if (null == sprite_) {
			return;
		}
		MeshRenderer renderer = sprite_.GetComponent<MeshRenderer>();
		if (null == renderer) {
			return;
		
		}
		renderer.enabled = false;
		Material material = SceneResources.load<Material>("transition");
		material.SetColor("_Color", color_);

		material.name = texture.name;
		renderer.material = material;
		material.SetTexture("_MaskTex", texture);
		material.SetTexture("_MainTex", texture);
		renderer.sharedMaterial = material;

		sprite_.pixelPerfect = false;
		sprite_.autoResize = false;
		// The integer anchor is cast straight to SpriteRoot.ANCHOR_METHOD, so callers pass that
		// enum's numeric values.
		sprite_.anchor = (SpriteRoot.ANCHOR_METHOD)anchor;

		Vector2 dim = new Vector2((float)texture.width, (float)texture.height);
		Configs configs = ServiceLocator<Configs>.Instance;
		Vector2 screenSize = configs.ScreenSize;
		bool isFullScreenAnchor = anchor == (int)SpriteRoot.ANCHOR_METHOD.FULL_SCREEN;

		Vector2 actualSize = Vector2.zero;
		Vector2 baseInfo = dim;
		Vector2 pixelDimensions = dim;

		string filename = texture.name.Substring(0, 3);
		// Textures whose names start with "pbg" or "lbg" are drawn at their own pixel size with
		// point filtering, ahead of the full-screen check.
		if (filename == "pbg" || filename == "lbg") {
			baseInfo.x = texture.width;
			baseInfo.y = texture.height;

			actualSize.x = dim.x = pixelDimensions.x = texture.width;
			actualSize.y = dim.y = pixelDimensions.y = texture.height;
			texture.filterMode = FilterMode.Point;
		} else if (isFullScreenAnchor) {
			// A full-screen anchor samples a 512×512 region and stretches it to the screen size,
			// or to 1280×720 for names starting with "qbg".
			dim.x = pixelDimensions.x = baseInfo.x = 512.0f;
			dim.y = pixelDimensions.y = baseInfo.y = 512.0f;
			if (filename == "qbg") {
				actualSize.x = 1280.0f;
				actualSize.y = 720.0f;
			} else {
				actualSize.x = screenSize.x;
				actualSize.y = screenSize.y;
			}
			texture.filterMode = FilterMode.Bilinear;
		} else {
			float scale = ServiceLocator<Configs>.Instance.ScreenHeight / 720.0f;

			// Other textures use a 1024×1024 region scaled by screen height over 720, drawn 896
			// high. At a 1080-high screen that is 1536 wide, with a 1536 texture height and a 1344
			// draw height.
			actualSize.x = dim.x = pixelDimensions.x = baseInfo.x = 1024 * scale;
			dim.y = baseInfo.y = 1024 * scale;
			actualSize.y = pixelDimensions.y = 896 * scale;

			// This branch requires the parent's parent to carry an EZScreenPlacement; it is
			// repositioned right away.
			EZScreenPlacement ezscreen = parent.parent.GetComponent<EZScreenPlacement>();
			ezscreen.PositionOnScreen();
		}
		
		sprite_.supposedTextureSize = baseInfo;
		// The sprite's lower-left pixel is (0, dim.y) and its size is pixelDimensions, both chosen
		// by the branch above.
		sprite_.Setup(actualSize.x, actualSize.y, new Vector2(0.0f, dim.y), new Vector2(pixelDimensions.x, pixelDimensions.y), renderer.material);

		sprite_.transform.parent = parent;
		sprite_.transform.localPosition = Vector3.zero;

		animation_ = sprite_.gameObject.AddComponent<EffectiveAnimation>();
		animation_.setup(dim.x, dim.y, root);
	}

	public Texture Image {
		get {
			MeshRenderer renderer = sprite_.GetComponent<MeshRenderer>();
			if (null == renderer) {
				return null;
			}
			return renderer.material.GetTexture("_MainTex");
		}
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so the renderer can still be read below after
	/// the destroy calls.
	/// </summary>
	public void clear() {
		if (null == sprite_) {
			return;
		}
		animation_.stop();
		Object.Destroy(animation_.gameObject);
		Object.Destroy(sprite_.gameObject);
		ServiceLocator<EffectiveSpriteRef>.Instance.unload(groupName_, fileName_);

		int refCnt = ServiceLocator<EffectiveSpriteRef>.Instance.getRefCnt(groupName_, fileName_);
		// Only the last user of this group and file unloads the texture and force-flushes the
		// asset cache, first for this entry and then in general.
		if (refCnt == 0) {
			MeshRenderer renderer = sprite_.GetComponent<MeshRenderer>();
			Resources.UnloadAsset(renderer.material.mainTexture);

			ServiceLocator<AssetCache>.Instance.unloadFlushForce(groupName_, fileName_, true, true);
			ServiceLocator<AssetCache>.Instance.unloadFlushForce(false);
		}

		sprite_ = null;
		animation_ = null;
	}

	public void play(int id, float sec) {
		animation_.play(id, sec);
	}

	public void stop() {
		animation_.stop();
	}

	public bool IsPlaying {
		get { return animation_.IsPlaying; }
	}

	public bool Visible {
		get {
			MeshRenderer r = sprite_.GetComponent<MeshRenderer>();
			return r.enabled;
		}
		set {
			MeshRenderer r = sprite_.GetComponent<MeshRenderer>();
			sprite_.enabled = r.enabled = value;
		}
	}

	public EffectiveAnimation Animation {
		get { return animation_; }
	}
}

/// <summary>
/// Counts how many sprites use each texture, keyed by group and asset name. One Cache object can
/// sit under several keys, and then they share a single count.
/// </summary>
public class EffectiveSpriteRef : MonoBehaviour {
	public class Cache {
		private int refCount_;

		public Cache() {
			// A new entry starts at one, which stands for the load that created it.
			refCount_ = 1;
		}

		public int RefCount {
			get { return refCount_; }
		}

		public void addRef() {
			++refCount_;
		}

		public void release() {
			--refCount_;
		}
	}

	private Dictionary<string, Cache> cache_ = new Dictionary<string, Cache>();

	private string getKeyName(string groupName, string assetName) {
		return groupName + ":" + assetName;
	}

	public int getRefCnt(string groupName, string assetName) {
		string keyName = getKeyName(groupName, assetName);

		Cache cache;
		if (!cache_.TryGetValue(keyName, out cache)) {
			Debug.Log("Cache not found: " + keyName);
			// Returns -1 when the key is unknown, so callers comparing with zero take no action.
			return -1;
		}
		return cache.RefCount;
	}

	/// <summary>
	/// The count goes up whenever the asset is found; if it was found under another group, that
	/// entry is shared under the new key and its count is raised as well.
	/// </summary>
	private bool addRef(string groupName, string assetName) {
		bool isAllSearch = false;
		Cache cache = findCache(groupName, assetName, ref isAllSearch);
		if (cache == null) {
			return false;
		}

		cache.addRef();

		string keyName = getKeyName(groupName, assetName);
		if (cache_.ContainsKey(keyName)) {
			cache_[keyName] = cache;
		} else {
			cache_.Add(keyName, cache);
		}
		return true;
	}

	/// <summary>
	/// Adds to an existing count, found in any group, or else creates a new entry with a count of
	/// one.
	/// </summary>
	public void load(string groupName, string assetName) {
		if (addRef(groupName, assetName)) {
			return;
		}

		string keyName = getKeyName(groupName, assetName);
		cache_.Add(keyName, new Cache());
	}

	public void unload(string groupName, string assetName) {
		string keyName = getKeyName(groupName, assetName);
		Cache cache;
		if (!cache_.TryGetValue(keyName, out cache)) {
			Debug.Log("Cache not found: " + keyName);
			return;
		}
		// The count is only decremented and the key is kept, so a later load of the same key finds
		// it and counts up again from the current value.
		cache.release();
	}

	public void unloadFlushForce() {
		cache_.Clear();
	}

	/// <summary>
	/// An exact key match wins; otherwise the first entry whose part after ':' equals the asset
	/// name is returned, setting isAllSearch.
	/// </summary>
	private Cache findCache(string groupName, string assetName, ref bool isAllSearch) {
		string keyName = getKeyName(groupName, assetName);
		if (cache_.ContainsKey(keyName)) {
			return cache_[keyName];
		}

		isAllSearch = true;
		foreach (KeyValuePair<string, Cache> pair in cache_) {
			string key = pair.Key;
			string[] words = key.Split(new char[] { ':' });
			if (words.Length < 2) {
				continue;
			}
			if (words[1] == assetName) {
				return pair.Value;
			}
		}
		return null;
	}
}
