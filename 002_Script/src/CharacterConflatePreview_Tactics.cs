/*
 * Shows a tactics card preview in the deck screen and manages its buttons. setPreview fills the
 * status sprites and loads the card texture. changeRemove adds a remove-all button on top of the
 * base remove logic. returnAllTacticses sends every card on the panel's tactics posts back, then
 * reruns changeRemove so the buttons match the emptied panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterConflatePreview_Tactics : CharacterConflatePreviewRoot {
	public TacticsStatusSprite sprites_;
	TacticsTableAccessor tacticsTable_;
	public UIButton removeAll_;
	public DeckPostPanelAttack atkPanel;

	void Awake(){
		// Set in Awake, so setPreview must not run before this component is awake.
		tacticsTable_ = Singleton<TacticsTableAccessor>.Instance;
	}

	public override void setPreview(CharacterConflateBase baseObj ,DeckMode.Mode deckMode) {
		// Non-tactics bases are ignored, and the preview stays as it was.
		if ( baseObj.type != BaseType.Tactics ) {
			return;
		}
		// Cancel is hidden in Make and Sale modes and shown in every other mode.
		cancel_.gameObject.active = !(deckMode == DeckMode.Mode.Make);

		if(deckMode == DeckMode.Mode.Sale){
			cancel_.gameObject.active = false;
		}

		sprites_.setTacticsStatusSprite((TacticsStatus)baseObj.Status ,tacticsTable_);
		
		string imageUrl = tacticsTable_.getImage(baseObj.Status.Id);
		string assetUrl = AssetPathConverter.convertUnity3dUrl(imageUrl);
		
		// The atlas name is the raw image path with "_01" appended, while the asset URL is the
		// converted path.
		string atlasName = imageUrl + "_01";
		
		setPreviewTexture(assetUrl ,atlasName);
	}

	public override void changeRemove(CharacterConflateFablic fablicObj) {
		base.changeRemove(fablicObj);

		// Remove-all appears only when the single remove button is showing and the parent panel
		// holds more than one tactics post.
		if(remove_.gameObject.active && fablicObj.PostObj.transform.parent.GetComponent<DeckPostPanel>().TacticsPosts_.Count > 1){
			removeAll_.gameObject.SetActiveRecursively(true);
		}else{
			removeAll_.gameObject.SetActiveRecursively(false);
		}
	}

	public void returnAllTacticses(){
		DeckPostPanel deckPostPanel = fablic_.PostObj.transform.parent.GetComponent<DeckPostPanel>();
		foreach( CharacterConflatePost post in deckPostPanel.TacticsPosts_ ) {
			// The loop runs over a copy, so it is unaffected if returnBase removes entries from
			// the post's own list.
			List<CharacterConflateFablic> fablicList = new List<CharacterConflateFablic>(post.PostCharacterList);
			foreach( CharacterConflateFablic fablic in fablicList ) {
				fablic.returnBase(false);
			}
		}
		changeRemove(fablic_);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
	}
}
