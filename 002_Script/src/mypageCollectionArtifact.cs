/*
 * Requests a page of artifact series through the RPC queue; when the reply carries a "page" key it
 * stores the page numbers, rebuilds list_ from the "series" hash and passes itself to the
 * callback.
 */
using System.Collections;
using UnityEngine;

// マイページ>アーティファクトコレクション
public class mypageCollectionArtifact : mypageCollectionBase {
	// リクエスト
	public override void load( int category, int page, int seriesMax, mypageCollectionController.mypageCollectionControllerCallback callback ) {
		list_.Clear() ;
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			WebApiClient webApiClient = (WebApiClient)sender;
			webApiClient.getArtifactSeries( category, page, seriesMax, delegate( object result) {
				Hashtable hash = ((Hashtable)result);
				// A reply without "page" leaves list_ empty, since it was cleared above, and never
				// calls the callback.
				if( hash.ContainsKey( "page" ) ) {
					HashAccessor ac = new HashAccessor( hash );
					NowPage = ac.getInt( "page" );
					MaxPage = ac.getInt( "pageMax" );
					setSeries( ac.getHash( "series" ) );
					if( callback != null ) {
						callback( this );
					}
				}
			});
		} ) ;
	}

	private void setSeries( Hashtable seriesListHash ) {
		list_.Clear() ;
		HashAccessor seriesList = new HashAccessor( seriesListHash );
		// Series follow Hashtable key order, which is not specified, so the list order may differ
		// from the server's.
		foreach( string seriesId in seriesListHash.Keys ) {
			Debug.Log( "seriedId: " + seriesId );
			Hashtable seriesHash = seriesList.getHash( seriesId );
			mypageCollectionSeriesParam param = new mypageCollectionSeriesParam();
			param.setup( CollectionType.artifact, seriesId, seriesHash );
			list_.Add( param );
		}
	}
}
