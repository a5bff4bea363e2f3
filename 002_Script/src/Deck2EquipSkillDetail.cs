/*
 * Shows the details of one equipment skill on a panel parked off to the left. Start instantiates
 * the skill view prefab named by SkillObjName_ under skillPos_. Open slides the panel in and
 * passes the chosen skill and the equipment grade to that view. Close plays a sound and slides the
 * panel back out, with isOpen_ keeping the two shifts paired.
 */
using UnityEngine;

//===========================================================================
//【Deck2EquipSkillDetail】
//装備スキル詳細(デッキ編成画面用)
//※UIコンテナ上に配置する
//===========================================================================
public class Deck2EquipSkillDetail : MonoBehaviour {

	/// <summary>
	/// While closed the panel's x is -4096; while open it is 0.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	public GameObject offsetCB_g;

	// マスクオブジェクト
	public UIButton		mask_g;
	// スキルオブジェクトのパス
	public string	SkillObjName_;
	//スキルオブジェクトの配置位置
	public Transform skillPos_;

	//スキルオブジェクト
	private CharacterConflatePreviewEquipSkill		skillObj_;

	private bool isOpen_ = false;

	//===========================================================================
	//【F】開いてる最中
	//===========================================================================
	//オープンチェック
	public bool IsOpen(){return isOpen_;}

	//===========================================================================
	//【F】初期処理
	//===========================================================================
	void Start(){
		transform.localPosition = Vector3.forward*-18.0f;
		Vector3 pos	= transform.localPosition;
		pos.x -= ScreenOut_;
		transform.localPosition = pos;

		isOpen_ = false;

		//スキルオブジェクトインスタンス化
		GameObject skillObj;
		// The loaded prefab must carry a CharacterConflatePreviewEquipSkill component, because
		// Open calls into it directly.
		skillObj = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>(SkillObjName_));
		skillObj.transform.parent		= skillPos_.transform;
		skillObj.transform.localScale	= Vector3.one;
		skillObj.transform.localPosition= Vector3.zero;
		skillObj_ = skillObj.GetComponent<CharacterConflatePreviewEquipSkill>();
		
		// マスクのサイズを初期化
		mask_g.Setup(Screen.width * 2, Screen.height * 2);
		mask_g.gameObject.active = false;		// 一旦非表示

		//リサイズ時ﾎﾟｼﾞｼｮﾝ調整
		this.offsetCB_g.GetComponent<ScreenPlacementSetup>().setStartCallback(()=>{
			// Runs when ScreenPlacementSetup fires its start callback, resetting offsetCB_g's x to
			// 0 while keeping y and z; the captured pos from Start serves only as scratch.
			pos	= this.offsetCB_g.transform.localPosition;
			pos.x = 0;
			this.offsetCB_g.transform.localPosition = pos;
		});

	}
	
	//===========================================================================
	//【F】定期更新
	//===========================================================================
	void Update(){
	}

	//===========================================================================
	//【F】装備スキル詳細メニューを開く
	//===========================================================================
	//引数
	//fablic	装備プレート
	//skillNo	スキル（0～5）
	public void Open(CharacterConflateFablic fablic, int skillNo){
		if( fablic != null ){
			// A second Open while open is ignored, so the panel cannot slide past 0.
			if(isOpen_ == false){
				// マスクボタン
				mask_g.gameObject.active = true;

				//スライドイン
				Vector3 pos	= transform.localPosition;
				pos.x += ScreenOut_;
				transform.localPosition = pos;

				isOpen_ = true;

				//装備情報からスキルを取得
				CharacterConflateBase equipment	= fablic.ParentBase;
				EquipStatus			equipmentStatus	= equipment.Status as EquipStatus;
				// An index beyond the equipment's skills still opens the panel, but the view keeps
				// whatever skill it last received. For example, with 3 skills, skillNo 4 skips
				// setSkill.
				if(equipmentStatus.Skill.Length > skillNo){
					Skill				skillParam	= equipmentStatus.Skill[skillNo];
					//スキルオブジェクトにセットアップ
					skillObj_.setSkill(skillParam, equipmentStatus.Grade);
				}
			}
		}
	}

	//===========================================================================
	//【F】装備スキル詳細を閉じる
	//===========================================================================
	public void Close(){
		if(isOpen_ == true){
			// The sound plays only when the panel actually closes.
			ServiceLocator<SoundPlayer>.Instance.sePlay("se078");

			//スライドアウト
			Vector3 pos	= transform.localPosition;
			pos.x -= ScreenOut_;
			transform.localPosition = pos;

			isOpen_ =false;
			// マスクボタン
			mask_g.gameObject.active = false;
		}
	}

	///===========================================================================
	///【F】閉じる
	///===========================================================================
	public void onClose(){
		this.Close();
	}
}
