/*
 * One item cell in the series detail window. init stores the item and series data, keeps either
 * the small or the large background, shifts the amount label for jewels and loads the icon once.
 * The public update rewrites only the amount text after a reward changes the counts. Tapping the
 * cell opens the item detail window without a result callback.
 */
using System.Collections;

using UnityEngine;

public class mypageCollectionSeriesItem : MonoBehaviour {
  public AsyncLoadSprite	itemIcon_g;
  public SpriteText			amount_g;
  public UIButton			button_g;
  public PackedSprite		base_g;
  public PackedSprite		baseSmall_g;
  
  private int								no_;
  private CollectionType					itemType_;
  private mypageCollectionSeriesParam		seriesParam_;
  private mypageCollectionItemParam			param_;
  private string							rewardId_;

  public void init( mypageCollectionSeriesParam seriesParam, int no, CollectionType itemType, mypageCollectionItemParam param, string rewardId, bool isSmall ) {
    seriesParam_ = seriesParam;
    no_ = no;
    itemType_ = itemType;
    param_ = param;
    rewardId_ = rewardId;

    if ( isSmall ) {
      base_g.gameObject.active = false;
      itemIcon_g.gameObject.transform.localPosition = new Vector3( 0.0f, 0.0f, -0.2f );
    } else {
      baseSmall_g.gameObject.active = false;
    }

    // Jewel cells move the amount label 16 units right.
    if ( itemType_ == CollectionType.jewel ) {
      Vector3 pos = amount_g.gameObject.transform.localPosition;
      pos.x += 16.0f;
      amount_g.gameObject.transform.localPosition = pos;
    }

    update( true );
  }

  /// <summary>
  /// Type 0 shows the label followed by " x " and the page total from SeriesTotalNum. Other types
  /// show " x " and the item's own Num. The icon is loaded only when flg is true, which happens on
  /// init.
  /// </summary>
  private void update( bool flg ) {
    amount_g.Text = ( int )itemType_ == 0 ?
      Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_NUMBER_OF_POSSESSIONS" ) + " x " + param_.SeriesTotalNum.ToString() :
      " x " + param_.Num.ToString();
    if ( flg ) {
      mypageCollectionWork work = ServiceLocator< mypageCollectionWork >.Instance;
      string iconName = Singleton< ItemsTableAccessor >.Instance.getIconName( param_.ItemId );
      work.loadIcon( itemIcon_g, iconName );
    }
  }

  public void update() {
    update( false );
  }

  /// <summary>
  /// The hash carries the same keys as the series cell's hash plus the series id.
  /// </summary>
  private void onSelect() {
    ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
    Hashtable hash = new Hashtable() {
      { "ItemType" , itemType_ },
      { "Param" , param_ },
      { "RewardId" , rewardId_ },
      { "SeriesId" , seriesParam_.SeriesId },
    };

    ServiceLocator< WindowController >.Instance.create( "mypageCollectionSeriesItemDetail", "collectionReward", hash, true, false, false, null );
  }
}
