/*
 * Popup that shows one reward item's name and icon, and hands back the hash it was opened with
 * when closed.
 */
using System.Collections;

using UnityEngine;

public class mypageCollectionReward : WindowBase {
  public SpriteText			name_g;
  public SpriteText			amount_g;
  public AsyncLoadSprite	itemIcon_g;

  private Hashtable	hash_;
  private string	itemId_;
  private int		receive_;
  
  public mypageCollectionReward() {
  }

  /// <summary>
  /// The parameter hash must hold a string "ItemId" and a boxed int "Receive". Receive is stored,
  /// but update hides the amount label.
  /// </summary>
  public override bool setup( WindowController.WindowParameter parameter ) {
    ServiceLocator< SoundPlayer >.Instance.sePlay( "se001" );
    hash_ = parameter.hash;
    itemId_ = ( string )hash_[ "ItemId" ];
    receive_ = ( int )hash_[ "Receive" ];
    
    update();

    SetupSp();

    return true;
  }
  
  
  /// <summary>
  /// The close button is created with the method name "onClose" and placed at (0, -65), slightly in
  /// front of the window at z -0.1.
  /// </summary>
  private void SetupSp()
  {
    // 閉じるボタン
    GameObject go = GlobalButton.CreateNonLayoutCloseButton
    (
      transform,
      this,
      "onClose"
    );
    
    Transform tf = go.transform;
    tf.localPosition = new Vector3( 0,-65,-.1f );
  }

  private void update() {
    name_g.Text = Singleton< ItemsTableAccessor >.Instance.getName( itemId_ );
    amount_g.gameObject.active = false;
    string iconName = Singleton< ItemsTableAccessor >.Instance.getIconName( itemId_ );
    mypageCollectionWork work = ServiceLocator< mypageCollectionWork >.Instance;
    work.loadIcon( itemIcon_g, iconName );
  }
  
  private void onClose() {
    result_.id = WindowController.WindowResultId.close;
    result_.hash = hash_;
    closeWindow();
  }

  private void closeWindow() {
    StartCoroutine( "close", 0.0f );
  }
}
