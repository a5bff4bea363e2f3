/*
 * Handles the UI messages for a single pageboy sprite found among this object's children. In the
 * select state, category 0 messages set the sprite to full white, and a click also plays the click
 * sound. A click then switches to a wait state that ignores further messages until
 * activeObserver(true) reinstalls the select state.
 */
using System.Collections;
using UnityEngine;

public class LoginPageboyObserver : LoginObserver
{
	private delegate void Handler( string msg ,int v0, int v1, int v2, Hashtable hash );
	
	private GameObject sprite;
	private Handler state;
	
	// Use this for initialization
	void Start(){
		// init state
		this.state = new Handler( statePageboySelect );
		// The first SimpleSprite among the children is used; without one, sprite stays null and
		// the recolor handlers return early.
		SimpleSprite spPageboy = this.gameObject.GetComponentInChildren<SimpleSprite>();
		if( spPageboy ){
			sprite = spPageboy.gameObject;
			sprite.renderer.material.color = new Color( 1, 1, 1, 1 );
		}
	}
		
	// Update is called once per frame
	void Update(){}
	public override void handler( string msg ,int v0, int v1, int v2, Hashtable hash )
	{
		this.state( msg, v0, v1, v2, hash );
	}

	private void statePageboySelect( string msg, int v0, int v1, int v2, Hashtable hash )
	{
		if( v0 != 0 ){
			return;
		}

		switch( msg ){
		case "oncursor":
			onCursor();
			break;
			
		case "unfocus":
			onUnfocus();
			break;
			
		case "onclick":
			ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_click );
			onClick();
			// After one click the observer goes idle, so repeated clicks play no further sound.
			state = new Handler( stateWait );
			break;
		}
	}

	void stateWait( string msg, int v0, int v1, int v2, Hashtable hash ){}

	
	void onCursor() {
		if( this.sprite == null ){
			return;
		}
		sprite.renderer.material.color = new Color( 1, 1, 1, 1 );
	}
	
	void onUnfocus(){
		if( this.sprite == null ){
			return;
		}
		sprite.renderer.material.color = new Color( 1, 1, 1, 1 );
	}

	void onClick(){
		if( this.sprite == null ){
			return;
		}
		sprite.renderer.material.color = new Color( 1, 1, 1, 1 );
	}

	public void activeObserver( bool isActive )
	{
		// Both activating and deactivating reset the sprite to half gray.
		sprite.renderer.material.color = new Color( 0.5f, 0.5f, 0.5f, 1 );
		if( isActive ){
			this.state = new Handler( statePageboySelect );
		}else{
			this.state = new Handler( stateWait );
		};
	}
}
