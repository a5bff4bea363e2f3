/*
 * Switches a deck screen among a character preview root, a tactics preview root and an optional
 * equip preview root, keeping at most one of them current in nowPreview_. The current root
 * receives the previewed card, deck-mode changes and drag-and-drop removals. The card and mode are
 * still stored while no root is selected, which is the state after Awake, but they reach a root
 * only once a change method has picked one.
 */
using UnityEngine;

public class DeckPreview : MonoBehaviour {
	public	CharacterConflatePreviewRoot				characterPreview_ ;
	public	CharacterConflatePreviewRoot				tacticsPreview_ ;
	public	CharacterConflatePreviewRoot				equipPreview_ ;

	/// <summary>
	/// Root that is currently shown and receives forwarded calls; null after Awake until a change
	/// method selects one.
	/// </summary>
	private	CharacterConflatePreviewRoot				nowPreview_ ;
    private	DeckMode.Mode								deckMode_ ;

	private	CharacterConflateBase						previewObj_ ;

    /// <summary>
    /// デッキのモード
    /// </summary>
    public DeckMode.Mode NowDeckMode
    {
        get
        {
            return deckMode_;
        }
        set
        {
            // Skipping an unchanged mode keeps changeMode from running again on the current root
            // for the same value.
            if (deckMode_ == value)
            {
                return;
            }

            deckMode_ = value;

            if (nowPreview_ != null)
            {
                nowPreview_.changeMode(deckMode_);
            }
        }
    }

	/// <summary>
	/// プレビュー用のカード情報
	/// </summary>
	public CharacterConflateBase PreViewObj {
		get {
			return previewObj_ ;
		}
	}

	/// <summary>
	/// 現在のプレビュー表示
	/// </summary>
	public CharacterConflatePreviewRoot NowPreviewRoot {
		get {
			return nowPreview_ ;
		}
	}

	void Awake(){
		nowPreview_ = null ;
        deckMode_ = DeckMode.Mode.None;
	}
	void Start () {
		// Only the tactics and equip roots are hidden here, and equipPreview_ may be unassigned;
		// the character root keeps the active state it already had.
		tacticsPreview_.gameObject.SetActiveRecursively( false ) ;
		if( null != equipPreview_ ){
			equipPreview_.gameObject.SetActiveRecursively( false ) ;
		}
	}

	/// <summary>
	/// プレビュー表示セット
	/// </summary>
	public void setPreview( CharacterConflateFablic fablicObj, DeckMode.Mode deckMode ){
		// The fablic's ParentBase is stored, so PreViewObj holds a base object whichever overload
		// was used.
		previewObj_ = fablicObj.ParentBase ;

		// Setting the mode first sends any change through changeMode before the root receives the
		// new card with that same mode.
		NowDeckMode = deckMode;

		if( null != nowPreview_ ){
			nowPreview_.setPreview( fablicObj, deckMode ) ;
		}
	}

	/// <summary>
	/// プレビュー表示セット(CharacterConflateBase)
	/// </summary>
	public void setPreview( CharacterConflateBase baseObj, DeckMode.Mode deckMode ){
		previewObj_ = baseObj ;

		NowDeckMode = deckMode;

		if( null != nowPreview_ ){
			nowPreview_.setPreview( baseObj, deckMode ) ;
		}
	}
	/// <summary>
	/// D&D中の処理
	/// </summary>
	public void dragDropCard( CharacterConflateFablic fablic ){
		if( null != nowPreview_ ){
			nowPreview_.changeRemove( fablic ) ;
		}
	}

    /// <summary>
    /// キャラクター
    /// </summary>
    public bool changeCharacter()
    {
        // Returns false and leaves the views as they are when this root is already current.
        // Otherwise it activates this root, hides the other two and refreshes the skill rarity and
        // equip-disabled displays on it. changeTactics and changeEquip follow the same pattern.
        if ( nowPreview_ == characterPreview_ )
        {
            return false;
        }

		nowPreview_ = characterPreview_ ;
		characterPreview_.gameObject.SetActiveRecursively( true ) ;
		tacticsPreview_.gameObject.SetActiveRecursively( false ) ;
		if( null != equipPreview_ ){
			equipPreview_.gameObject.SetActiveRecursively( false ) ;
		}

		if( null != nowPreview_ ){
			nowPreview_.updateSkillRarityView() ;
			nowPreview_.updateEquipDisabledView() ;
		}

        return true ;
    }

    /// <summary>
    /// 師匠
    /// </summary>
    public bool changeTactics()
    {
        if ( nowPreview_ == tacticsPreview_ )
        {
            return false;
        }

		nowPreview_ = tacticsPreview_ ;
		characterPreview_.gameObject.SetActiveRecursively( false ) ;
		tacticsPreview_.gameObject.SetActiveRecursively( true ) ;
		if( null != equipPreview_ ){
			equipPreview_.gameObject.SetActiveRecursively( false ) ;
		}

		if( null != nowPreview_ ){
			nowPreview_.updateSkillRarityView() ;
			nowPreview_.updateEquipDisabledView() ;
		}

        return true ;
    }

	/// <summary>
	/// キャラ表示
	/// </summary>
	public bool isCharacterMode{
		get{
			return characterPreview_ == nowPreview_ ;
		}
	}

	/// <summary>
	/// 師匠表示
	/// </summary>
	public bool isTacticsMode{
		get{
			return tacticsPreview_ == nowPreview_ ;
		}
	}

	/// <summary>
	/// 装備スキル表示
	/// </summary>
	public bool isEquipMode{
		get{
			return equipPreview_ == nowPreview_ ;
		}
	}
	public bool changeEquip(){
		if( nowPreview_ == equipPreview_ ){
			return false;
		}
		
		// When equipPreview_ is unassigned, nowPreview_ becomes null here and the refresh below is
		// skipped.
		nowPreview_ = equipPreview_ ;
		characterPreview_.gameObject.SetActiveRecursively( false ) ;
		tacticsPreview_.gameObject.SetActiveRecursively( false ) ;
		if( null != equipPreview_ ){
			equipPreview_.gameObject.SetActiveRecursively( true ) ;
		}

		if( null != nowPreview_ ){
			nowPreview_.updateSkillRarityView() ;
			nowPreview_.updateEquipDisabledView() ;
		}
		
		return true ;
	}
}
