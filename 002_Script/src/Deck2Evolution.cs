/*
 * Lays out the evolution confirmation screen around a root plate and an optional leaf plate. Open
 * slides offsetCC_g in, records the plates' rotations and clears them, and moves the shared
 * DeckConflateCommon parts after saving their positions. It then raises the mask and sets
 * openmaskon_. The first Update that finds conflateEvo_g active moves the evolution parts once and
 * lowers the mask. Close undoes all of this from the saved values, skipping the evolution parts
 * when that Update never ran.
 */
using UnityEngine;

//===========================================================================
//【Deck2Evolution】
//進化メニュー制御
//※UIコンテナ上に配置する
//===========================================================================
public class Deck2Evolution : MonoBehaviour {

	/// <summary>
	/// Added by Open and subtracted by Start and Close.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	public GameObject offsetCC_g;

	// 決定関連
	public DeckConflate_Evo conflateEvo_g;

	// 共通パーツ
	public DeckConflateCommon conflateCommon_g;

	// マスクオブジェクト
	public UIButton maskObj_;

	//進化バックのﾎﾟｲﾝﾀ
	public Deck2EvolutionBack evolutionBack_;

	// 固定プレート
	public GameObject rootCardPos_;

	// 素材プレート
	public GameObject leafCardPos_;

	//ルートプレート
	private CharacterConflateFablic	conflateRootFablic_	= null;
	//ルート回転記憶用
	private	Quaternion rootLocalRot_;
	
	//リーフプレート
	private CharacterConflateFablic conflateLeafFablic_ = null;
	//リーフ回転記憶用
	private	Quaternion rootLeafRot_;

	//機能記録用
	private bool start_ = false;
	/// <summary>
	/// True from Open until the one-time layout in Update; Close reads it to tell whether the
	/// evolution parts were moved.
	/// </summary>
	private bool openmaskon_ = false;
	//座標記憶用
	private Vector3 conflateEvoReturnPos_;
	/// <summary>
	/// Saved by Update together with conflateEvo_g's world position, so Close can restore both
	/// exactly.
	/// </summary>
	private Vector3 conflateDecisionReturnPos_;

	private Vector3 conflateCommonReturnPos_;
	private Vector3 conflateCommonCancelReturnPos_;
	private Vector3 conflateCommonMoneyReturnPos_;
	/// <summary>
	/// Saved by Open before it moves the shared parts; Close always restores all four.
	/// </summary>
	private Vector3 conflateCommonItemReturnPos_;

	//===========================================================================
	//【F】初期処理
	//===========================================================================
	void Start(){
		//退避開始
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		// 固定プレート
		rootCardPos_ = evolutionBack_.rootCardPos_;
		// 素材プレート
		leafCardPos_ = evolutionBack_.leafCardPos_;

		start_ =false;
		openmaskon_ = false;
		maskObj_.Setup(Screen.width * 2, Screen.height * 2);
		maskObj_.gameObject.active = false;

	}
	//===========================================================================
	//【F】定期更新
	//===========================================================================
	void Update(){
		// The layout waits for conflateEvo_g to become active, so it may run several frames after
		// Open; clearing openmaskon_ makes it run only once per Open.
		if(openmaskon_ == true && conflateEvo_g.gameObject.active == true){
			//ForwardにいるSkipButtonオブジェクトを少し下げる
			Vector3 pos	= maskObj_.transform.localPosition;
			pos.z = 0.0f;
			maskObj_.transform.localPosition = pos;
			openmaskon_ = false;

			//超必死合成メニューを退避させる
			conflateEvoReturnPos_ = conflateEvo_g.transform.position;
			// Offset (50, 0, -20) from this object's world position.
			conflateEvo_g.transform.position = gameObject.transform.position + Vector3.right*50.0f + Vector3.back*20.0f;
			//固定プレート
			conflateEvo_g.rootPost.transform.position = rootCardPos_.gameObject.transform.position + Vector3.forward*2.5f;
			//素材プレート
			conflateEvo_g.leafPost.transform.position = leafCardPos_.gameObject.transform.position + Vector3.forward*2.5f;
			
			//「超必死合成」画像非表示
			conflateEvo_g.evoFont_.gameObject.active = false;
			//「超必死合成」画像移動
			pos	= conflateEvo_g.success_.gameObject.transform.localPosition;
			// These are relative moves of 35 and 20. Close reverses them by adding the same
			// amounts, so each run here must be matched by exactly one Close.
			pos.x -= 35.0f;
			pos.y -= 20.0f;
			conflateEvo_g.success_.gameObject.transform.localPosition = pos;
			//操作説明画像上移動
			pos	= conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;
			pos.x -= 35.0f;
			pos.y -= 20.0f;
			conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = pos;

			//ｱｲﾃﾑ射出ボタン
			pos = conflateEvo_g.itemButton_.gameObject.transform.localPosition;
			// Example: with resoMode_ 0 the item button drops 18 units, otherwise 28. Close raises
			// it by the amount chosen from resoMode_ at that time, so the value must stay
			// unchanged while the screen is open.
			if(evolutionBack_.resoMode_ == 0){	//640x480以下
				pos.y	-= 18;
			}else{
				pos.y	-= 28;
			}
			conflateEvo_g.itemButton_.gameObject.transform.localPosition = pos;

			//超必死合成ボタン
			conflateDecisionReturnPos_ = conflateEvo_g.conflateDecision_.transform.localPosition;
			// Unlike the item button, this button is restored from its saved absolute position, so
			// the offsets here need no mirror in Close.
			pos = conflateEvo_g.conflateDecision_.transform.localPosition;
			if(evolutionBack_.resoMode_ == 0){	//640x480以下
				pos.x	-= 225;
				pos.y	-= 105;
			}else{
				pos.x	-= 225;
				pos.y	-= 170;
			}
			conflateEvo_g.conflateDecision_.transform.localPosition = pos;


		}
	}
	//データをセットしてＳＴＡＲＴさせます
	//複層化まではさせない仕様なので、表示切替で処理しております
	//===========================================================================
	//【F】超必死合成の獲得フレーム表示中の画像を切り替える
	//===========================================================================
	//引数
	//rootFablic	ﾍﾞｰｽ装備
	//leafFablic	補助装備
	public void Open( CharacterConflateFablic rootFablic,
					  CharacterConflateFablic leafFablic){
		//スライドイン
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x += ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		conflateRootFablic_ = rootFablic;
		// The rotation is saved before it is cleared, so Close can restore it.
		rootLocalRot_ = conflateRootFablic_.transform.localRotation;
		conflateRootFablic_.transform.localRotation = Quaternion.identity;

		if(leafFablic != null){
			conflateLeafFablic_ = leafFablic;
			rootLeafRot_ = conflateLeafFablic_.transform.localRotation;
			conflateLeafFablic_.transform.localRotation = Quaternion.identity;

		}else{
			// With no leaf, Close skips the leaf rotation restore because the reference is null.
			conflateLeafFablic_ = null;
			rootLeafRot_ = Quaternion.identity;
		}

		conflateCommonReturnPos_ = conflateCommon_g.gameObject.transform.position;
		// Offset (0, -30, -12) from offsetCC_g's world position.
		conflateCommon_g.gameObject.transform.position =  offsetCC_g.transform.position + Vector3.down*30.0f + Vector3.back*12.0f;

		//「ザ、宝箱」の表示位置
		conflateCommonItemReturnPos_ = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		pos = conflateCommon_g.itemSelect_.gameObject.transform.localPosition;
		// Fixed at local (0, 50) regardless of resolution; z is kept.
		pos.x	= 0;
		pos.y	= 50;	//not resolution レベルアップの表示位置から
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = pos;

		conflateCommonCancelReturnPos_ = conflateCommon_g.caneclButton.gameObject.transform.localPosition;
		conflateCommonMoneyReturnPos_ = conflateCommon_g.moneyObj.gameObject.transform.localPosition;
		if(evolutionBack_.resoMode_ == 0){	//640x480以下
			// Both layouts set z to 0. resoMode_ 0 puts the cancel button at y -50 and the money
			// display at y -40; any other value uses -60 and -80.
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right*350.0f + Vector3.down*50.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down*40.0f;
		}else{
			conflateCommon_g.caneclButton.gameObject.transform.localPosition = Vector3.right*350.0f + Vector3.down*60.0f;
			conflateCommon_g.moneyObj.gameObject.transform.localPosition = Vector3.down*80.0f;
		}

		//次に、TouchMaskを前に持ってきます
		//SkokButtonは、ForwardにいるMaskに包含されている
		maskObj_.gameObject.active = true;

		pos	= maskObj_.transform.localPosition;
		// Setting z to -25 brings the mask forward until Update or MaskOff sets it back to 0.
		pos.z = -25.0f;
		maskObj_.transform.localPosition = pos;
		openmaskon_ = true;

		start_ = true;
	}

	//===========================================================================
	//【F】超必死合成の獲得フレームを閉じる
	//===========================================================================
	public void Close(){
		//退避開始
		Vector3 pos = offsetCC_g.transform.localPosition;
		pos.x -= ScreenOut_;
		offsetCC_g.transform.localPosition = pos;

		start_ =false;

		//設定された物を返す
		if(conflateRootFablic_ != null){
			// Only plates still held get their saved rotation back; a root cleared by
			// RemoveRootFablic keeps its identity rotation.
			conflateRootFablic_.transform.localRotation = rootLocalRot_;
			conflateRootFablic_ = null;
		}
		if(conflateLeafFablic_ != null){
			conflateLeafFablic_.transform.localRotation = rootLeafRot_;
			conflateLeafFablic_ = null;
		}
		// Clearing the flag here also stops a later Update from applying the layout after the
		// screen has closed.
		if(openmaskon_ == true){
			// Update never applied the layout, so there is nothing to put back.
			openmaskon_ = false;
		}else{
			//座標返す
			conflateEvo_g.transform.position = conflateEvoReturnPos_;
		
			//「超必死合成」画像戻す
			conflateEvo_g.evoFont_.gameObject.active = true;
			pos	= conflateEvo_g.success_.gameObject.transform.localPosition;
			pos.x	+= 35.0f;
			pos.y +=20.0f;
			conflateEvo_g.success_.gameObject.transform.localPosition = pos;
		
			//操作説明画像下移動
			pos	= conflateEvo_g.oddsSprite_.gameObject.transform.localPosition;
			pos.x += 35.0f;
			pos.y +=20.0f;
			conflateEvo_g.oddsSprite_.gameObject.transform.localPosition = pos;
		
			//ｱｲﾃﾑ射出ボタン
			pos = conflateEvo_g.itemButton_.gameObject.transform.localPosition;
			if(evolutionBack_.resoMode_ == 0){	//640x480以下
				pos.y	+= 18;
			}else{
				pos.y	+= 28;
			}
			conflateEvo_g.itemButton_.gameObject.transform.localPosition = pos;
		
			//超必死合成ボタン
			conflateEvo_g.conflateDecision_.transform.localPosition = conflateDecisionReturnPos_;
		}

		// Every Open saves these four positions, so they are restored unconditionally.
		conflateCommon_g.gameObject.transform.position = conflateCommonReturnPos_;
		conflateCommon_g.caneclButton.gameObject.transform.localPosition = conflateCommonCancelReturnPos_;
		conflateCommon_g.moneyObj.gameObject.transform.localPosition = conflateCommonMoneyReturnPos_;
		conflateCommon_g.itemSelect_.gameObject.transform.localPosition = conflateCommonItemReturnPos_;

		//TouchMaskを戻す
		//その都度設定を切り替えているのは、ユーザー操作があったかの判定が必要な物は、その時上に持ってきたい為です
		maskObj_.gameObject.active = false;
	}

	
	//===========================================================================
	//【F】マスクの返却
	//===========================================================================
	public UIButton GetSkipButton(){
		// Returns the mask button itself; MaskOn and MaskOff change only its z, not its active
		// state.
		return maskObj_;
	}

	//=========================================================================
	public void MaskOn(){
		// Uses the same z of -25 as Open; the mask's active state is left unchanged.
		Vector3 pos	= maskObj_.transform.localPosition;
		pos.z = -25.0f;
		maskObj_.transform.localPosition = pos;
	}

	//=========================================================================
	public void MaskOff(){
		Vector3 pos	= maskObj_.transform.localPosition;
		pos.z = 0.0f;
		maskObj_.transform.localPosition = pos;
	}

	//===========================================================================
	//【F】ルート指摘
	//===========================================================================
	public void SetRootFablic( CharacterConflateFablic fablic ){
		// Sets a plate only when none is held, and clears its rotation without saving it, so Close
		// restores whatever rotation the latest Open recorded.
		if( conflateRootFablic_ == null ){
			conflateRootFablic_ = fablic;
			conflateRootFablic_.transform.localRotation = Quaternion.identity;
		}
	}

	//===========================================================================
	//【F】ルート消去
	//===========================================================================
	public void RemoveRootFablic(){
		// Drops the reference without restoring the rotation, so a later Close leaves that plate
		// as it is.
		if(conflateRootFablic_ != null){
			conflateRootFablic_ = null;
		}
	}
}
