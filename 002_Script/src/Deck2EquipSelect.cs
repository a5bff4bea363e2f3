/*
 * Drives the equipment action panel on the deck screen. The panel waits off to the left, slides in
 * when Open receives a plate, and slides back out on Close. Open stores the plate, deck mode,
 * submode and flag. SetEnterRemoveButtonState then uses them to decide whether the enter, swap and
 * remove buttons show and can be pressed, and the preview's protect callback re-runs that choice.
 * The protect, conflate, evolution and skill buttons are handed to the preview taken from
 * Deck2Back in Start. Every button handler forwards to Deck2Back unless a protect change is in
 * progress.
 */
using UnityEngine;
using System.Collections.Generic;

//===========================================================================
//【Deck2EquipSelect】
//装備アップリケーション制御(デッキ編成画面用)
//※UIコンテナ上に配置する
//===========================================================================
public class Deck2EquipSelect : MonoBehaviour {

	/// <summary>
	/// Horizontal parking offset. Start moves the panel this far left, Open adds it back and Close
	/// subtracts it again, so x alternates between -4096 and 0 as long as every shift goes through
	/// the isOpen_ guards.
	/// </summary>
	private const float ScreenOut_ = 4096.0f;

	public int resoMode_;

	// マスクオブジェクト
	public UIButton mask_g;
	// 決定ボタン
	public UIButton enter_g;
	// 装備交換ボタン
	public UIButton swap_g;
	// 拡張スキル ボタン
	public List<UIButton> extSkillButton_;
	// 装備合成ボタン
	public UIButton conflate_;
	// 装備進化ボタン
	public UIButton evolution_;
	// ｽｷﾙ継承ボタン
	public UIButton skillAccession_;
	//プロテクトすべきかのボタン
	public UIButton protect_g;
	//プロテクト解除するかのボタン
	public UIButton protectRelease_g;

	// 解除ボタン
	public UIButton remove_g;
	// 装備アイコン
	public SimpleSprite icon_g;

	/// <summary>
	/// Whatever the inspector assigns is replaced in Start by the preview held by Deck2Back, so
	/// this panel and the previous screen work on one preview object.
	/// </summary>
	public CharacterConflatePreview_Equip previewEquip_g;

	// 装備パラメータ
	public EquipStatusSprites parameterControll_;

	//装備画像のデフォルト
	private Texture				defaultTex_			= null;
	private Deck2Back			deckBack_			= null;
	private MessageTableAccessor msgTable_			= null;
	private CharacterConflateFablic fablic_			= null;
	//フラグ☆1つもないとする
	private Deck2Back.DECK_MODE		mode_			= Deck2Back.DECK_MODE.DECK_MODE_;
	private Deck2Back.DECK_SUB_MODE submode_		= Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_;
	/// <summary>
	/// Read only in the conflate-leaf-stock and sale/delivery branches, where 0 offers the enter
	/// button and any other value offers the remove button instead.
	/// </summary>
	private int modeFlag_;
	private bool isOpen_;

	//===========================================================================
	// ○取得関係
	//===========================================================================
	public CharacterConflateFablic GetSelectFablic(){return fablic_;}	

	public int ModeFlag{
		get { return modeFlag_;}
	}
	//オープンチェック
	public bool IsOpen(){return isOpen_;}

	//===========================================================================
	//【F】初期処理
	//===========================================================================
	void Start(){
		// Overwrites the whole local position with (0, 0, -16) before shifting, so the parked
		// position is (-4096, 0, -16) wherever the scene placed the panel.
		transform.localPosition = Vector3.forward*-16.0f;
		Vector3 pos	= transform.localPosition;
		pos.x -= ScreenOut_;
		transform.localPosition = pos;

		isOpen_ = false;

		//装備画像のデフォルト記録
		defaultTex_ = icon_g.gameObject.renderer.material.mainTexture;

		// The singleton must be ready here, because the next step reads its preview and every
		// handler below calls into it.
		deckBack_ = Deck2Back.Instance;

		//１つ前の画面からプレビューを受け取ってくる
		previewEquip_g = deckBack_.deckPreviewEquip_g;

		msgTable_ = Singleton<MessageTableAccessor>.Instance;

		//フュージョンプレートへの参照を初期化
		fablic_ = null;

		//コールバックの設定
		//保護／解除ボタンのコールバック設定
		protect_g.SetValueChangedDelegate((obj) => {
			// The protect buttons only tell the preview to act; the preview reports back through
			// the callback set below.
			previewEquip_g.protectCard();
		} );
		
		protectRelease_g.SetValueChangedDelegate((obj) => {
			previewEquip_g.protectReleaseCard();
		} );

		//保護／解除ボタンをプレビューに渡して初期化
		previewEquip_g.protect = protect_g;
		// With both buttons in the preview's hands, its protect-or-release callback reruns
		// SetEnterRemoveButtonState, because protection changes which equipment actions are
		// offered.
		previewEquip_g.protectRelease = protectRelease_g;

		//戻りコールバックをセットしておく
		previewEquip_g.setCallbackProtectOrRelease(() => {
			//プロテクトボタンの状態により、必要な装備系メニューが変わってくる
			SetEnterRemoveButtonState();
		} );

		//プロモード用のボタンの渡しを初期化
		previewEquip_g.conflate_ = conflate_;
		previewEquip_g.evolution_ = evolution_;
		previewEquip_g.skillAccession_ = skillAccession_;

		// 拡張スキルボタン初期化
		parameterControll_.setExtSkillButton( extSkillButton_ );

		// マスクのサイズを初期化
		mask_g.Setup(Screen.width * 2, Screen.height * 2);
		// Twice the screen size in both directions, so it covers the view wherever it sits; it
		// stays hidden until Open.
		mask_g.gameObject.active = false;		// 一旦非表示
	}
	
	//===========================================================================
	//【F】定期更新
	//===========================================================================
	void Update(){
	}

	//===========================================================================
	//【F】装備メニューを開く
	//===========================================================================
	//引数
	//fablic	装備プレート
	//mode		デッキモード
	public void Open( CharacterConflateFablic fablic,
					  Deck2Back.DECK_MODE mode,
					  Deck2Back.DECK_SUB_MODE submode,
					  int modeFlag = 0){

		// A null plate, or a second Open while already open, does nothing, which keeps the slide
		// offset from being added twice.
		if( fablic != null && !isOpen_ ){
			// 交換ボタンの初期化
			enter_g.gameObject.active = true;
			// Baseline before the mode rules run: enter is visible and pressable, while swap and
			// remove are hidden and disabled. A mode or submode with no matching branch in
			// SetEnterRemoveButtonState keeps exactly this.
			enter_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			swap_g.gameObject.active = false;
			swap_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			remove_g.gameObject.active = false;
			remove_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);

			// マスクボタン
			mask_g.gameObject.active = true;

			//プレートを記録しておく
			fablic_ = fablic;

			//デッキモードも記録しておく
			mode_ = mode;
			// The plate, mode, submode and flag must all be stored before
			// SetEnterRemoveButtonState runs, because it reads these fields instead of taking
			// parameters.
			submode_ = submode;

			//フラグを記録しておく
			modeFlag_ = modeFlag;
						
			//スライドイン
			Vector3 pos	= transform.localPosition;
			// Undoes Start's -4096 shift, bringing x back to 0.
			pos.x += ScreenOut_;
			transform.localPosition = pos;

			isOpen_ = true;

			//対象のプレートを情報を開いたのでＧＩ反応
			fablic.ParentBase.Deck.ClickCardFablic(fablic);

			//今の各状態によって、表に出てるメニューのボタンの状態を変更
			SetEnterRemoveButtonState();

			//情報文字表示位置を動かす
			EquipStatus	equip	= (EquipStatus)fablic.ParentBase.Status;
			if(equip != null && this.parameterControll_ != null){
				this.parameterControll_.setEquipStatusSprite(equip);
			}

			// 装備画像の表示
			SimpleSprite icon	= fablic.fowardSprite_;
			if(icon != null){
				// Shows the plate's front texture at 120 by 160. The Vector3 values convert to
				// Vector2 by dropping z, giving (0,160) and (120,160). Close puts back the texture
				// captured in Start at 75 by 75.
				this.icon_g.gameObject.renderer.material.mainTexture = icon.gameObject.renderer.material.mainTexture;
				Vector2		start	= new Vector3(0, 160.0f);
				Vector2		end		= new Vector3(120.0f, 160.0f);
				this.icon_g.Setup(120.0f, 160.0f, start, end);
			}
		}
	}

	//===========================================================================
	//【F】装備メニューを閉じる
	//===========================================================================
	public void Close(){
		if(isOpen_ == true){
			//スライドアウト
			Vector3 pos	= transform.localPosition;
			pos.x -= ScreenOut_;
			transform.localPosition = pos;

			isOpen_ =false;

			//装備画像を戻す
			this.icon_g.gameObject.renderer.material.mainTexture = defaultTex_;
			Vector2		start	= new Vector3(0, 75.0f);
			Vector2		end		= new Vector3(75.0f, 75.0f);
			this.icon_g.Setup(75.0f, 75.0f, start, end);

			// With the plate cleared, SetEnterRemoveButtonState must not run until the next Open,
			// since most of its branches call methods on the plate.
			fablic_ = null;
			// マスクボタン
			mask_g.gameObject.active = false;
		}
	}

	//=========================================================================
	//入手グループからだと編成にいれる決定と、そのまま消滅出来てしまいますので、
	//特定の場合には、決定を出さない。消滅ボタンも消す等をやってるメソッド
	private void SetEnterRemoveButtonState(){
		// The first argument of SetEnterButtonState shows swap instead of enter, and the second
		// enables it; SetRemoveButtonState takes visibility, then enablement. Example: ATK mode
		// with SELECT_BASE shows swap, pressable only if canDragCard() is true, plus an enabled
		// remove button.
		switch(mode_){
		case Deck2Back.DECK_MODE.DECK_MODE_ATK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF:
		case Deck2Back.DECK_MODE.DECK_MODE_QST:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE){
				this.SetEnterButtonState(true, fablic_.canDragCard());
				this.SetRemoveButtonState(true, true);
			}
			// Any other submode in these three modes leaves the buttons as they were.
			break;

		case Deck2Back.DECK_MODE.DECK_MODE_ATK_EQUIP_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_DEF_EQUIP_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_QST_EQUIP_STOCK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_BASE){
				this.SetEnterButtonState(true, fablic_.canDragCard());
				this.SetRemoveButtonState(true, true);
			}else if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				// While browsing stock, enter is shown instead of swap and remove is hidden; enter
				// still depends on canDragCard().
				this.SetEnterButtonState(false, fablic_.canDragCard());
				this.SetRemoveButtonState(false, false);
			}
			break;

		case Deck2Back.DECK_MODE.DECK_MODE_DIRECT_EQUIP_STOCK:
			this.SetEnterButtonState(false, false);
			this.SetRemoveButtonState(false, false);
			break;

		//合成ベースは、ベースにすら重ねられない
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE:
			// Only the leaf-selection submode is handled here: enter stays visible but disabled,
			// while remove is offered.
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_LEAF){
				this.SetEnterButtonState(false, false);
				this.SetRemoveButtonState(true, true);
			}
			break;
		//合成リーフはリーフの入手グループに、１つしか表示出来ない物なので
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_ONE_STOCK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				// Enter is enabled only for a leaf the plate accepts; remove is never offered in
				// this mode.
				if(fablic_.canEquipConflateLeaf()){
					this.SetEnterButtonState(false, true);
				}else{
					this.SetEnterButtonState(false, false);
				}
				this.SetRemoveButtonState(false, false);
			}
			break;
		//合成リーフは、リーフの入手グループ２つ目なので
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_CONFLATE_LEAF_STOCK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				if(fablic_.canEquipConflateLeaf()){
					// Example: a usable leaf with modeFlag_ 0 gets an enabled enter button and no
					// remove. With modeFlag_ 1, enter is disabled and an enabled remove button
					// appears. An unusable leaf gets neither.
					if(modeFlag_ == 0){
						this.SetEnterButtonState(false, true);
						this.SetRemoveButtonState(false, false);
					}else{
						this.SetEnterButtonState(false, false);
						this.SetRemoveButtonState(true, true);
					}
				}else{
					this.SetEnterButtonState(false, false);
					this.SetRemoveButtonState(false, false);
				}
			}
			break;

		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_EVOLUTION_LEAF_STOCK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				// Same shape as the single-leaf stock, but gated by canEquipEvolutionLeaf().
				if(fablic_.canEquipEvolutionLeaf()){
					this.SetEnterButtonState(false, true);
				}else{
					this.SetEnterButtonState(false, false);
				}
				this.SetRemoveButtonState(false, false);
			}
			break;

		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_LOOK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				this.SetEnterButtonState(false, false);
				this.SetRemoveButtonState(false, false);
			}
			break;
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_SALE_STOCK:
		case Deck2Back.DECK_MODE.DECK_MODE_EQUIP_DELIVERY_STOCK:
			if(submode_ == Deck2Back.DECK_SUB_MODE.DECK_SUB_MODE_SELECT_STOCK){
				// Same flag rule as the conflate leaf stock, gated by canEquipSale() for both sale
				// and delivery.
				if(fablic_.canEquipSale()){
					if(modeFlag_ == 0){
						this.SetEnterButtonState(false, true);
						this.SetRemoveButtonState(false, false);
					}else{
						this.SetEnterButtonState(false, false);
						this.SetRemoveButtonState(true, true);
					}
				}else{
					this.SetEnterButtonState(false, false);
					this.SetRemoveButtonState(false, false);
				}
			}
			break;
		// Reached before any Open, or when a caller passes DECK_MODE_.
		case Deck2Back.DECK_MODE.DECK_MODE_:
			this.SetEnterButtonState(false, false);
			this.SetRemoveButtonState(false, false);
			break;
		}
	}
	//===========================================================================
	//【F】決定ボタンの表示状態設定
	//===========================================================================
	//引数
	//swap	切替フラグ		true:交換ボタン表示	false:決定ボタン表示
	//valid	有効フラグ
	private void SetEnterButtonState(bool swap, bool valid){
		// Exactly one of enter and swap is active afterwards, and the hidden one is also set to
		// DISABLE so it cannot fire.
		if(swap){
			enter_g.gameObject.active = false;
			enter_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			swap_g.gameObject.active = true;
			if(valid){
				swap_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}else{
				swap_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}
		}
		else{
			enter_g.gameObject.active = true;
			if(valid){
				enter_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}else{
				enter_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}
			swap_g.gameObject.active = false;
			swap_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
	}

	//===========================================================================
	//【F】外すボタンの表示状態設定
	//===========================================================================
	//引数
	//visible	表示フラグ
	//valid		有効フラグ
	private void SetRemoveButtonState(bool visible, bool valid){
		// A hidden remove button is always left disabled; valid matters only when the button is
		// visible.
		if(visible){
			remove_g.gameObject.active = true;
			if(valid){
				remove_g.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			}else{
				remove_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
			}
		}
		else{
			remove_g.gameObject.active = false;
			remove_g.SetControlState(UIButton.CONTROL_STATE.DISABLE);
		}
	}








	///===========================================================================
	///【F】メニュー閉じる
	///===========================================================================
	public void onClose(){

		// Each handler below first checks the preview's IsChangingProtect and drops the input
		// while a protect change is in progress; otherwise it forwards to Deck2Back.
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onClose();
		}
	}

	///===========================================================================
	///【F】決定
	///===========================================================================
	public void onSelectEnter(){

		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onSelectEnter();
		}
	}

	///===========================================================================
	///【F】外す
	///===========================================================================
	public void onStockRemove(){

		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onStockRemove();
		}
	}

	///===========================================================================
	///【F】装備解説を開く
	///===========================================================================
	public void onSkill1(){
		// onSkill1 to onSkill6 map to zero-based skill indices 0 to 5.
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(0);
		}
	}
	public void onSkill2(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(1);
		}
	}
	public void onSkill3(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(2);
		}
	}
	public void onSkill4(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(3);
		}
	}
	public void onSkill5(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(4);
		}
	}
	public void onSkill6(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEquipDetailSkill(5);
		}
	}
	
	//===========================================================================
	//【F】合成
	//===========================================================================
	public void onConflate(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onConflate(Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_EQUIPMENT);
		}
	}

	//===========================================================================
	//【F】進化
	//===========================================================================
	public void onEvolution(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onEvolution(Deck2Back.DECK_CONFLATE_MODE.DECK_CONFLATE_MODE_EQUIPMENT);
		}
	}

	//===========================================================================
	//【F】ｽｷﾙ継承
	//===========================================================================
	public void onSkillAccession(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onSkillAccession();
		}
	}

	//===========================================================================
	//【F】アイテム一覧ボタン
	//===========================================================================
	public void onItem(){
		if( !previewEquip_g.IsChangingProtect ){
			deckBack_.onItem();
		}
	}
}
