/*
 * The item-use panel for a character, which shows one step object at a time by moving it from
 * escapePos_ to rootPos_ according to a Mode state. Each public set method switches the mode, sets
 * the title from the message table and calls setUp on that step's component. Later steps reuse the
 * item category, item type and character status stored by earlier ones. After a result, status_ is
 * replaced by the status that the parent DeckUseItem builds from the server table. The parameter
 * text and doping gauges are refreshed from that status, and for skill items the skill previews
 * take the gauges' place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckUseItem_ItemView : MonoBehaviour
{
	public SpriteText	title_;
	public DeckUseItem_itemViewMode typeObj_;
	public DeckUseItem_itemViewMode itemObj_;
	public DeckUseItem_itemViewMode itemReleaseObj_;
	public DeckUseItem_itemViewMode numObj_;
	public DeckUseItem_itemViewMode confimationObj_;
	public DeckUseItem_itemViewMode resultObj_;

	public Vector3		escapePos_;
	public Vector3		rootPos_;

	public SpriteText	atkParam_;
	public SpriteText	defParam_;
	public SpriteText	intParam_;

	public SpriteText	prevFont_;

	public Transform	skillPos_;
	public DeckUseItem_SkillSelect skillSelectingObj_;

	/// <summary>
	/// ドーピングのゲージ
	/// </summary>
	public DeckUseItem_ItemView_DopingGage dopingGage;

	public enum Mode
	{
		None = 0,
		SelectType,
		SelectItem,
		SelectReleaseItem,
		SelectNum,
		Confirmation,
		Result,
	};

	public Hashtable PotionHash { get; set; }

	/// <summary>
	/// 現在のモードを取得する
	/// </summary>
	public Mode ItemMode
	{
		get { return mode_; }
	}

	/// <summary>
	/// 現在選択中のアイテム属性を取得する
	/// </summary>
	public ConflateItemType.ItemType SelectingType
	{
		get { return selectingType_; }
	}

	/// <summary>
	/// ステータスを取得する
	/// </summary>
	public CharacterStatus Status
	{
		get { return status_; }
	}

	private Mode					mode_;
	private DeckUseItem_itemViewMode nowGameObject_;
	private MessageTableAccessor	msgTable_;
	private CharacterStatus			status_ = null;
	private ConflateItemType.ItemType selectingType_;
	private ConflateItemItem.ItemType itemType_;

	public GameObject sumParam_;
	public GameObject atkSumParam_;
	public GameObject defSumParam_;
	public GameObject intSumParam_;

	private List<CharacterConflatePreviewSkill>	skillPreviews_ = null;

	private void Awake()
	{
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
		// These step objects start parked at escapePos_, so none is visible until changeMode moves
		// one to rootPos_.
		typeObj_.transform.localPosition = escapePos_;
		itemObj_.transform.localPosition = escapePos_;
		numObj_.transform.localPosition = escapePos_;
		confimationObj_.transform.localPosition = escapePos_;
		resultObj_.transform.localPosition = escapePos_;

		{
			var pos = title_.transform.localPosition;
			pos.y = 335.0f;
			title_.transform.localPosition = pos;
		}

		{
			var pos = prevFont_.transform.localPosition;
			pos.y = -1000.0f;
			prevFont_.transform.localPosition = pos;
			// The preview font starts hidden and far below the view; changeMode turns it back on
			// for every listed mode except Result.
			prevFont_.gameObject.SetActiveRecursively (false);
		}

		{
			var pos = sumParam_.transform.localPosition;
			// ステータスのパラメータ表示位置
			const float SUM_PARAM_POS_X = 210.0f;
			const float SUN_PARA_POS_Y = 135.0f;
			// The position read above is overwritten, so the parameter row always ends up at x
			// -210, y 135.
			pos = Vector3.left * SUM_PARAM_POS_X + Vector3.up * SUN_PARA_POS_Y;
			sumParam_.transform.localPosition = pos;
		}

		{
		 	var pos = atkSumParam_.transform.localPosition;
			pos = Vector3.zero;
			atkSumParam_.transform.localPosition = pos;

			pos = atkParam_.transform.localPosition;
			pos.y = 0.0f;
			atkParam_.transform.localPosition = pos;
		}

		{
			const float SUM_PARAM_X = 146.0f;
			var pos = defSumParam_.transform.localPosition;
			// The columns are spaced 146 apart: attack at x 0, defense at 146 and intelligence at
			// 292.
			pos = Vector3.right * SUM_PARAM_X;
			defSumParam_.transform.localPosition = pos;

			pos = defParam_.transform.localPosition;
			pos.y = 0.0f;
			defParam_.transform.localPosition = pos;
		}

		{
			const float SUM_PARAM_X = 146.0f;
			var pos = intSumParam_.transform.localPosition;
			pos = Vector3.right * SUM_PARAM_X * 2.0f;
			intSumParam_.transform.localPosition = pos;

			pos = intParam_.transform.localPosition;
			pos.y = 0.0f;
			intParam_.transform.localPosition = pos;
		}

		{
			var skillPos = skillPos_.transform.localPosition; 
			skillPos.y = 290.0f;
			skillPos_.transform.localPosition = skillPos;
		}

		{
			var pos = skillSelectingObj_.transform.localPosition; 
			pos.y = 290.0f;
			skillSelectingObj_.transform.localPosition = pos;
		}

		{
			var pos = dopingGage.transform.localPosition;
			pos.x = 0.0f;
			dopingGage.transform.localPosition = pos;
		}
	}

	private void changeMode(Mode mode)
	{
		// A repeated request for the current mode does nothing, so the current step object stays
		// where it is.
		if (mode == mode_) return;
		mode_ = mode;

		// The previous step object is parked before the new one is chosen, which keeps a single
		// step on screen.
		if (nowGameObject_ != null) {
			nowGameObject_.transform.localPosition = escapePos_;
		}

		switch (mode_) {
		case Mode.SelectType:
			prevFont_.gameObject.active = true;
			nowGameObject_ = typeObj_;
			title_.gameObject.active = true;
			break;
		case Mode.SelectItem:
			prevFont_.gameObject.active = true;
			nowGameObject_ = itemObj_;
			title_.gameObject.active = true;
			break;
		case Mode.SelectReleaseItem:
			prevFont_.gameObject.active = true;
			nowGameObject_ = itemReleaseObj_;
			title_.gameObject.active = true;
			break;
		case Mode.SelectNum:
			prevFont_.gameObject.active = true;
			nowGameObject_ = numObj_;
			title_.gameObject.active = true;
			break;
		case Mode.Confirmation:
			prevFont_.gameObject.active = true;
			nowGameObject_ = confimationObj_;
			title_.gameObject.active = true;
			break;
		case Mode.Result:
			prevFont_.gameObject.active = false;
			nowGameObject_ = resultObj_;
			title_.gameObject.active = false;
			break;
		// For None, mode_ is already updated and the old object is parked, but nothing is moved to
		// rootPos_.
		default:
			return;
		}

		nowGameObject_.transform.localPosition = rootPos_;
	}

	public void setTypeSelect(CharacterStatus status)
	{
		changeMode(Mode.SelectType);
		title_.Text = msgTable_.getMessage("DECK_MSG_CONFLATEITEM_SELECTTYPE");
		// A null status keeps the stored status and its parameter view; the confirmation step
		// passes null when it goes back from a release.
		if (status != null) {
			setParamaterView(status);
			status_ = status;
		}
	}

	public void setItemSelect(ConflateItemType.ItemType itemType)
	{
		// NONE keeps the previously selected category; the confirmation step passes it when going
		// back to the item list. The title key is built from the category name, so RELEASE becomes
		// "DECK_MSG_CONFLATEITEM_RELEASETYPE".
		if(itemType != ConflateItemType.ItemType.NONE){
			selectingType_ = itemType;
		}

		// The RELEASE category uses its own list object and mode; every other category shares
		// itemObj_.
		if (selectingType_ == ConflateItemType.ItemType.RELEASE)
		{
			changeMode(Mode.SelectReleaseItem);
			title_.Text = msgTable_.getMessage("DECK_MSG_CONFLATEITEM_" + selectingType_.ToString() + "TYPE") +
				msgTable_.getMessage("DECK_MSG_CONFLATEITEM_SELECTITEM");
			itemReleaseObj_.GetComponent<DeckUseItem_itemSelectReleaseItem>().setUp(selectingType_);
		}
		else
		{
			changeMode(Mode.SelectItem);
			title_.Text = msgTable_.getMessage("DECK_MSG_CONFLATEITEM_" + selectingType_.ToString() + "TYPE") +
				msgTable_.getMessage("DECK_MSG_CONFLATEITEM_SELECTITEM");
			(itemObj_.GetComponent<DeckUseItem_itemSelect>()).setUp(selectingType_);
		}
	}

	/// <summary>
	/// アイテムの個数を設定するモードに設定する
	/// </summary>
	public void setNumSelect(ConflateItemItem.ItemType itemType)
	{
		// NONE keeps the previously chosen item type, so numObj_ is set up again with the earlier
		// choice.
		if (itemType != ConflateItemItem.ItemType.NONE) {
			itemType_ = itemType;
		}
		changeMode(Mode.SelectNum);
		title_.Text = msgTable_.getMessage("DECK_MSG_CONFLATEITEM_" + selectingType_.ToString() + "TYPE") +
			msgTable_.getMessage("DECK_MSG_CONFLATEITEM_SELECTITEM");
		(numObj_.GetComponent<DeckUseItem_numSelect>()).setUp(selectingType_, itemType_);
	}

	/// <summary>
	/// 選択したアイテムを確認するモードを設定する
	/// </summary>
	/// <param name="potionId">Potion identifier.</param>
	public void setConfimation(string potionId, int amount)
	{
		changeMode(Mode.Confirmation);
		title_.Text = msgTable_.getMessage("DECK_MSG_CONFLATEITEM_CONFIMATION");
		(confimationObj_.GetComponent<DeckUseItem_confimation>()).setUp(potionId, amount, status_);
	}

	/// <summary>
	/// 一つ前のモードに戻る
	/// </summary>
	public void toPrevMode()
	{
		// Going back is handled by the current step object's own toPrevMode, so nowGameObject_
		// must already have been set by changeMode.
		nowGameObject_.toPrevMode();
		// prevFont_ タップSE再生する
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	public void setReleaseResult(Hashtable statusTable, Hashtable potionTable)
	{
		changeMode (Mode.Result);

		var oldStatus = status_;
		// The parent DeckUseItem turns the server's status table into a new status. This is stored
		// so that later steps and the parameter view use the values after release.
		status_ = transform.parent.GetComponent<DeckUseItem>().setNewStatus(statusTable);
		var resultObj = resultObj_.GetComponent<DeckUseItem_result> ();
		resultObj.resultRelease (potionTable);
		setParamaterView(status_);
	}

	/// <summary>
	/// アイテム使用後のモードに設定する
	/// </summary>
	/// <param name="statusTable">Status table.</param>
	/// <param name="potionId">Potion identifier.</param>
	/// <param name="useAmount">Use amount.</param>
	/// <param name="addSkillExp">Add skill exp.</param>
	public void setResult(Hashtable statusTable, string potionId, int useAmount, int addSkillExp)
	{
		changeMode(Mode.Result);

		var oldStatus = status_;
		status_ = transform.parent.GetComponent<DeckUseItem>().setNewStatus(statusTable);
		var resultObj = resultObj_.GetComponent<DeckUseItem_result>();
		// Skill items show skill previews instead of refreshing the parameter text and gauges;
		// every other category refreshes them from the new status.
		if (selectingType_ == ConflateItemType.ItemType.SKILL) {
			resultObj.resultSkill(potionId, useAmount, addSkillExp, oldStatus, status_);
			skillVisible();
		} else {
			resultObj.result(potionId, useAmount, oldStatus, status_, selectingType_);
			setParamaterView(status_);
		}
	}

	/// <summary>
	/// スキルのプレビューを表示する
	/// </summary>
	public void skillVisible()
	{
		// The three preview rows are created once from the "skill2" prefab and stacked 36 units
		// apart under skillPos_ (y 0, -36, -72). Later calls only reactivate them.
		if(skillPreviews_ == null) {
			skillPreviews_ = new List<CharacterConflatePreviewSkill>();
			var prefab = SceneResources.load<GameObject>("skill2");
			for(int cnt = 0; cnt < 3; ++cnt) {
				var gameObj = (GameObject)Instantiate(prefab);
				gameObj.transform.parent = skillPos_;
				gameObj.transform.localPosition
					= Vector3.down * cnt * 36.0f;
				skillPreviews_.Add(gameObj.GetComponent<CharacterConflatePreviewSkill>());
				var expObj = gameObj.GetComponentInChildren<ExpObject>();
				if(expObj != null) {
					var popObj = expObj.GetComponent<PopUpObject>();
				}
			}	
			skillPos_.gameObject.active = true;
		} else {
			skillPos_.gameObject.SetActiveRecursively(true);
		}
		// Rows beyond the status's skill count are hidden, so with two skills only rows 0 and 1
		// show.
		for(int cnt = 0; cnt < 3; ++cnt) {
			if(cnt < status_.Skill.Length) {
				skillPreviews_[cnt].gameObject.SetActiveRecursively(true);
				skillPreviews_[cnt].setSkill(status_.Skill[cnt], status_.Grade);
			} else {
				skillPreviews_[cnt].gameObject.SetActiveRecursively(false);
			}
		}

		// The gauges are hidden while the previews are shown; skillInvisible reverses this.
		dopingGage.gameObject.SetActiveRecursively(false);

	}

	public void skillInvisible()
	{
		// The gauges are only turned back on when the previews were visible.
		if(skillPos_.gameObject.active) {
			skillPos_.gameObject.SetActiveRecursively(false);

			dopingGage.gameObject.SetActiveRecursively(true);
		}
	}

	private void setParamaterView(CharacterStatus status)
	{
		// Each value is shown as base plus added, so Atk 120 with AddAtk 30 reads "120(+30)".
		atkParam_.Text = string.Format("{0}(+{1})",status.Atk.ToString(),status.AddAtk.ToString());
		defParam_.Text = string.Format("{0}(+{1})",status.Def.ToString(),status.AddDef.ToString());
		intParam_.Text = string.Format("{0}(+{1})",status.Int.ToString(),status.AddInt.ToString());

		// この段階でのキャラクターの理想ステータスを取得する
		long cap = Singleton<CharacterLavelTableAccessor>.Instance.getAddCapStatus(status.Grade, status.Level);

		Debug.Log("cap = " + cap.ToString());
		Debug.Log("atk : " + string.Format("{0} / {1}", status.AddAtk, cap - status.Atk + status.AddAtk));
		Debug.Log("def : " + string.Format("{0} / {1}", status.AddDef, cap - status.Def + status.AddDef));
		Debug.Log("int : " + string.Format("{0} / {1}", status.AddInt, cap - status.Int + status.AddInt));

		// The gauge maximum is cap minus base plus added. For example, cap 200, Atk 120 and AddAtk
		// 30 give a maximum of 110, so the bar shows 30/110.
		dopingGage.setGage(dopingGage.atkGage_, status.AddAtk, cap - status.Atk + status.AddAtk);  
		dopingGage.setGage(dopingGage.defGage_, status.AddDef, cap - status.Def + status.AddDef);  
		dopingGage.setGage(dopingGage.intGage_, status.AddInt, cap - status.Int + status.AddInt);  
	}
}
