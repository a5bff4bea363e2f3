/*
 * Loads and places two background models, near and far, under this object. A public setup picks
 * asset names from the map type, then starts one asynchronous load per model and enters the wait
 * phase. Update polls the loads and fires the stored callback once both finish. Each BgModelWork
 * instantiates its prefab, strips colliders and adjusts animation and renderers to the performance
 * setting. clear must run before setup can succeed again.
 */
using UnityEngine;
using System;

public class BgModelWork {
	public GameObject model_ = null;
	public bool isLoading_ = false;
	public string assetName_;
	public string groupName_;
	public string resourceName_;
	public Vector3 pos_;

	public BgModelWork(string assetName, string resourceName, Vector3 pos) {
		isLoading_	= false;
		assetName_	= assetName;
		groupName_	= string.Empty;
		resourceName_ = resourceName;
		pos_		= pos;
	}

	/// <summary>
	/// Removes the Animation and any ModelEffectModifier, leaving the model static.
	/// </summary>
	private void deleteAnimation() {
		Animation animation = model_.GetComponent<Animation>();
		if (null != animation) {
			UnityEngine.Object.Destroy(animation);
		}

		ModelEffectModifier modEffect = model_.GetComponent<ModelEffectModifier>();
		if (null != modEffect) {
			UnityEngine.Object.Destroy(modEffect);
		}
	}

	public void setup(GameObject prefab, Transform parent) {
		model_ = (GameObject)UnityEngine.Object.Instantiate(prefab);
		model_.transform.parent = parent;
		model_.transform.localPosition = pos_;
		model_.transform.localRotation = Quaternion.identity;

		// Colliders are destroyed on every child, not only the root.
		MeshCollider[] meshColliders = model_.GetComponentsInChildren<MeshCollider>();
		foreach (MeshCollider collider in meshColliders) {
			UnityEngine.Object.DestroyObject(collider);
		}

		Configs config = ServiceLocator<Configs>.Instance;
		// On the Hi setting an animated model gets a ModelEffectModifier aimed at the parent; on
		// any other setting animation is removed.
		if (Configs.PerformanceType.Hi == config.Performance) {
			Animation animation = model_.GetComponent<Animation>();
			if (null != animation) {
				ModelEffectModifier modEffect = model_.AddComponent<ModelEffectModifier>();
				modEffect.transform.parent = parent;
				modEffect.TargetObject = parent.gameObject;
			}
		}
		else {
			deleteAnimation();
		}

		// Renderer changes apply only when the root has no Renderer of its own; such a root is
		// left untouched.
		if (null == model_.renderer) {
			Renderer[] renderers = model_.transform.GetComponentsInChildren<Renderer>();
			foreach (Renderer rend in renderers) {
				rend.castShadows = false;
				rend.receiveShadows = false;
				rend.material.shader = Shader.Find("Transparent/Bg");
				rend.transform.localRotation = Quaternion.identity;

				Texture texture = rend.material.mainTexture;
				if (null != texture) {
					texture.wrapMode = TextureWrapMode.Repeat;
					texture.filterMode = FilterMode.Bilinear;
				}
			}
		}
	}

	/// <summary>
	/// Nulls the reference after destroying it, so repeated calls do nothing.
	/// </summary>
	public void release() {
		if (null != model_) {
			UnityEngine.Object.Destroy(model_);
			model_ = null;
		}
	}
}

public class PoliticBgModel : MonoBehaviour {

	// モデル位置
	private const float	upOffset_	= 15.0f;
	private const int nearID_ = 0;
	private const int farID_= 1;
	private const int bgMax_ = 2;
	private BgModelWork[] modelWork_ = new BgModelWork[bgMax_];
	private enum Phase {
		init	= 0,
		wait	= 1,
		main	= 2,
	}

	public 	PoliticMap			map_;
	private CountrySettingAccessor	countryTable_;
	private Phase				phase_	= Phase.init;

	private Material			bgMaterial_		= null;

	/// <summary>
	/// Static, so the callback is shared by every instance of this component.
	/// </summary>
	private static Callback		callback_		= null;

	void Awake() {
		countryTable_ = Singleton<CountrySettingAccessor>.Instance;
		clear();
	}

	void OnDestroy() {
		release();
	}

	void Update() {
		switch (phase_) {
		case Phase.init:
			break;
		case Phase.wait:
		{
			// Works still loading are counted; a work whose asset name was empty never set its
			// flag, so it does not block the wait.
			int cnt = 0;
			for (int i = 0; i < bgMax_; ++i) {
				if (true == modelWork_[i].isLoading_) {
					++cnt;
				}
			}

			if (0 == cnt) {
				if (null != callback_) {
					callback_();
				}
				phase_ = Phase.main;
			}
		}
			break;
		// Drops the callback so it fires only once per setup.
		case Phase.main:
			if (null != callback_) {
				callback_ = null;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Map 0 builds names from the user's country; map 1 fills empty item ids with defaults; map 2
	/// always uses fixed ids; any other map uses the ids from mapInfo as given.
	/// </summary>
	public bool setup(PoliticUserInfo userInfo, PoliticMapInfo mapInfo, Callback callback) {
		string nearItemId = mapInfo.NearBgItemId;
		string farItemId = mapInfo.FarBgItemId;

		bool isReturn = false;
		switch (mapInfo.MapId) {
		case 0:	// 外交
			isReturn = setup(userInfo.Entry.country_, callback);
			break;
		case 1:	// 国内
			if (string.Empty == nearItemId) {
				nearItemId = "item13_0000001";
			}

			if (string.Empty == farItemId) {
				farItemId = "item14_0000001";
			}
			isReturn = setup(nearItemId, farItemId, userInfo.Entry.Ethnic, callback);
			break;
		case 2:	// 政治ミニゲーム
			nearItemId = "item13_1000001";
			farItemId = "item14_2000001";
			isReturn = setup(nearItemId, farItemId, userInfo.Entry.Ethnic, callback);
			break;
		default:
			isReturn = setup(nearItemId, farItemId, userInfo.Entry.Ethnic, callback);
			break;
		}
		return isReturn;
	}

	/// <summary>
	/// Grows by one every four rows above 30: gridActiveH_ 38 gives (8)/4+1 = 3, while 30 or fewer
	/// gives 1.
	/// </summary>
	private int calcVariation() {

		int returnValue = 1;
		if (30 < map_.gridActiveH_) {
			returnValue = (map_.gridActiveH_ - 30) / 4 + 1;
		}
		return returnValue;
	}

	private bool setup(string country, Callback callback) {
		int[] index = new int[]{nearID_, farID_};
		Vector3[] position = new Vector3[]{new Vector3(0f, -1048f, -1200f), new Vector3(0f, 152f, -1200f)};

		if (null == map_) {
			return false;
		}

		// A setup already done or in progress still calls the callback at once, so the caller is
		// notified, but nothing is loaded.
		if (Phase.init != phase_) {
			callback();
			return false;
		}

		callback_ = callback;

		string bgBase = countryTable_.getBackDrop(country);
		int variation = calcVariation();
		// With backdrop "X" and variation 3 the asset is "X_03" and the resources are "X_03_1" for
		// near and "X_03_2" for far.
		bgBase = bgBase + "_" + variation.ToString("D2");
		for (int i = 0; i < index.Length; ++i) {
			int n = index[i];
			string resourceName = string.Format("{0}_{1}", bgBase, i + 1);
			modelWork_[n] = new BgModelWork(bgBase, resourceName, position[i]);
		}

		for (int i = 0; i < bgMax_; ++i) {
			// Declared inside the loop, so each load callback captures its own work.
			BgModelWork param = modelWork_[i];
			if (string.Empty == param.assetName_) {
				Debug.LogError("error: bg model name is empty!!");
				continue;
			}

			string assetPath = AssetPathConverter.convertUnity3dUrl(param.assetName_);

			// The flag is set before the load starts so Update cannot see both models as loaded
			// before they are.
			param.isLoading_ = true;
			ServiceLocator<AsyncAssetLoader>.Instance.load(assetPath, param.resourceName_, param.groupName_, delegate(GameObject prefab) {
				param.setup(prefab, transform);
				param.isLoading_ = false;
			});
		}

		phase_ = Phase.wait;
		return true;
	}

	private bool setup(string nearBgItem, string farBgItem, string ethnicId, Callback callback) {

		ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;

		if (null == map_) {
			return false;
		}

		Pbsm1SettingTableAccessor pbsm1Setting = map_.GetPbsm1SettingTableAccessor;

		if (Phase.init != phase_) {
			callback();
			return false;
		}

		callback_ = callback;

		// 前景
		string param = itemsTable.getParameterId(nearBgItem);
		string assetName = pbsm1Setting.getModelFileName(param, ethnicId);
		modelWork_[nearID_] = new BgModelWork(assetName, assetName, new Vector3(0f, -1048f, -1200f));

		// 背景
		param = itemsTable.getParameterId(farBgItem);
		modelWork_[farID_] = new BgModelWork(param, param, new Vector3(0f, 152f, -1200f));

		for (int i = 0; i < bgMax_; ++i) {
			BgModelWork work = modelWork_[i];
			if (string.Empty == work.assetName_) {
				Debug.LogError("error: bg model name is empty!!");
				continue;
			}

			string assetPath = AssetPathConverter.convertUnity3dUrl(work.assetName_);

			work.isLoading_ = true;
			ServiceLocator<AsyncAssetLoader>.Instance.load(assetPath, work.resourceName_, work.groupName_, delegate(GameObject prefab) {
				work.setup(prefab, transform);
				work.isLoading_ = false;
			});
		}

		phase_ = Phase.wait;
		return true;
	}

	private void release() {
		for (int i = 0; i < bgMax_; ++i) {
			if (null != modelWork_[i]) {
				modelWork_[i].release();
				modelWork_[i] = null;
			}
		}
	}

	/// <summary>
	/// Releases both models and returns to the init phase so setup can run again.
	/// </summary>
	public void clear() {
		release();

		phase_ = Phase.init;
	}
}
