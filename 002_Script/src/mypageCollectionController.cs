/*
 * Holds one collection source per type, created in Awake, and forwards load requests to the one
 * matching the requested CollectionType.
 */
using System.Collections.Generic;
using UnityEngine;

// マイページ>コレクション
public class mypageCollectionController : MonoBehaviour {
	private List<mypageCollectionBase>	list_;

	// 初期化
	void Awake() {
		// 各コレクション生成
		list_ = new List<mypageCollectionBase>();
		list_.Add( new mypageCollectionJewel() );
		list_.Add( new mypageCollectionArtifact() );
	}
	// クリア
	public void clear() {
		for( int i = 0; i < list_.Count; ++i ) {
			list_[ i ].clear() ;
		}
	}
	public void load( CollectionType collectionType, int category, int page, int seriesMax, mypageCollectionControllerCallback callback ) {
		// The enum's integer value indexes the list, so jewel must map to 0 and artifact to 1; any
		// type whose value is 2 or more is out of range.
		mypageCollectionBase sm = list_[ collectionType.GetHashCode() ];
		sm.load( category, page, seriesMax, callback );
	}
	public delegate void mypageCollectionControllerCallback( mypageCollectionBase collectionSeries );
}
