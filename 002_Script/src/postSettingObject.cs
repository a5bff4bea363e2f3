/*
 * Sets up a post marker made of a root sprite and four child sprites. Each init method chooses
 * animations for the children it uses, destroys the rest, tints all sprites with the given colour
 * and then rescales. init covers deck types, initConflate the conflate modes, and initSale,
 * initMove and setTacticsSettingDeck fixed labels. setScale flattens the root and counter-scales
 * the children so that their own shape is kept.
 */
using UnityEngine;

public class postSettingObject : MonoBehaviour
{
	public PackedSprite deckType_;
	public PackedSprite deckCount_;
	public PackedSprite postType_;
	public PackedSprite politicPostType_;

	/// <summary>
	/// type_str picks the deckType_ animation, deckCount_s is the child to destroy, and postType
	/// plays postCount. For example, AttackDeck with deckCount 2 and postCount 3 makes deckCount_
	/// play 2, deckType_ play "attack" and postType_ play 3, and destroys politicPostType_.
	/// </summary>
	public void init (DeckType type, int deckCount, int postCount, Color color)
	{
		string type_str = string.Empty;
		PackedSprite postType = null;
		PackedSprite deckCount_s = null;

		switch (type) {
		case DeckType.AttackDeck:
			type_str = "attack";
			postType = postType_;
			deckCount_s = politicPostType_;
			deckCount_.PlayAnim (deckCount);
			break;

		case DeckType.DefenceDeck:
			type_str = "defence";
			postType = postType_;
			deckCount_s = politicPostType_;
			Destroy (deckCount_.gameObject);
			break;

		case DeckType.PoliticDeck:
			type_str = "politic";
			deckCount_s = postType_;
			// For PoliticDeck the roles swap: postType_ is destroyed and politicPostType_ shows
			// the post, or "navy" with no post number when deckCount equals navyDeckNumber_g.
			if (deckCount == DeckMake.navyDeckNumber_g)	// 海軍チェック
			{
				postType = null;
				politicPostType_.PlayAnim( "navy" );
				Destroy (deckCount_.gameObject);
			} else
			{
				postType = politicPostType_;
				deckCount_.PlayAnim (deckCount);
			}
			break;
		
		case DeckType.QuestDeck:
			type_str = "quest";
			postType = postType_;
			deckCount_s = politicPostType_;
			Destroy (deckCount_.gameObject);
			break;

		case DeckType.BigWarDeck:
			// deckCount 0 or 1 picks front or back; any other value leaves type_str empty, so the
			// length check returns after deckCount_ is destroyed and before tint or scale.
			if( deckCount == 0 )
			{
				type_str = "strategy_front";
			} else
			if( deckCount == 1 )
			{
				type_str = "strategy_back";
			}
			postType = postType_;
			deckCount_s = politicPostType_;
			Destroy (deckCount_.gameObject);
			break;

		case DeckType.SiegeDeck:
			if( deckCount == 0 )
			{
				type_str = "siege_atk";
				postType_.PlayAnim( "siegeAtk" );
			} else
			if( deckCount == 1 )
			{
				type_str = "siege_def";
				postType_.PlayAnim( "siegeDef" );
			}
			postType = null;
			deckCount_s = politicPostType_;
			Destroy (deckCount_.gameObject);
			break;

		// Unknown deck types return before any child is changed or destroyed.
		default:
			return;
		}

		if (type_str.Length == 0) {
			return;
		}

		deckType_.PlayAnim (type_str);
		Destroy (deckCount_s.gameObject);

		if (postType != null) {
			postType.PlayAnim (postCount);
		}

		setColor (color);
		setScale ();
	}

	public void initConflate (PostType postType, DeckMode.Mode mode, Color color)
	{
		// The count and politic children are destroyed first, so an unmatched post type or mode
		// returns with only those removed and with no tint or scale.
		Destroy (deckCount_.gameObject);
		Destroy (politicPostType_.gameObject);

		switch (postType) {
		case PostType.CharacterConflateBase:
			postType_.PlayAnim ("root");
			break;
		case PostType.CharacterConflateLeaf:
			postType_.PlayAnim ("leaf");
			break;
		case PostType.EquipConflateLeaf:
			postType_.PlayAnim ("leaf");
			break;
		default:
			return;
		}

		switch (mode) {
		case DeckMode.Mode.Conflate:
			deckType_.PlayAnim ("conflate");
			break;
		case DeckMode.Mode.EquipConflate:
			deckType_.PlayAnim ("conflateEquip");
			break;
		case DeckMode.Mode.Conflate_Evolution:
			deckType_.PlayAnim ("evolution");
			break;
		// Conflate_Reincarnation uses the same "evolution" animation as Conflate_Evolution.
		case DeckMode.Mode.Conflate_Reincarnation:
			deckType_.PlayAnim ("evolution");
			break;
		case DeckMode.Mode.Conflate_Skill:
			deckType_.PlayAnim ("skill");
			break;
		default:
			return;
		}

		setColor (color);
		setScale ();
	}

	/**
	 * 売却/合体/進化/超進化のポスト作成
	 * @param : isSale 売却か
	 * @param : マスクの色
	 */
	public void initSale(bool isSale, Color color)
	{
		// Only the root and postType_ remain, so setScale has just that one child to
		// counter-scale.
		Destroy (deckCount_.gameObject);
		Destroy (politicPostType_.gameObject);
		Destroy (deckType_.gameObject);

		if (isSale == true) {
			postType_.PlayAnim ("sale");
		} else {
			postType_.PlayAnim ("delivery");
		}

		setColor (color);
		setScale ();
	}

	/**
	 *　交換のポスト作成
	 */
	public void initMove(Color color)
	{
		// Same layout as initSale, with postType_ fixed to "move".
		Destroy (deckCount_.gameObject);
		Destroy (politicPostType_.gameObject);
		Destroy (deckType_.gameObject);

		postType_.PlayAnim ("move");
		

		setColor (color);
		setScale ();
	}

	/// <summary>
	/// The collider size is in local units, so after setScale its world size follows the root
	/// scale; under the default layout, for example, 130x170 becomes 117x110.5.
	/// </summary>
	public void setTacticsSettingDeck(Color color)
	{
		Destroy (deckCount_.gameObject);
		Destroy (politicPostType_.gameObject);
		Destroy (deckType_.gameObject);
		
		postType_.PlayAnim ("setDeck");
		
		setColor (color);
		gameObject.AddComponent<BoxCollider>();
		((BoxCollider)collider).size = new Vector3(130f, 170f, 10f);
		setScale ();
	}

	/// <summary>
	/// GetComponentsInChildren also returns the root's own PackedSprite, so the root is tinted
	/// twice and every child once.
	/// </summary>
	private void setColor( Color color )
	{
		GetComponent<PackedSprite>().SetColor( color );
		foreach( PackedSprite sprite in this.transform.GetComponentsInChildren<PackedSprite>() ){
			sprite.SetColor(color);
		}
	}
	

	/// <summary>
	/// The root becomes 1x0.65 for the Low layout and 0.9x0.65 otherwise. Each child is multiplied
	/// by the inverse, so its size on screen stays the same; under Low a child's y scale of 1
	/// becomes about 1.54, and 1.54 times 0.65 gives 1.
	/// </summary>
	private void setScale ()
	{
		float mainScaleX = 1f;
		float mainScaleY = 1f;
		
		switch (ServiceLocator<Configs>.Instance.Layout) {
		case Configs.LayoutType.Low:
			mainScaleX = 1f;
			mainScaleY = 0.65f;
			break;
		default:
			mainScaleX = 0.9f;
			mainScaleY = 0.65f;
			break;
		}

		Vector3 scale = this.gameObject.transform.localScale;
		scale.x = mainScaleX;
		scale.y = mainScaleY;
		this.gameObject.transform.localScale = scale;
		
		float scaleX = 1.0f / mainScaleX;
		float scaleY = 1.0f / mainScaleY;
		GameObject gameObj;
		Vector3 pos;
		
		if (deckType_ != null) {
			gameObj = deckType_.gameObject;
			scale = gameObj.transform.localScale;
			scale.x *= scaleX;
			scale.y *= scaleY;
			gameObj.transform.localScale = scale;
			
			pos = gameObj.transform.localPosition;
			// Each child's y position is then fixed: deckType_ at 30, deckCount_ at -50, and both
			// post sprites at -10.
			pos.y = 30;
			gameObj.transform.localPosition = pos;
		}
		
		if (deckCount_ != null) {
			gameObj = deckCount_.gameObject;
			scale = gameObj.transform.localScale;
			scale.x *= scaleX;
			scale.y *= scaleY;
			gameObj.transform.localScale = scale;
			
			pos = gameObj.transform.localPosition;
			pos.y = -50;
			gameObj.transform.localPosition = pos;
		}
		
		if (postType_ != null) {
			gameObj = postType_.gameObject;
			scale = gameObj.transform.localScale;
			scale.x *= scaleX;
			scale.y *= scaleY;
			gameObj.transform.localScale = scale;
			
			pos = gameObj.transform.localPosition;
			pos.y = -10;
			gameObj.transform.localPosition = pos;
		}
		
		if (politicPostType_ != null) {
			gameObj = politicPostType_.gameObject;
			scale = gameObj.transform.localScale;
			scale.x *= scaleX;
			scale.y *= scaleY;
			gameObj.transform.localScale = scale;
			
			pos = gameObj.transform.localPosition;
			pos.y = -10;
			gameObj.transform.localPosition = pos;
		}
	}

}
