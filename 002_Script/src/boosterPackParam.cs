/*
 * Shows a hero's Atk, Def and Int values, an attribute mark and up to three skill icons with
 * category marks on a booster pack panel. Awake sets the stats to 0 and hides the marks; init
 * fills them and starts one asynchronous texture load per used skill slot. Each load's ID and
 * pending flag are kept per slot so OnDestroy can cancel loads still in flight.
 */
using UnityEngine;

/**
	ブースターパックの情報表記クラス
*/
public class boosterPackParam : MonoBehaviour {
	public GameObject name_g;
	public BattleFixedString atk_g;
	public BattleFixedString def_g;
	public BattleFixedString int_g;
	public BattleFixedString sp_g;
	public GameObject skill1_g;
	public GameObject skill2_g;
	public GameObject skill3_g;
	public BattleFixedString skill1Mark_g;
	public BattleFixedString skill2Mark_g;
	public BattleFixedString skill3Mark_g;

	// アイコン ロード番号リスト
	private uint[] loadingList_ = new uint[3];
	// ただいまアイコンを読み込み中?
	private bool[] isLoading = new bool[3];
	
 
 	// 初期化1
	void Awake() {
		atk_g.changeStr("0");
		def_g.changeStr("0");
		int_g.changeStr("0");
		
		sp_g.gameObject.SetActiveRecursively(false);
		skill1Mark_g.gameObject.SetActiveRecursively(false);
		skill2Mark_g.gameObject.SetActiveRecursively(false);
		skill3Mark_g.gameObject.SetActiveRecursively(false);
	}

 	// 初期化2
	public void init(CharacterStatus status) {
		setStatus(status);
	}
	
	/// 英雄のステータス情報を表示する
	private void setStatus(CharacterStatus status) {
		// 英雄の能力値
		atk_g.changeStr(status.Atk.ToString());
		def_g.changeStr(status.Def.ToString());
		int_g.changeStr(status.Int.ToString());

		// 英雄のスキル
		SkillTableAccessor skillAccessor = Singleton<SkillTableAccessor>.Instance;
		// Only indices 0 to 2 have a slot, so later skills fall through the switch; an empty ID
		// leaves that slot's icon unloaded, yet all three marks are still activated afterwards.
		for(int i=0; status.Skill.Length>i; i++) {
			if(status.Skill[i].id_ == "empty") {
				continue;
			}
			
			switch(i) {
			case 0:
				loadSkill(skillAccessor, skill1_g, status.Skill[i].id_, 0);
				skill1Mark_g.changeStr( ((int)skillAccessor.getCategory(status.Skill[i].id_)).ToString() );
				break;
			case 1:
				loadSkill(skillAccessor, skill2_g, status.Skill[i].id_, 1);
				skill2Mark_g.changeStr( ((int)skillAccessor.getCategory(status.Skill[i].id_)).ToString() );
				break;
			case 2:
				loadSkill(skillAccessor, skill3_g, status.Skill[i].id_, 2);
				skill3Mark_g.changeStr( ((int)skillAccessor.getCategory(status.Skill[i].id_)).ToString() );
				break;
			}
		}
		
		CharacterTableAccessor.AttributeType spType = status.AttributeType;
		// The attribute enum value is shown one-based, so an attribute whose underlying value is 0
		// displays 1.
		sp_g.changeStr( ((int)spType+1).ToString());
		
		skill1Mark_g.gameObject.SetActiveRecursively(true);
		skill2Mark_g.gameObject.SetActiveRecursively(true);
		skill3Mark_g.gameObject.SetActiveRecursively(true);
		sp_g.gameObject.SetActiveRecursively(true);
	}
	
	private void OnDestroy() 
	{
		AsyncAssetLoader textureLoader = ServiceLocator<AsyncAssetLoader>.Instance;
		
		// Cancels only loads whose callback has not cleared the flag; the flag also stays set when
		// the callback returned early on a null sprite or a missing renderer or material.
		for (int i = 0; i < isLoading.Length; ++i)
		{
			if (isLoading[i])
			{
				textureLoader.cancel<Texture2D>(loadingList_[i]);
			}
		}
	}
	
	/// スキルのアイコン画像読込み
	private void loadSkill(SkillTableAccessor accessor, GameObject obj, string id, int index) 
	{
		string assetName = accessor.getAssetName(id) ;
		string contentName = accessor.getImages(id, SkillTableAccessor.ImageType.Small); 
		
		// Each index owns one entry in isLoading and loadingList_, both sized 3, so index must be
		// 0, 1 or 2.
		isLoading[index] = true;

		uint loadingID = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName, contentName, string.Empty, 
		(Texture2D sprite) => 
		{
			if (null == sprite) return; // may be canceled
			if (null == obj || null == obj.renderer || null == obj.renderer.material) return;
			obj.renderer.material.mainTexture = sprite;
			
			isLoading[index] = false;
		});

		loadingList_[index] = loadingID;
	}
	
}
