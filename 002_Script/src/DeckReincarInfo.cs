/*
 * Shows a paged list of skill entries for one grade. open stores the grade and the close callback,
 * and entryItems builds a name, a formatted description and a battle-type list for each table key
 * that has an entry at that grade. Setting Page fills the fixed set of plates with that page's
 * slice and refreshes the head, prev, next and tail buttons and the page label. Start finds the
 * buttons and instantiates the plates before opening with the current Grade, so the plates already
 * exist when PageMax is computed. close clears the items, hides the object and runs the callback.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

public class DeckReincarInfo : MonoBehaviour
{
	public class Item{
		public Item(string name, string desc, System.Collections.ArrayList battleType){
			Name = name;
			Desc = desc;
			BattleType = battleType;
		}
		public string Name{get; set;}
		public string Desc{get; set;}
		public System.Collections.ArrayList BattleType{get; set;}
	}
	/// <summary>
	/// Wraps one instantiated plate and caches the SpriteText components of the children named name
	/// and desc, plus the first skill-type component below the plate; any of these stays null when
	/// it is not found.
	/// </summary>
	public class Plate{
		private	GameObject			gameObject_;
		public Plate(GameObject parent){
			gameObject_ = parent;
			Transform findChild = gameObject_.transform.FindChild("name");
			if(null != findChild){
				Name = findChild.GetComponent<SpriteText>();
			}
			
			findChild = gameObject_.transform.FindChild("desc");
			if(null != findChild){
				Desc = findChild.GetComponent<SpriteText>();
			}
			
			SkillType = gameObject_.GetComponentInChildren<CharacterConflatePreviewSkillType>();
		}

		public SpriteText Name{get; set;}
		public SpriteText Desc{get; set;}
		public CharacterConflatePreviewSkillType SkillType{get; set;}

		public void setActive(bool b){
			Compatibility.setActive(gameObject_, b);
		}
		
		public void resetLamp(){
			if(null != SkillType){
				SkillType.politicSprite_.PlayAnim(0);
				foreach(var s in SkillType.battleSprites_){
					s.typeSprite_.PlayAnim(0);
				}
			}
		}
		
		/// <summary>
		/// Expects SkillType to be set; within this class only the overload below calls it, and
		/// only after checking SkillType. It lights every battle sprite whose type matches.
		/// </summary>
		public void setLamp(CharacterConflatePreviewSkillType.vsSkilEnableType type){
			foreach(var s in SkillType.battleSprites_){
				if(s.type_ == type){
					s.typeSprite_.PlayAnim(1);
				}
			}
		}
		
		public void setLamp(System.Collections.ArrayList battleType){
			// All lamps are reset first, and a null list or missing SkillType leaves them that
			// way. An empty list lights only the politic sprite, and a list containing 0 lights
			// every battle sprite. Otherwise each of 1, 3, 4, 7, 8 and 9 lights its matching type,
			// so [1, 9] lights Vs and Gigantic. Contains compares against double values, so
			// entries match only when they are doubles.
			resetLamp();
			
			if(null != SkillType
			   &&	 null != battleType){
				if(0 == battleType.Count){
					SkillType.politicSprite_.PlayAnim(1);
				}
				else{
					if(battleType.Contains(0d)){
						SkillType.politicSprite_.PlayAnim(0);
						foreach(var s in SkillType.battleSprites_){
							s.typeSprite_.PlayAnim(1);
						}
					}
					else{
						if(battleType.Contains(1d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Vs );
						if(battleType.Contains(3d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Siege );
						if(battleType.Contains(4d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Monster );
						if(battleType.Contains(7d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Akki );
						if(battleType.Contains(8d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Strategy );
						if(battleType.Contains(9d))
							setLamp( CharacterConflatePreviewSkillType.vsSkilEnableType.Gigantic );
					}
				}
			}
		}
	}
	
	public delegate void OnClose();
	OnClose onClose;
	List<Item> items = new List<Item>();
	
	int page = 0;
	public int Page{
		get { return page; }
		// The setter does no clamping, because the page methods clamp before assigning; each
		// assignment redraws the buttons and the plates.
		set {
			page = value;
			updateButton();
			updatePlateContents();
		}
	}
	int pageMax = 0;
	public int PageMax{
		get { return pageMax; }
		set {
			pageMax = value;
			updateButton();
		}
	}

	public readonly int platenum = 7;
	public List<Plate> plates = new List<Plate>();
    public readonly float plateOffsetY = -65f;
	public readonly string platePrefab = "reincarSkill";

	public int Grade{get; set;}
	
	public void entryItems(int grade){
		items.Clear();
		
		if(0 < grade){
			var reincarTable = Singleton<ReincarSkillTableAccessor>.Instance;
			var msgTable = Singleton<MessageTableAccessor>.Instance;
			foreach(var key in reincarTable.Keys){
				// Keys with no entry for this grade (index -1) are skipped; a found index selects
				// the parameter that is inserted into the description format string.
				int index = reincarTable.indexOf(key, grade);
				if(-1 != index){
					string name = msgTable.getMessage(reincarTable.getNameId(key));
					string desc = string.Format(msgTable.getMessage(reincarTable.getDescId(key)),
					                            reincarTable.getParam(key, index));
					var battleType = reincarTable.getBattleTypeArray(key);
					items.Add(new Item(name, desc, battleType));
				}
			}
			
			//ページ数をセット.
			if(0 < plates.Count){
				// Computes the ceiling of items over plates, minus one, floored at 0: 15 items on
				// 7 plates gives 2 + 1 - 1 = 2, 14 gives 1 and 0 gives 0. When grade is not
				// positive or no plates exist, PageMax keeps its previous value.
				PageMax = System.Math.Max((items.Count / plates.Count) + ((items.Count%plates.Count)==0?0:1)-1, 0);
			}
		}
	}

	public void createButtons()
	{
		// Each reference is looked up only while it is unassigned, so references already set are
		// kept; pageLabel takes the first SpriteText found under this object.
		if(null == pageLabel){
			pageLabel = gameObject.GetComponentInChildren<SpriteText>();
		}
		
		if(null == headButton){
			Transform findChild = transform.FindChild("head");
			if(null != findChild){
				headButton = findChild.GetComponent<UIButton>();
			}
		}
		if(null == prevButton){
			Transform findChild = transform.FindChild("prev");
			if(null != findChild){
				prevButton = findChild.GetComponent<UIButton>();
			}
		}
		if(null == nextButton){
			Transform findChild = transform.FindChild("next");
			if(null != findChild){
				nextButton = findChild.GetComponent<UIButton>();
			}
		}
		if(null == tailButton){
			Transform findChild = transform.FindChild("tail");
			if(null != findChild){
				tailButton = findChild.GetComponent<UIButton>();
			}
		}
	}

	public SpriteText pageLabel;
	public UIButton headButton;
	public UIButton prevButton;
	public UIButton nextButton;
	public UIButton tailButton;

	public void updateButton(){
		// Head and prev are enabled only past page 0, and next and tail only before PageMax. The
		// label is 1-based, so page 0 with a PageMax of 2 reads 1/3.
		if(null != headButton){
			headButton.SetControlState(0 < Page
			                               ? UIButton.CONTROL_STATE.NORMAL
			                               : UIButton.CONTROL_STATE.DISABLED);
		}
		if(null != prevButton){
			prevButton.SetControlState(0 < Page
			                               ? UIButton.CONTROL_STATE.NORMAL
			                               : UIButton.CONTROL_STATE.DISABLED);
		}
		if(null != nextButton){
			nextButton.SetControlState(Page < PageMax
			                               ? UIButton.CONTROL_STATE.NORMAL
			                               : UIButton.CONTROL_STATE.DISABLED);
		}
		if(null != tailButton){
			tailButton.SetControlState(Page < PageMax
			                               ? UIButton.CONTROL_STATE.NORMAL
			                               : UIButton.CONTROL_STATE.DISABLED);
		}
		
		if(null != pageLabel){
			pageLabel.Text = (Page+1) + "/" + (PageMax+1);
		}
	}
	
	public void goReincarInfo(){
		close();
	}
	public void headPage(){
		commonSE();
		Page = 0;
	}
	public void prevPage(){
		commonSE();
		Page = System.Math.Max(Page-1, 0);
	}
	public void nextPage(){
		commonSE();
		Page = System.Math.Min(Page+1, PageMax);
	}
	public void tailPage(){
		commonSE();
		Page = PageMax;
	}

	public void createPlates(){
		Transform parent = transform.FindChild("reincarSkillPosition");
		if(null != parent){
            // Plates are stacked downward by plateOffsetY, so plate 3 sits at y = -195 under
            // reincarSkillPosition; if that child is missing, no plates are created.
            for(int i = 0; i < platenum; ++i){
				GameObject plateObj = Instantiate(SceneResources.load<GameObject>(platePrefab)) as GameObject;
				plateObj.transform.parent = parent;
				plateObj.transform.localPosition = (new Vector3(0f, plateOffsetY, 0f)) * i;
				plates.Add(new Plate(plateObj));
			}
		}
	}
	
	public void updatePlateContents(){
		//植えた位置から表示をする.
		int pageIndex = Page*plates.Count;
		int count = 0;
		foreach(var plate in plates){
			int index = pageIndex + count++;
			if(index < items.Count){
				plate.setActive(true);
				
				if(null != plate.Name){
					plate.Name.Text = items[index].Name;
				}
				if(null != plate.Desc){
					plate.Desc.Text = items[index].Desc;
				}
				
				plate.setLamp(items[index].BattleType);
			}
			else{
				plate.setActive(false);
			}
		}
	}

	private void commonSE(){
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}
	private void cancelSE(){
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	void Start()
	{
		createButtons();
		createPlates();
		//コンストラクタがだめだったので、StartでOpenする.
		open(Grade, onClose, false);
	}
	
	public void open(int grade, OnClose oc = null, bool se = true)
	{
		onClose = oc;
		if(se){
			commonSE();
		}

		Grade = grade;

		Compatibility.setActive(gameObject, true);
		// Items are built before Page is reset, so the Page setter draws the new list with the new
		// PageMax.
		entryItems(Grade);
		Page = 0;
		
	}
	public void close()
	{
		cancelSE();
		// Clearing the items means the next open rebuilds the list from the table.
		items.Clear();
		
		Compatibility.setActive(gameObject, false);
		if (onClose != null) {
			onClose ();
		}
	}
}
