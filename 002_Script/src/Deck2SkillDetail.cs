/*
 * Pop-up that shows one skill of a character. Start parks it 4096 units left and builds a preview
 * object under skillPos_ from the prefab named by SkillObjName_. Open slides it back into view and
 * passes the chosen skill and the character's grade to the preview. Close slides it out again,
 * plays a sound and hides the full-screen mask.
 */
using UnityEngine;

public class Deck2SkillDetail : MonoBehaviour
{
	private const float ScreenOut_ = 4096.0f;
	
	public GameObject offsetCB_g;         
	public UIButton	mask_g;                    // マスク              
	public string		SkillObjName_;             // スキルオブジェクト名
	public Transform	skillPos_;                 // スキル基点位置
	private CharacterConflatePreviewSkill	skillObj_; // スキル

	private bool isOpen_ = false;
	
	 // 開いているか？
	public bool IsOpen()
	{
		return isOpen_;
	}

	// Use this for initialization
	void Start(){
		// はじめは表示しておかないとUpdateが呼ばれない...。
		transform.localPosition = Vector3.forward * -18 ;

		Vector3	localPos = transform.localPosition;
		localPos.x -= ScreenOut_;
		transform.localPosition = localPos;

		isOpen_ = false;

		// The preview is loaded by name and reset to unit scale at the anchor's origin.
		GameObject skillPreview = (GameObject)GameObject.Instantiate(SceneResources.load<GameObject>(SkillObjName_));
		skillPreview.transform.parent = skillPos_;
		skillPreview.transform.localScale = Vector3.one;
		skillPreview.transform.localPosition = Vector3.zero;

		skillObj_ = skillPreview.GetComponent<CharacterConflatePreviewSkill>();

		mask_g.Setup( Screen.width * 2, Screen.height * 2 );
		mask_g.gameObject.active = false;
		
		// スクリーン設定
		offsetCB_g.GetComponent<ScreenPlacementSetup>().setStartCallback(delegate()
		{
			localPos = offsetCB_g.transform.localPosition;
			localPos.x = 0.0f;
			offsetCB_g.transform.localPosition = localPos;
		});
	}

	// Update is called once per frame
	void Update ()
	{
	}

	// 開く
	public void Open(CharacterConflateFablic fablic, int skillNo)
	{
		// A null card or an already open pop-up is ignored, which keeps the 4096 shift from being
		// applied twice.
		if (fablic != null && !isOpen_)
		{
			mask_g.gameObject.active = true;

			Vector3	localPos = transform.localPosition;
			localPos.x += ScreenOut_;
			transform.localPosition = localPos;
			
			isOpen_ = true;
			
			CharacterConflateBase	conflate = fablic.ParentBase;
			CharacterStatus status = (CharacterStatus)conflate.Status;
			// An out-of-range skill number still opens the pop-up but leaves the preview showing
			// its previous skill.
			if (status.Skill.Length > skillNo)
			{
				Skill skill = status.Skill[skillNo];
				skillObj_.setSkill(skill, status.Grade);
			}      
		}
	}
	
	// 閉じる
	public void Close(){
		if (isOpen_)
		{
			// 効果音
			ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
			
			Vector3	localPos = transform.localPosition;
			localPos.x -= ScreenOut_;
			transform.localPosition = localPos;
			
			isOpen_ = false;
			mask_g.gameObject.active = false;
		}
	}

	// 閉じるボタン
	public void onClose(){
		Close();
	}
}
