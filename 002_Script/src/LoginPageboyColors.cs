/*
 * Drives the pageboy color picker, with one Card per PageboyColorN child of this object. UI
 * messages reach handler and are forwarded to the current state. Cursor and focus messages recolor
 * a card, and a click selects a new color, registers its texture with LoginEnvironment and
 * forwards "changecolor" to the observers. setActive shows only as many cards as the current
 * navigator has colors and fills their textures asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LoginPageboyColors : LoginObserver
{
	private delegate void Handler( string msg ,int v0, int v1, int v2, Hashtable hash );

	private LoginEnvironment env;

	private class Card
	{
		public bool bActive;
		public GameObject colorObj;
		private GameObject sprite;
		private GameObject frame;

		/// <summary>
		/// Unselected cards are dimmed to half gray. The cursor and selected colors are both full
		/// white, so hover and selection look the same.
		/// </summary>
		public static Color defaultColor = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		public static Color onCursorColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		public static Color selectingColor = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		public Card( GameObject colorObj, bool bSelecting )
		{
			this.colorObj = colorObj;
			// With no object the card keeps a null sprite, so isExistSprite reports false and the
			// callers skip it.
			if( colorObj == null ){
				LoginDebug.LogWarning( "colorObj is nothing !" );
				return;
			}
			this.sprite = getSprite( "PageboySprite" ).gameObject;
			this.frame = getSprite( "Frame" ).gameObject;
			this.setSpriteColor( bSelecting ? selectingColor : defaultColor );
		}

		private SimpleSprite getSprite( string name )
		{
			GameObject spriteObject = this.colorObj.transform.FindChild( name ).gameObject;
			if( spriteObject == null ){
				return null;
			}
			SimpleSprite sp = spriteObject.GetComponent<SimpleSprite>();
			if( sp == null ){
				LoginDebug.LogWarning( "SimpleSplite in obj is nothing !" );
			}
			return sp;
		}
		
		public void setSpriteColor( Color color )
		{
			this.sprite.renderer.material.color = color;
			this.frame.renderer.material.color = color;
		}

		public bool isExistSprite()
		{
			return ( this.sprite != null );
		}

		public void setActive( bool isActive )
		{
			this.bActive = isActive;
			// The sprite and frame objects are toggled, not the card's root object.
			this.sprite.active = this.bActive;
			this.frame.active = this.bActive;
		}

		public void setTexture( Texture tex )
		{
			if( this.sprite != null )
			{
				this.sprite.renderer.material.mainTexture = tex;
			}
		}

		public Texture getTexture()
		{
			if( this.sprite == null )
			{
				return null;
			}
			else{
				return this.sprite.renderer.material.mainTexture;
			}
		}
	};

	private List< Card > cards = new List<Card>();
	public List<LoginObserver> observers;

	private Handler state;
	private int curSelectColor;
	void Awake()
	{
		// This looks for up to nine children named PageboyColor0 to PageboyColor8. Missing ones
		// are skipped, so a card's list index matches its child number only while every
		// lower-numbered child exists.
		for( int i = 0; i < 9; i ++ )
		{
			string iconName = "PageboyColor" + i;
			Transform trs = this.gameObject.transform.FindChild( iconName );
			if(trs)
			{
				LoginDebug.Log( "found pageboy color card [" + iconName + "]" );
				// The first card is created in the selected color, to match the initial
				// curSelectColor of 0.
				this.cards.Add( new Card( trs.gameObject, i == 0 ) );
			}
			else{
				LoginDebug.LogWarning( "not found pageboy color card [" + iconName + "]" );
			}
		}

		this.state = this.statePageboySelect;
	}

	void Start()
	{
		this.env = GameObject.Find( "LoginEnvironment" ).GetComponent<LoginEnvironment>();
	}

	void Update()
	{}

	public string msg0 = string.Empty;
	public override void handler( string msg ,int v0, int v1, int v2, Hashtable hash )
	{
		this.state( msg, v0, v1, v2, hash );
	}

	private int count;
	
	/// <summary>
	/// v0 is the category and v1 the card index. Only category 0 is handled, and indices past the
	/// cards list are ignored.
	/// </summary>
	private void statePageboySelect( string msg, int category ,int id, int v2, Hashtable hash )
	{

		// 必要なカテゴリ以外はスルー
		if( category != 0 )
		{
			return;
		}

		if( this.cards.Count <= id )
		{
			return;
		}

		// Debug trace: the third "oncursor" on card 2 gives "oncursor(2) 0, 2", because count
		// starts at zero.
		msg0 = msg + "(" + count + ") " + category + ", " + id;
		count++;

		switch( msg )
		{
			case "oncursor":
				this.onCursor( id );
				break;

			case "unfocus":
				this.onUnfocus( id );
				break;

			case "onclick":
				ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_click );
				this.onClick( id );
				break;
		}
	}

	private void stateWait( string msg ,int v0, int v1, int v2, Hashtable hash ) {}

	private void onCursor( int id )
	{
		Card card = this.cards[ id ];
		if( !card.isExistSprite() ){
			return;
		}
		card.setSpriteColor( Card.onCursorColor );
	}

	private void onUnfocus( int id )
	{
		Card card = this.cards[ id ];
		if( !card.isExistSprite() ){
			return;
		}
		// Leaving a card restores the selected color if it is the current pick, or the dimmed
		// default otherwise.
		card.setSpriteColor( id == this.curSelectColor ? Card.selectingColor : Card.defaultColor );		
	}

	private void onClick( int id )
	{
		if( this.curSelectColor == id ){
			return;
		}
		
		int cnum = env.getCurNavigatorColorNum();
		// A card past the current navigator's color count is not a real choice; with 4 colors, ids
		// 4 to 8 are ignored.
		if( id >= cnum ){
			return;
		}

		Card card = this.cards[ id ];
		if( !card.isExistSprite() ){
			return;
		}
		
		// The previous pick is dimmed before the new one is highlighted, so only one card shows as
		// selected.
		this.cards[ this.curSelectColor ].setSpriteColor( Card.defaultColor );
		card.setSpriteColor( Card.selectingColor );

		this.curSelectColor = id;
		this.env.registerNavigatorColorTexture( this.cards[ id ].getTexture() );

		foreach( LoginObserver observer in this.observers )
		{
			// Observers get the new color index in v1, with category 0 in v0.
			observer.handler( "changecolor", 0, id, 0, new Hashtable() );
		}
	}

	public void setActive( bool isActive )
	{
		foreach ( Card card in this.cards )
		{
			// Every card is hidden first, so deactivating leaves all cards off.
			card.setActive( false );
		}

		if( isActive )
		{
			int cnum = env.getCurNavigatorColorNum();
			curSelectColor = env.getCurNavigatorColorId();
			for( int i = 0; i < cnum; i++ )
			{
				// The for loop variable is shared across iterations; copying it gives each texture
				// callback its own index.
				int id = i;
				cards[ id ].setActive( true );
				// A default texture is shown until requestCurNavigatorColorTexture delivers the
				// real one to the callback.
				cards[ id ].setTexture( env.getDefaultNavigatorColorTexture() );
				cards[ id ].setSpriteColor( Card.defaultColor );
				env.requestCurNavigatorColorTexture( id, delegate( Texture2D tex ){
					cards[ id ].setTexture(tex);
				} );
			}
			cards[ curSelectColor ].setSpriteColor( Card.selectingColor );
		}
	}
}
