/*
 * Shows the reincarnation screen over an existing conflate screen by temporarily moving parts of
 * conflateEvo_g and conflateCommon_g and restoring them on Close. Open brings the centre anchor on
 * screen, stores the card fabrics with their rotations, moves conflateCommon_g's parts and sets
 * openmaskon_. Update then waits until conflateEvo_g is active, moves its parts once, and clears
 * the flag. Close restores the rotations and every saved position, and undoes Update's moves only
 * if Update actually ran, which it tells from openmaskon_ still being set. Positions and shifts
 * depend on evolutionBack_.resoMode_ being 0 or not, and Open and Close must alternate.
 */
using UnityEngine;

public class Deck2Reincarnation : MonoBehaviour
{
	private const float ScreenOut_ = 4096;

	public GameObject offsetCC_g;			// [センタ上*]の位置

	public DeckConflate_Reincar conflateEvo_g;					// 強化（進化）設定
	public DeckConflateCommon conflateCommon_g;					// 通常強化設定

	public UIButton maskObj_;			// 予約マスク
	public Deck2ReincarnationBack evolutionBack_;	// 進化バック
	public GameObject rootCardPos_;		// ベースカード位置
	public GameObject leafCardPos_;		// 素材カード位置

	CharacterConflateFablic conflateRootFablic_;	// 強化時に使用されるベースカード
	Quaternion rootLocalRot_;						// ファブリックの表示
	CharacterConflateFablic conflateLeafFablic_;	// 強化時に使用される素材カード
	Quaternion rootLeafRot_;						// ファブリックの表示

	bool start_;		// 初期化
	bool openmaskon_;	// ボタン予約

	Vector3 conflateEvoReturnPos_;		// conflateEvo_g の戻し座標
	Vector3 conflateDecisionReturnPos_;	// conflateEvo_g.conflateDecision_ の戻し座標
	Vector3 conflateCommonReturnPos_;	// conflateCommon_g の戻し座標
	Vector3 conflateCommonCancelReturnPos_;	// conflateCommon_g.caneclButton の戻し座標
	Vector3 conflateCommonMoneyReturnPos_;	// conflateCommon_g.moneyObj の戻し座標
	Vector3 conflateCommonItemReturnPos_;	// conflateCommon_g.itemSelect_ の戻し座標

	// Use this for initialization
	void Start ()
	{
		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		// The card positions set in the inspector are replaced by the ones held by evolutionBack_.
		rootCardPos_ = evolutionBack_.rootCardPos_;
		leafCardPos_ = evolutionBack_.leafCardPos_;

		start_ = false;
		openmaskon_ = false;
		maskObj_.Setup(Screen.width * 2, Screen.height * 2);
		maskObj_.gameObject.active = false;
	}

	// Update is called once per frame
	void Update ()
	{
		// Runs once per Open: the flag is cleared below, so a conflateEvo_g that stays active is
		// not shifted again.
		if (openmaskon_ && conflateEvo_g.gameObject.active == true)
		{
			// Open raised the mask to z -25; once the layout is applied it drops back to 0,
			// matching MaskOff.
			Vector3 pos = maskObj_.transform.localPosition;
			pos.z = 0;
			maskObj_.transform.localPosition = pos;
			openmaskon_ = false;

			// Saved before the move so Close can put conflateEvo_g back exactly.
			conflateEvoReturnPos_ = conflateEvo_g.transform.position;
			conflateEvo_g.transform.position = this.gameObject.transform.position + Vector3.right*50 + Vector3.back*20;

			conflateEvo_g.rootPost.transform.position = rootCardPos_.gameObject.transform.position + Vector3.forward*2.5f;	// CharacterConflateFablicの標準オフセットが-2.0fのため下にする。
			conflateEvo_g.leafPost.transform.position = leafCardPos_.gameObject.transform.position + Vector3.forward*2.5f;	// CharacterConflateFablicの標準オフセットが-2.0fのため下にする。

			conflateEvo_g.evoFont_.gameObject.active = false;

			// These -35/-20 shifts are relative, so Close reverses them with +35/+20 rather than a
			// saved value.
			pos = conflateEvo_g.success_.gameObject.transform.localPosition;	pos.x -= 35; pos.y -= 20;	conflateEvo_g.success_.gameObject.transform.localPosition = pos;
			pos = conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;	pos.x -= 35; pos.y -= 20;	conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = pos;
			
			// The item button drops 18 at resolution mode 0 and 28 otherwise; Close adds the same
			// amount back using resoMode_ at that time.
			pos = conflateEvo_g.itemButton_.gameObject.transform.localPosition;	if (evolutionBack_.resoMode_ == 0) { pos.y -= 18;	} else { pos.y -= 28;	} conflateEvo_g.itemButton_.gameObject.transform.localPosition = pos;

			// Unlike the relative shifts, the decision button's original spot is saved and
			// restored as a whole.
			conflateDecisionReturnPos_ = conflateEvo_g.conflateDecision_.transform.localPosition;

			pos = conflateEvo_g.conflateDecision_.transform.localPosition;
			if (evolutionBack_.resoMode_ == 0) { pos.x -= 225;	pos.y -= 105; } else { pos.x -= 225;	pos.y -= 170; }
			conflateEvo_g.conflateDecision_.transform.localPosition = pos;
		}

	}

	// 開く
	public void Open(CharacterConflateFablic rootFablic, CharacterConflateFablic leafFablic)
	{
		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_g.transform.localPosition = pos;
		
		// conflateRootFablic_ 設定
		conflateRootFablic_ = rootFablic;
		// Rotation is saved before being reset to identity so Close can give the fabric back as it
		// came.
		rootLocalRot_ = conflateRootFablic_.transform.localRotation;
		conflateRootFablic_.transform.localRotation = Quaternion.identity;

		// conflateLeafFablic_ 設定
		if (leafFablic != null)
		{
			conflateLeafFablic_ = leafFablic;
			rootLeafRot_ = conflateLeafFablic_.transform.localRotation;
			conflateLeafFablic_.transform.localRotation = Quaternion.identity;
		}
		else
		{
			conflateLeafFablic_ = null;
			// With no leaf fabric the rotation is just cleared; Close skips the leaf restore
			// because the reference is null.
			rootLeafRot_ = Quaternion.identity;
		}

		// conflateCommon_g の配置
		conflateCommonReturnPos_ = conflateCommon_g.gameObject.transform.position;
		conflateCommon_g.gameObject.transform.position = offsetCC_g.transform.position + Vector3.down * 30 + Vector3.back*12;

		conflateCommonItemReturnPos_ = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		pos = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		pos.x = 0; pos.y = 50;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = pos;

		conflateCommonCancelReturnPos_ = conflateCommon_g.caneclButton.gameObject.transform.localPosition;
		conflateCommonMoneyReturnPos_ = conflateCommon_g.moneyObj.gameObject.transform.localPosition;
		if (evolutionBack_.resoMode_ == 0)
		{
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right * 350 + Vector3.down * 50;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down * 40;
		}
		else
		{
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right * 350 + Vector3.down * 60;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down * 80;
		}

		// マスクボタンを出現させ、手前に出す
		maskObj_.gameObject.active = true;
		pos = maskObj_.transform.localPosition;
		pos.z = -25;
		maskObj_.transform.localPosition = pos;
		// Defers the conflateEvo_g layout to Update, because conflateEvo_g may not be active yet
		// when Open is called.
		openmaskon_ = true;

		start_ = true;
	}

	// 閉じる
	public void Close()
	{
		// 各基本オフセットの設定
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		start_ = false;

		// conflateRootFablic_ 設定
		if (conflateRootFablic_ != null)
		{
			conflateRootFablic_.transform.localRotation = rootLocalRot_;
			conflateRootFablic_ = null;
		}

		// conflateLeafFablic_ 設定
		if (conflateLeafFablic_ != null)
		{
			conflateLeafFablic_.transform.localRotation = rootLeafRot_;
			conflateLeafFablic_ = null;
		}

		// A flag still set means Update never moved conflateEvo_g, so only the conflateCommon_g
		// parts need restoring.
		if (openmaskon_)
		{
			// Update never applied the layout, so there is nothing to put back.
			openmaskon_ = false;
		}
		else
		{
			// conflateEvo_g の戻し座標
			conflateEvo_g.transform.position = conflateEvoReturnPos_;

			conflateEvo_g.evoFont_.gameObject.active = true;
			pos = conflateEvo_g.success_.gameObject.transform.localPosition;	pos.x += 35; pos.y += 20;	conflateEvo_g.success_.gameObject.transform.localPosition = pos;
			pos = conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;	pos.x += 35; pos.y += 20;	conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = pos;
		
			pos = conflateEvo_g.itemButton_.gameObject.transform.localPosition;	if (evolutionBack_.resoMode_ == 0) { pos.y += 18;	} else { pos.y += 28;	} conflateEvo_g.itemButton_.gameObject.transform.localPosition = pos;

			conflateEvo_g.conflateDecision_.transform.localPosition = conflateDecisionReturnPos_;
		}

		// conflateCommon_g の戻し座標
		conflateCommon_g.gameObject.transform.position = conflateCommonReturnPos_;
		conflateCommon_g.caneclButton.gameObject.transform.localPosition = conflateCommonCancelReturnPos_;
		conflateCommon_g.moneyObj.gameObject.transform.localPosition = conflateCommonMoneyReturnPos_;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = conflateCommonItemReturnPos_;

		maskObj_.gameObject.active = false;
	}

	/// <summary>
	/// Gets the skip button.
	/// </summary>
	/// <returns>The skip button.</returns>
	public UIButton GetSkipButton()
	{
		// The same mask button that Open shows and that MaskOn and MaskOff move in depth.
		return maskObj_;
	}

	// マスクボタンを手前に出す
	public void MaskOn()
	{
		Vector3 pos = maskObj_.transform.localPosition;
		pos.z = -25;
		maskObj_.transform.localPosition = pos;
	}

	// マスクボタンをもどす
	public void MaskOff()
	{
		Vector3 pos = maskObj_.transform.localPosition;
		pos.z = 0;
		maskObj_.transform.localPosition = pos;
	}

	public void SetRootFablic(CharacterConflateFablic fablic)
	{
		// Only takes a fabric when none is held, and does not save its rotation, so Close restores
		// rootLocalRot_ from the last Open.
		if (conflateRootFablic_ == null)
		{
			conflateRootFablic_ = fablic;
			conflateRootFablic_.transform.localRotation = Quaternion.identity;
		}
	}

	public void RemoveRootFablic()
	{
		if (conflateRootFablic_!= null)
		{
			// Clears the reference without restoring rotation, so a later Close leaves this
			// fabric's rotation as it is.
			conflateRootFablic_ = null;
		}
	}
}
