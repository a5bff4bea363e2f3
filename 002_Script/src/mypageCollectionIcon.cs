/*
 * Shows one collection item: init fills the name and icon from the item table, fills attribute and
 * stats for character items, and hides the stat popup. onSelect toggles that popup only for
 * character items, first closing other popups through the series detail found three parents up.
 */
using UnityEngine;

// マイページ>コレクション アイコン
public class mypageCollectionIcon : MonoBehaviour {
	public AsyncLoadSprite	itemIcon_g;
	public SpriteText		name_g;
	public UIButton			button_g;	// ON:非選択状態(非表示ウィンドウ) OFF:選択状態(表示ウィンドウ)
	public GameObject		popup_g;	// 表示ウィンドウ
	public SpriteText		atk_g;
	public SpriteText		def_g;
	public SpriteText		int_g;
	public PackedSprite		attribute_g;
	public PackedSprite		base_g;
	public PackedSprite		baseSmall_g;
	/// <summary>
	/// Set only for character items; stays false otherwise.
	/// </summary>
	private bool			enablePopup_;	// ポップアップしてるかのフラグ
	private string			itemId_;

	public void init( string itemId ) {
		itemId_ = itemId;
		name_g.Text = Singleton<ItemsTableAccessor>.Instance.getName( itemId );
		string iconName = Singleton<ItemsTableAccessor>.Instance.getIconName( itemId );
		ServiceLocator<mypageCollectionWork>.Instance.loadIcon( itemIcon_g, iconName );
		createPopup();
		popup_g.SetActiveRecursively( false );
	}
	private void createPopup() {
		ItemsTableAccessor ita = Singleton<ItemsTableAccessor>.Instance;
		string category = ita.getCategory( itemId_ );
		// For any other category the popup fields are left unset and enablePopup_ stays false.
		if( "character" == category ) {
			string paramId = Singleton<ItemsTableAccessor>.Instance.getParameterId( itemId_ );
			CharacterTableAccessor cta = Singleton<CharacterTableAccessor>.Instance;
			CharacterTableAccessor.AttributeType attribute = cta.getAttribute( paramId );
			// The attribute enum's integer value selects the animation frame.
			attribute_g.PlayAnim( attribute.GetHashCode() );
			atk_g.Text = cta.getAttack( paramId );
			def_g.Text = cta.getDefence( paramId );
			int_g.Text = cta.getIntel( paramId );
			enablePopup_ = true; // キャラの場合ポップアップが有効にする
		}
	}
	private void onSelect() {
		// Non-character items only close open popups when pressed.
		if( !enablePopup_ ) {
			DisablePopupAll();
			return;
		}

		// A closed popup opens after all popups are closed; pressing an open one just hides it.
		if( !popup_g.gameObject.active ) {
			DisablePopupAll();
			EnablePopup( true );
		} else {
			EnablePopup( false );
		}
	}
	public void EnablePopup( bool enable ){
		popup_g.SetActiveRecursively( enable );		
	}
	// アイテム詳細を含めたすべてのポップアップを非表示にする
	public void DisablePopupAll(){
		// すべてのポップアップを隠す
		Transform tm = transform.parent.parent.parent;
		mypageCollectionSeriesDetail seriesDetail = tm.GetComponent<mypageCollectionSeriesDetail>();
		seriesDetail.CloseRewardPopup();
	}
}
