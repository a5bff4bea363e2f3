/*
 * Base for the card preview panels. setPreview(fablic, mode) hides the panel for null; otherwise
 * it updates the remove button and calls the subclass's base-object overload before storing the
 * card. setPreviewTexture cancels a pending load before starting a new one, so an older callback
 * cannot overwrite the newer image. OnDestroy cancels any load still pending.
 */
using System;
using UnityEngine;


public abstract class CharacterConflatePreviewRoot : MonoBehaviour {

	public UIButton remove_ = null;

	public UIButton cancel_ = null;
	public SimpleSprite previewSprite_ = null;
	protected CharacterConflateFablic fablic_ = null;

	protected uint handle_;
	protected bool isLoading_ = false;

	public CharacterConflateFablic Fablic{
		get {
			return fablic_;
		}
		set {
			fablic_ = value;
		}
	}

	public void setPreview(CharacterConflateFablic fablicObj , DeckMode.Mode mode)
	{
		if(null == fablicObj)
		{
			// A null card hides the panel.
			gameObject.SetActiveRecursively(false);
			return;
		}
		changeRemove( fablicObj );
		setPreview(fablicObj.ParentBase , mode);
		// Stored after the abstract overload runs, so during that call fablic_ still holds the
		// previous card.
		fablic_ = fablicObj;
	}
	public abstract void setPreview(CharacterConflateBase baseObj , DeckMode.Mode mode);
	
	public virtual void setPreviewTexture(string assetName,string imageName)
	{
		AsyncAssetLoader loader = ServiceLocator<AsyncAssetLoader>.Instance;
		if(isLoading_)
		{
			loader.cancel<Texture2D>(handle_);
			isLoading_ = false;
		}
		isLoading_ = true;
			
		handle_ = ServiceLocator<AsyncAssetLoader>.Instance.load(assetName , imageName , string.Empty , delegate(Texture2D texture){
			isLoading_ = false;
			previewSprite_.renderer.material.mainTexture = texture;
		});
	}
	public void removeFablic()
	{
		fablic_.returnBase(false);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
		// Runs after returnBase so the button reflects the card's new, unplaced state.
		changeRemove(fablic_);
	}
	
	public virtual void changeRemove(CharacterConflateFablic fablic)
	{
		if(fablic.IsPost)
		{
			CharacterConflatePost post = fablic.PostObj;
			// Remove is offered only for a card placed on a non-leader slot of the base,
			// tactics-deck or equip-deck kind; every other case hides the button.
			if(! post.IsLeader && (
			   post.Type == PostType.CharacterConflateBase ||
			   post.Type == PostType.TacticsDeck ||
			   post.Type == PostType.EquipDeck)
			   )
			{
				if(null != remove_)
				{
					remove_.gameObject.active = true;
				}
				return;
			}
		}
		if(null != remove_)
		{
			remove_.gameObject.active = false;
		}
	}
	void OnDestroy()
	{
		if(isLoading_)
		{
			ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(handle_);
		}
	}
	
	public virtual void changeMode(DeckMode.Mode mode)
	{
	}

	/// <summary>
	///	取得済みのスキルレア度の表示を更新する
	/// </summary>
	public void updateSkillRarityView(){
		if(null!=fablic_)fablic_.updateSkillRarityView();
	}

	/// <summary>
	///	取得済みの装備の使用条件の表示を更新する
	/// </summary>
	public void updateEquipDisabledView(){
		if(null!=fablic_)fablic_.setEquipDisabledView(null);
	}

}
