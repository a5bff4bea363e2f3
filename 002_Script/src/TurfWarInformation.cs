/*
 * Fills one battlefield information card from TurfWarBriefCache and the battlefield catalog. Awake
 * adds a button named normreward above the card. The three-argument setupModule also applies
 * one-time font and layout changes, shows points, and places the card in a row by index; the
 * one-argument version sets only entry state, advantage, name and age. Both return without changes
 * when the field is missing from BattlefieldsInformation.
 */
using System.Collections;
using UnityEngine;

public class TurfWarInformation
	: MonoBehaviour
{
	public SpriteText fieldName_;
	public SpriteText fieldAge_;
	public SpriteText westAverage_;
	public SpriteText eastAverage_;
	public TurfWarAdvantageSetter advantage_;
	public TurfWarEntrySetter enter_;
	public UIButton button_;
	public UIButton normrwardButton_;
	private bool bFontUpdate_;

	private static readonly string flagPrefabName_g = "flag";

	/// <summary>
	/// Write-only; forwards to the entry setter, and setupModule sets it true only for the brief's
	/// current Battlefield.
	/// </summary>
	public bool Valid
	{
		set {
			enter_.Entry = value;
		}
	}
	
	private void Awake()
	{
		bFontUpdate_ = false;
		
		var buttonTransform = MakeMiscComponent.instantiateButton(base.transform,
				SceneResources.load<GameObject>("btnRanking"),
				SceneResources.load<GameObject>("font18"));
		buttonTransform.localPosition = new Vector3(0.0f, 95.0f, 0.0f);
		this.normrwardButton_ = buttonTransform.GetComponent<UIButton>();
		buttonTransform.name = "normreward";
	}
	
	private void updateFont()
	{
		if (!bFontUpdate_) {
			MakeMiscComponent.changeSpriteTextTo18(westAverage_);
			westAverage_.transform.localPosition = new Vector3(
					-70.0f,
					1.0f,
					eastAverage_.transform.localPosition.z);
			MakeMiscComponent.changeSpriteTextTo18(eastAverage_);
			eastAverage_.transform.localPosition = new Vector3(
					70.0f,
					1.0f,
					eastAverage_.transform.localPosition.z);
			
			// The plane sprite is widened to 256 and keeps its height.
			var sprite = base.transform.FindChild("plane").GetComponent<PackedSprite>();
			sprite.SetSize(256, sprite.height);

			bFontUpdate_ = true;	
		}
	}
	
	public void setupModule(string fieldName, Camera mapCamera, int index)
	{
		updateFont();
		
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
		if (!brief.BattlefieldsInformation.ContainsKey(fieldName)) {
			return;
		}

		Valid = brief.Battlefield == fieldName;
		
		Hashtable field_info = (Hashtable)brief.BattlefieldsInformation[fieldName];
		advantage_.Advantage = brief.getAdvantage((string)field_info["advantage"]);
		// Points are boxed doubles truncated to int.
		westAverage_.Text = ((int)(double)field_info["westPoint"]).ToString();
		eastAverage_.Text = ((int)(double)field_info["eastPoint"]).ToString();

		TurfWarBattleFieldCatalogTableAccessor catAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		fieldName_.Text = catAcc.getName(fieldName);
		fieldAge_.Text = catAcc.getAge(fieldName);

		Vector3 pos = catAcc.getInformationPosition(fieldName, mapCamera, 0.0f);
		pos.z = 10;
		// Cards are 272 apart around index 1: index 0 goes to x -272, 1 to 0 and 2 to 272. Only z
		// comes from the catalog position, and it is forced to 10.
		transform.localPosition = new Vector3((float)(272 * (index - 1)), 0.0f, pos.z);
	}
	
	public void setupModule(string fieldName)
	{
		TurfWarBriefCache brief = Singleton<TurfWarBriefCache>.Instance;
		if (!brief.BattlefieldsInformation.ContainsKey(fieldName)) {
			return;
		}
		
		Valid = brief.Battlefield == fieldName;
		
		Hashtable field_info = (Hashtable)brief.BattlefieldsInformation[fieldName];
		advantage_.Advantage = brief.getAdvantage((string)field_info["advantage"]);
		
		TurfWarBattleFieldCatalogTableAccessor catAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;
		fieldName_.Text = catAcc.getName(fieldName);
		fieldAge_.Text = catAcc.getAge(fieldName);
	}
	
	/// <summary>
	/// Creates the flag prefab under this card's grandparent and moves it to the catalog's flag
	/// position for the field at depth z.
	/// </summary>
	private void setFlag(string fieldName, Camera mapCamera, float z)
	{
	    GameObject flag = GameObject.Instantiate(SceneResources.load<GameObject>(flagPrefabName_g)) as GameObject;
		flag.transform.parent = base.transform.parent.parent;
		flag.transform.localPosition = Vector3.zero;

		TurfWarBattleFieldCatalogTableAccessor catAcc = Singleton<TurfWarBattleFieldCatalogTableAccessor>.Instance;

		Vector3 pos = catAcc.getFlagPosition(fieldName, mapCamera, 0.0f);
		pos.z = z;
		flag.transform.localPosition = pos;
	}
}
