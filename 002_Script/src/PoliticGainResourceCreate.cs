/*
 * Spawns the flying icons that show resources paid out by buildings. On the first Update it builds
 * a lookup from resource type to an empty target object under the UI camera. Each target copies
 * the offset that a PoliticGainResourceTarget has from its own camera. createPayResourceIcon
 * builds the matching PoliticGainResource, wires in amount, target and status, instantiates the
 * icon prefab at the building and starts its pop-out path, and the icon object handles the rest.
 * Icons can only be created after that first Update, because targetList_ is null until then.
 */
using UnityEngine;
using System.Collections.Generic;

//出力するリソースを作成するクラス
public class PoliticGainResourceCreate : MonoBehaviour
{
	public GameObject ResourceObj;		//リソースを表示させるオブジェクト
	public Camera UICamera;						//UIを映すカメラ
	public Camera MapCamera;					//マップを映すカメラ
	public PathPoint[] PathPoints;				//リソースの動きをコントロールするポイント
	private Dictionary<ResourceType, GameObject> targetList_;		//リソースタイプと、リソースを加えるゲームオブジェクトの辞書
	private GameObject resource_;				//リソースを表示するオブジェクト
	private UserStatus status_;					//ゲームの値を扱うクラス
	private ItemsTableAccessor itemTableAccessor_;
	
	/// <summary>
	/// Number of exp icons created but not yet credited: it rises when one is created and falls
	/// when its callback runs.
	/// </summary>
	public int ExpObjectNum { get; set; }

	void Start ()
	{
		ExpObjectNum = 0;
		// If this load yields null, createPayResourceIcon logs a message and spawns nothing.
		resource_ = SceneResources.load<GameObject>("ResourceIcon");
		Vector3 pos = MapCamera.WorldToScreenPoint(Vector3.zero);
		pos.z = 10;
		
		itemTableAccessor_ = Singleton<ItemsTableAccessor>.Instance;
	}

	void Update ()
	{
		// Returns early once the lookup exists, so the target scan runs a single time.
		if(targetList_ != null)
			return;
		
		targetList_ = new Dictionary<ResourceType, GameObject>();
		PoliticGainResourceTarget[] targets = FindObjectsOfType(typeof(PoliticGainResourceTarget)) as PoliticGainResourceTarget[];
		GameObject parentTarget = new GameObject("ResourceTargetParent");
		parentTarget.transform.parent = UICamera.transform;
		foreach(PoliticGainResourceTarget target in targets)
		{
			GameObject targetObject = new GameObject(target.type.ToString() + "ResourceTarget");
			// Worked offset: a target at (5,0,0) seen by a camera at (0,0,-10) gives (5,0,10),
			// which is added to the UI camera's position.
			targetObject.transform.position = UICamera.transform.position + (target.transform.position - target.camera_.transform.position);
			// One target object can serve several types; if two targets list the same type, the
			// one found later in the scan wins.
			for(int i = 0; i < target.type.Length; i++)
				targetList_[target.type[i]] = targetObject;
			targetObject.transform.parent = parentTarget.transform;
		}
	}
	
	public void createBundleResouceIcon(Dictionary<ResourceType, int> resourceTable)
	{
	}
	
	public void createPayResourceIcon(string resourceName, string rare, Vector3 buildingPos,
										int amount, ResourceType resourceType, int pathNumber, bool isAutoProduce)
	{
		if(resource_ == null)
		{
			Debug.Log("gainResource resource is null.");
			return;
		}
		
		// The sound plays before the type is checked, so it also plays for a type that hits the
		// default case.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se071");
		
		// Wraps out-of-range paths: with 3 path points, -1 gives ((-1%3)+3)%3 = 2 and 5 gives
		// (2+3)%3 = 2.
		if(pathNumber < 0 || pathNumber >= PathPoints.Length)
			pathNumber = ((pathNumber % PathPoints.Length) + PathPoints.Length) % PathPoints.Length;
		
		PoliticGainResource resource;
		
		// Basic resources and exp take their names from the message table. Every other type looks
		// up its name by passing resourceName to the item table. Souls also use resourceName to
		// pick the animation, and tactics use rare.
		switch(resourceType)
		{
		case ResourceType.Gold:
			resource = new PoliticGainResourceGold();
			break;
		case ResourceType.Food:
			resource = new PoliticGainResourceFood();
			break;
		case ResourceType.Wood:
			resource = new PoliticGainResourceWood();
			break;
		case ResourceType.Iron:
			resource = new PoliticGainResourceIron();
			break;
		case ResourceType.Exp:
			resource = new PoliticGainResourceExp();
			// Counted now and decremented by the callback once the icon is credited on destroy.
			ExpObjectNum++;
			Debug.Log("expObj : " + ExpObjectNum);
			((PoliticGainResourceExp)resource).setEraseCall(()=>
				{
					ExpObjectNum--;
					Debug.Log("expObj : " + ExpObjectNum);
				});
			break;
		case ResourceType.Character:
			resource = new PoliticGainResourceCharacter();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Tactics:
			resource = new PoliticGainResourceTactics(rare);
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Soul:
			resource = new PoliticGainResourceSouls(resourceName);
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Potion:
			resource = new PoliticGainResourcePotion();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Doping:
			resource = new PoliticGainResourceDoping();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.BuildingFablic:
			resource = new PoliticGainResourceBuildingFablic();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.SkillExpItem:
			resource = new PoliticGainResourceSkillExpItem();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Bomb:
			resource = new PoliticGainResourceBomb();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Draft:
			resource = new PoliticGainResourceDraft();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Consumable:
			resource = new PoliticGainResourceConsumable();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Jewel:
			resource = new PoliticGainResourceJewel();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		case ResourceType.Equip:
			resource = new PoliticGainResourceEquip();
			resource.ResourceName = itemTableAccessor_.getName(resourceName);
			break;
		// Any other type returns without spawning an icon.
		default:
			return;
		}
		resource.Amount = amount;
		// Throws if no target was registered for this type, or if the lookup has not been built
		// yet.
		resource.TargetObj = targetList_[resourceType];
		resource.status = Singleton<UserStatus>.Instance;
		
		// The prefab must carry a PoliticGainResourceObject component.
		PoliticGainResourceObject resourceObject = ((GameObject)Instantiate(resource_, buildingPos, transform.rotation)).GetComponent<PoliticGainResourceObject>();
		resourceObject.UICamera_ = UICamera;
		resourceObject.MapCamera_ = MapCamera;
		resourceObject.Resource = resource;
		resourceObject.playAnim(resource.ResourcesAnimName);
		// The two path points are screen-space offsets that the icon adds to its own screen
		// position.
		resourceObject.setPopTargetObj(PathPoints[pathNumber].point1_, PathPoints[pathNumber].point2_);
	}
}
