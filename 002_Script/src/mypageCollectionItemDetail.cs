/*
 * A window with no setup work; onClose reports a close result and starts the "close" coroutine
 * with zero delay.
 */
using UnityEngine;

public class mypageCollectionItemDetail : WindowBase {
  public mypageCollectionItemDetail() {
  }

  public override bool setup( WindowController.WindowParameter parameter ) {
    return true;
  }

  private void onClose() {
    result_.id = WindowController.WindowResultId.close;
    closeWindow();
  }

  private void closeWindow() {
    StartCoroutine( "close", 0.0f );
  }
}
