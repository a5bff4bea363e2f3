using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tap area of the login screens: a col_w x col_h pixel rectangle hanging down-right from the
/// object's screen position. While ready it tells its observers (the list, and every LoginObserver
/// on this object and above it) "oncursor", "unfocus" and "onclick", with category and id.
/// </summary>
public class LoginCollideRect : MonoBehaviour
{
	public float col_w = 100.0f;
	public float col_h = 100.0f;
	public int category = 0;
	public int id = 0;
	public Camera targetCamera = null;
	public List<LoginObserver> observers = new List<LoginObserver>();

	private bool bReady_ = true;
	private bool bCursor_ = false;

	public void setReady( bool isReady )
	{
		bReady_ = isReady;
		bCursor_ = false;
	}

	void Update()
	{
		if( !bReady_ ) {
			return;
		}
		if( null == targetCamera ) {
			targetCamera = Camera.main;
			if( null == targetCamera ) {
				return;
			}
		}
		Vector3 origin = targetCamera.WorldToScreenPoint( transform.position );
		Vector3 pos = Input.mousePosition;
		bool inside = origin.x <= pos.x && pos.x <= origin.x + col_w && origin.y - col_h <= pos.y && pos.y <= origin.y;

		if( inside != bCursor_ ) {
			bCursor_ = inside;
			send( inside ? "oncursor" : "unfocus" );
		}
		if( inside && Input.GetMouseButtonUp( 0 ) ) {
			send( "onclick" );
		}
	}

	private void send( string msg )
	{
		List<LoginObserver> targets = new List<LoginObserver>( observers );
		for( Transform t = transform; null != t; t = t.parent ) {
			foreach( LoginObserver observer in t.GetComponents<LoginObserver>() ) {
				if( !targets.Contains( observer ) ) {
					targets.Add( observer );
				}
			}
		}
		foreach( LoginObserver observer in targets ) {
			observer.handler( msg, category, id, 0, new Hashtable() );
		}
	}
}
