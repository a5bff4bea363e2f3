/*
 * Drives one series cell on the collection page. setup either shows the cell as an empty slot or
 * fills it through initInfo from a mypageCollectionSeriesParam and the shared mypageCollectionWork
 * service. Tapping the cell opens the series detail window, and an ok result from it comes back
 * through rewardCallback. The reward button claims directly through execReward instead. Both paths
 * replace param_ with the object param_.reward returns, advance the reward id and redraw the
 * labels.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageCollectionItem : MonoBehaviour {
  public AsyncLoadSprite	itemIcon_g;
  public SpriteText			name_g;
  public SpriteText			possessionText_g;
  public SpriteText			possession_g;
  public SpriteText			retriveText_g;
  public SpriteText			retrive_g;
  public UIButton			selectButton_g;
  public GameObject			rewardButton_g;
  public PackedSprite		body_g;
  public GameObject			info_g;

  private bool					isReward_ = false;
  private int					no_;
  private CollectionType		itemType_;
  private bool					isEmpty_;

  private mypageCollectionSeriesParam	param_;
  private string							rewardId_ = String.Empty;

  /// <summary>
  /// Empty slots skip initInfo, so their labels, reward id and icon are never filled. Animation
  /// frame 1 marks an empty slot and frame 0 a filled one.
  /// </summary>
  public void setup( int no, mypageCollectionSeriesParam param, CollectionType itemType, bool isEmpty ) {
    no_ = no;
    itemType_ = itemType;
    isEmpty_ = isEmpty;
    param_ = param;
    if ( isEmpty ) {
      info_g.SetActiveRecursively( false );
      body_g.PlayAnim(1);
    } else {
      initInfo();
      body_g.PlayAnim(0);
    }
  }

  private void initInfo() {
    mypageCollectionWork work = ServiceLocator< mypageCollectionWork >.Instance;
    name_g.Text = work.getSeriesName( itemType_, param_.SeriesId );

    if ( param_.PayableCount > 0 ) {
      possessionText_g.Text = Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_PAYABLE" );
      possession_g.Text = param_.PayableCount.ToString() + " " + Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_COUNT" );
    } else {
      possessionText_g.Text = "    " + Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_NOT_PAYABLE" );
      possession_g.Text = String.Empty;
    }
    
    retrive_g.Text = param_.RecieveCount.ToString() + " " + Singleton< MessageTableAccessor >.Instance.getMessage( "MYPAGE_MSG_COUNT" );

    // This only hides the button. Only rewardCallback shows it again, once PayableCount is above
    // zero.
    if ( param_.PayableCount == 0 ) {
      rewardButton_g.active = false;
    }

    // The first-reward id is used until at least one reward has been received. After that, the
    // series' regular reward id takes over.
    if ( param_.RecieveCount == 0 ) {
      rewardId_ = work.getSeriesRewardFirst( itemType_, param_.SeriesId );
    } else {
      rewardId_ = work.getSeriesReward( itemType_, param_.SeriesId );
    }

    // アイコン
    ArrayList itemIds = work.getSeriesItems( itemType_, param_.SeriesId );
    string iconName;
    // The series icon is its first item's icon, so a series with no items makes this index throw.
    iconName = Singleton< ItemsTableAccessor >.Instance.getIconName( ( string )itemIds[ 0 ] );
    ServiceLocator< mypageCollectionWork >.Instance.loadIcon( itemIcon_g, iconName );
  }

  private void onSelected() {
    ServiceLocator< SoundPlayer >.Instance.sePlay( "se005" );
    Hashtable hash = new Hashtable() {
      { "ItemType" , itemType_ },
      { "Param" , param_ },
      { "RewardId" , rewardId_ },
    };
    
    ServiceLocator< WindowController >.Instance.create( "mypageCollectionSeriesDetail", "collectionSeriesDetail", hash, true, false, false,
      new WindowController.WindowResultCallback( callbackSeriesDetail ) );
  }

  /// <summary>
  /// The detail window returns ok only after a reward was claimed in it. changeRewardId leaves an
  /// id that already ends in "2" unchanged, so calling it after rewardCallback has already switched
  /// the id does nothing.
  /// </summary>
  private void callbackSeriesDetail( WindowController.WindowResult result ) {
    if ( result.id == WindowController.WindowResultId.ok ) {
      rewardCallback( result.hash );
      changeRewardId();
      initInfo();
    }
  }
  
  private void onReward() {
    ServiceLocator< mypageCollectionWork >.Instance.execReward( itemType_, param_.SeriesId, new mypageCollectionWork.mypageCollectionCallback( rewardCallback ) );
    rewardButton_g.active = false;
  }
  
  /// <summary>
  /// A null result is ignored. Otherwise "Payable" and "Receive" must hold boxed ints, and param_
  /// is replaced by the object param_.reward returns.
  /// </summary>
  private void rewardCallback( Hashtable result ) {
    if ( result == null ) {
      return;
    }
    int payable = ( int )result[ "Payable" ];
    int receive = ( int )result[ "Receive" ];
    
    param_ = param_.reward( payable, receive );
    changeRewardId();
    initInfo();

    if ( param_.PayableCount == 0 ) {
      rewardButton_g.active = false;
    } else {
      rewardButton_g.active = true;
    }
  }
  
  /// <summary>
  /// Turns a trailing "1" into "2", so "abc1" becomes "abc2". Any other id is left as it is.
  /// </summary>
  private void changeRewardId() {
    if ( rewardId_.EndsWith( "1" ) ) {
      rewardId_ = rewardId_.Remove( rewardId_.Length - 1, 1 );
      rewardId_ += "2";
    }
  }

  /// <summary>
  /// Blanks the cell: clears the loaded icon, zeroes its sprite size and pixel rectangle so nothing
  /// is drawn, and hides the name, the counts and the select button.
  /// </summary>
  public void cancel() {
    itemIcon_g.clear();
    
    SimpleSprite sp = itemIcon_g.GetComponent< SimpleSprite >();
    sp.width = sp.height = 0;
    sp.pixelDimensions = sp.lowerLeftPixel = Vector2.zero;
    
    name_g.gameObject.active = false;
    possession_g.gameObject.active = false;
    retrive_g.gameObject.active = false;
    selectButton_g.gameObject.active = false;
  }  
}
