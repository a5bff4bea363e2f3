/*
 * Caches battle prefabs by name and instantiates them. loadPrefab tries a synchronous load first;
 * if that fails, it registers a null placeholder and starts an asynchronous bundle load.
 * Outstanding requests are counted in loadingCount, so nowLoading stays true until every callback
 * has run, including those for the prefab's listed effects. instance only succeeds once the cached
 * entry is non-null, and it carries a small state machine that swaps a mesh on damage-number
 * instances after one building's prefab is created.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePrefabManager : MonoBehaviour{
	private Dictionary<string, GameObject>	prefabs = new Dictionary<string, GameObject>();

	private enum MeshSIcon { none=0, chain, damage, };
	/// <summary>
	/// Steps from none to chain in the building case, then to damage and back to none, advancing on
	/// each damage-number instance.
	/// </summary>
	private MeshSIcon	IconStatus;
	private string meshName= "btl_Damage_02";

	int				loadingCount = 0;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public bool nowLoading() {
		return 0 != loadingCount;
	}

	public bool loadPrefab(string prefabName) {
		// Repeated requests, including ones still loading, return true without starting a new
		// load.
		if (prefabs.ContainsKey(prefabName)) {
			BattleDebug.Log("prefab key" + prefabName + " is already exist in PrefabManager.", 1);
			return true;
		}
		
		GameObject	prefab = BattleResourceLoader.loadPrefab(prefabName);
		if (null != prefab) {
			BattleDebug.Log("success loading prefab " + prefabName + " in vsBattleAssets.", 1);
			prefabs.Add(prefabName, prefab);
			BattleEffectEvent	eventCtrl = prefab.GetComponent<BattleEffectEvent>();
			if (null == eventCtrl)
				return true;
			List<Transform>		lstEffect = eventCtrl.getEffectList();
			foreach (Transform effectTrans in lstEffect) {
				if (null == effectTrans)
					continue;
				GameObject	effPrefab = BattleResourceLoader.loadPrefab(effectTrans.name);
				// Effect prefabs listed by the prefab's BattleEffectEvent are cached under their
				// object names; the indexer overwrites existing entries rather than throwing on
				// duplicates.
				prefabs[effectTrans.name] = effPrefab;
			}
		}
		else {
			BattleDebug.Log("request loading prefab " + prefabName + " to " + prefabName + ".unity3d.", 1);
			AsyncAssetLoader	loader = ServiceLocator<AsyncAssetLoader>.Instance;
			++loadingCount;
			// The null placeholder marks the request as pending, so instance can tell a name that
			// was never requested from one not loaded yet.
			prefabs.Add(prefabName, null);
			loader.load(prefabName, prefabName + ".unity3d", string.Empty, delegate(GameObject loaded) {
				prefabs[prefabName] = loaded;
				--loadingCount;

				BattleEffectEvent	eventCtrl = loaded.GetComponent<BattleEffectEvent>();
				if (null == eventCtrl)
					return;
				List<Transform>		lstEffect = eventCtrl.getEffectList();
				foreach (Transform effectTrans in lstEffect) {
					if (null == effectTrans)
						continue;
					// This is incremented inside the same callback that just decremented, so
					// nowLoading cannot observe zero before these effect loads finish; the effects
					// are read from the parent's bundle.
					++loadingCount;
					string	effName = effectTrans.name;
					loader.load(effName, prefabName + ".unity3d", string.Empty, delegate(GameObject effPrefab) {
						prefabs[effName] = effPrefab;
						--loadingCount;
					} );
				}
			} );
		}
		return true;
	}

	public GameObject instance(string prefabName, Vector3 pos, Quaternion q) {
		if (!prefabs.ContainsKey(prefabName)) {
			BattleDebug.LogWarning("can not find the key [" + prefabName + "], so not instanciate in PrefabManager.", 1);
			return null;
		}
		GameObject	prefab = prefabs[prefabName];
		if (null == prefab) {
			BattleDebug.LogWarning("there was load request " + prefabName + ", but not finished loading.", 1);
			return null;
		}
		GameObject	prefabInstance = Instantiate(prefab, pos, q) as GameObject;
		// The clone is renamed to the bare key, dropping Unity's "(Clone)" suffix, which the name
		// check below depends on.
		prefabInstance.name		= prefabName;

		BattleDebug.Log("success to instanciat " + prefabName + ".", 1);

		string	buildingType = ServiceLocator<WebApiClient>.Instance.BuildingTypeId;
		if ("building200_800_01_01_1_1" == buildingType && "btl_Taihou_L_001" == prefabInstance.name) {
			GameObject	bodyA = prefabInstance.transform.FindChild("btl_Taihou_L_001_A").FindChild("btl_Taihou_L_001_fbx").gameObject;
			if (null != bodyA) {
				var mat = SceneResources.load<Texture2D>("btl_tex_Taihou_02");
				if(null != mat) {
					bodyA.renderer.material.mainTexture = mat;
				}

				IconStatus = MeshSIcon.chain;
				meshName    = "btl_Damage_03";
			}
		}
		// While IconStatus is chain, this damage number gets the btl_Damage_03 mesh; the next one
		// copies btl_Damage_02 onto itself and the state returns to none.
		if( prefabName == "btl_Damage_Num_001" && MeshSIcon.none != IconStatus){
			GameObject IconObject = prefabInstance.transform.FindChild("btl_Damage_Root").gameObject;
			if( null != IconObject ){
				var loadmesh = (IconObject.transform.FindChild(meshName)).GetComponent<MeshFilter>();
				var invmesh = (IconObject.transform.FindChild("btl_Damage_02")).GetComponent<MeshFilter>();
				invmesh.mesh = loadmesh.mesh;
				IconStatus = IconStatus == MeshSIcon.chain ? MeshSIcon.damage : MeshSIcon.none;
				meshName    = "btl_Damage_02";
			}
		}
		return prefabInstance;
	}
}
