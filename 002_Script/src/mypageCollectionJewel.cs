/*
 * Loads one page of jewel series from the web API and turns each entry into a
 * mypageCollectionSeriesParam in list_.
 */
using System.Collections;

using UnityEngine;

public class mypageCollectionJewel : mypageCollectionBase {
  public mypageCollectionJewel() {
  }

  /// <summary>
  /// The request goes through the reliable RPC queue. A response without a "page" key leaves list_
  /// empty and never calls callback. A null callback is allowed.
  /// </summary>
  public override void load( int category, int page, int seriesMax, mypageCollectionController.mypageCollectionControllerCallback callback ) {
    list_.Clear();
    ServiceLocator< RpcQueue >.Instance.reliable(
      delegate(object sender) {
        WebApiClient webApi = (WebApiClient)sender;
        webApi.getJewelSeries( category, page, seriesMax, delegate( object result ) {
            Hashtable res = ( Hashtable )result;
            if ( res.ContainsKey( "page" ) ) {
              HashAccessor acc = new HashAccessor( res );
              this.NowPage = acc.getInt( "page" );
              this.MaxPage = acc.getInt( "pageMax" );
              this.setSeries( acc.getHash( "series" ) );
              if ( callback != null ) {
                callback( this );
              }
            }
          } );
      });
  }

  private void setSeries( Hashtable seriesListHash ) {
    list_.Clear();
    HashAccessor accessor = new HashAccessor( seriesListHash );
    
    // One param is made per key of the "series" table. Hashtable enumeration order is unspecified,
    // so list_ need not follow the server's order.
    foreach ( string seriesId in seriesListHash.Keys ) {
      Debug.Log( "seriedId: " + seriesId );
      Hashtable seriesHash = accessor.getHash( seriesId );
      mypageCollectionSeriesParam param = new mypageCollectionSeriesParam();
      param.setup( CollectionType.jewel, seriesId, seriesHash );
      list_.Add( param );
    }
  }
}
