/*
 * Tracks the pointer over the colour-coded Japan map and shows a pulsing highlight over the region
 * under it. Messages reach handler and go to the current handler delegate: while selecting,
 * hitcolor creates a highlight task keyed by region, unfocuscolor marks that task finished, and
 * decidecolor switches to the decided handler, after which messages only keep isDecided true.
 * Update advances each task every frame and drops those that report finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
 * This class controls the clicked Japan map.
 */
public class LoginJapanMapObserver : LoginObserver
{
	// メンバ.
	private LoginColorMapAccessor accessor;
	/// <summary>
	/// At most one highlight task per region key.
	/// </summary>
	private Dictionary<string, Task> tasks = new Dictionary<string, Task>();

	private delegate void Handler( string msg, int v0, int v1, int v2, Hashtable hash );
	
	private Handler curHandler;
	private bool bDecided = false;

	//　メソッド群.
	public bool isDecided()
	{
		return bDecided;	
	}

	void Start()
	{
		accessor = new LoginColorMapAccessor();	
		curHandler = handler_selecting;
	}

	void Update()
	{
		// Finished keys are collected first because removing from a Dictionary while enumerating
		// it throws.
		List<string> removes = new List<string>();
		foreach( KeyValuePair<string, Task> kvp in tasks )
		{
			if( kvp.Value.update() ) removes.Add( kvp.Key );
		}

		foreach( string elm in removes ) {
			tasks.Remove( elm );
		}
	}

	int getInt( Hashtable hash, string name )
	{
		// Missing keys read as 0; present values must be boxed ints.
		if( false == hash.ContainsKey(name) ) return 0;
		return (int)hash[ name ];
	}

	//　メッセージをこのクラスのメソッドに任せるよ.
	public override void handler( string msg, int v0,int v1,int v2, Hashtable hash )
	{
		curHandler( msg, v0,v1,v2, hash );
	}

	/// 地方選択時の処理群.
	public void handler_selecting( string msg, int v0,int v1,int v2, Hashtable hash )
	{
		string key = accessor.createKey( v0, v1, v2 );

		// Colours that map to no region are ignored.
		if( key == string.Empty )
			return;

		switch( msg )
		{
		case "hitcolor":
			int left = getInt( hash, "region_left" );
			int top = getInt( hash, "region_top" );
			onCursor( key, left, top, hash );
			break;
		case "unfocuscolor":
			int uleft = getInt( hash, "region_left" );
			int utop = getInt( hash, "region_top" );
			onUnfocus( key, uleft, utop );
			break;
		case "decidecolor":
			curHandler = handler_decided;
			bDecided = true;
			break;
		}
	}

	/// 決定された.
	public void handler_decided( string msg, int v0,int v1,int v2, Hashtable hash )
	{
		bDecided = true;
	}

	//　アバウトマップに何か接触しましたので、このメソッドが呼ばれます.
	void onCursor( string key, int left, int top, Hashtable hash )
	{
		LoginDebug.Log("Catch the message 'hitcolor' !  [" + key + "], (rl,rt) = (" + left + ", " + top + ")", 1 );

		int id = accessor.getNumber( key );
		// Region numbers are padded to three digits, so 7 gives ui7_050_007_1.
		string texName = string.Format( "ui7_050_{0:000}_1", id );

		Texture2D tex = SceneResources.load<Texture2D>( texName );

		if( null == tex ) {
			LoginDebug.LogWarning("texture " + texName + " is not contain in loginAssets.");
			return;
		}

		Material regionSelectMaterial = SceneResources.load<Material>("LoginCountrySelectMaterial");
		regionSelectMaterial.mainTexture = tex;

		//　色テクスチャPlaneの準備.
		GameObject go = new GameObject( key );
		go.AddComponent<SimpleSprite>();
		SimpleSprite spr = go.GetComponent<SimpleSprite>();
		spr.SetTexture( tex as Texture );
		spr.Setup( tex.width, tex.height, new Vector2( 0, tex.height ), new Vector2( tex.width, tex.height ), regionSelectMaterial );
		// Insets the UVs by one texel per side: for a 128-wide texture u starts at 1/128 and spans
		// 126/128.
		spr.SetUVs( new Rect( 1.0f / tex.width, 1.0f / tex.height, 1.0f - (2.0f/tex.width), 1.0f - (2.0f/tex.height) ) );

		go.transform.parent = this.transform;

		int worldX = getInt( hash, "world_x" );
		int worldY = getInt( hash, "world_y" );
		int width = getInt( hash, "src_width" );
		int height = getInt( hash, "src_height" );

		// Converts the region's top-left offset in the source image (y down) to the highlight's
		// world centre (y up). Example: worldX 0, src_width 1000, left 100, texture width 60 gives
		// x = -500 + 100 + 30 = -370; worldY 0, src_height 600, top 50, height 40 gives y = 300 -
		// 50 - 20 = 230.
		SelectTask task = new SelectTask( go, worldX-width/2+left+tex.width/2, worldY+height/2-top-tex.height/2 );

		// Any earlier task for this key is finished and its highlight destroyed before the new one
		// is added.
		if( tasks.ContainsKey(key) ) {
			tasks[ key ].setFinish();
			tasks[ key ].update();
			tasks.Remove( key );
		}
		tasks.Add( key, task );
	}

	void onUnfocus( string key, int left, int top )
	{
		LoginDebug.Log("Catch the message 'unfocuscolor' ! [" + key + "]", 1);

		// The next Update destroys the highlight and removes the task.
		if( tasks.ContainsKey(key) ) {
			Task task = tasks[ key ];
			task.setFinish();
		}
	}

	// なごり的な.
	class Task
	{
		protected bool bFinish = false;
		
		/// <summary>
		/// The base task finishes on its first update.
		/// </summary>
		public virtual bool update()
		{
			setFinish();
			return bFinish;
		}
		
		public void setFinish()
		{
			bFinish = true;
		}
	}

	// UV animation.
	class SelectTask : Task
	{
		private GameObject regionSelect;
		private float t;
		private int left, top;

		private float elapsed = 0.1f;
		private Material material;
		private float maxAlpha = 0.5f;

		public SelectTask( GameObject regionSelect, int left, int top )
		{
			this.regionSelect = regionSelect;

			if( regionSelect ) {
				Vector3 pos = regionSelect.transform.position;
				pos.x = left;
				pos.y = top;
				regionSelect.transform.position = pos;
				material = regionSelect.renderer.material;

				// Starts transparent; the first update raises alpha to maxAlpha.
				material.color = new Color( 1,1,1,0);
			}
		}

		public override bool update()
		{
			// percent cycles 0 to 1 and back every π/4 seconds (about 0.79 s): scale rises to 1.1
			// while alpha falls from 0.5 to 0; at percent 0.5 alpha is 0.5 × 0.75 = 0.375.
			float percent = (1.0f - Mathf.Cos( t * 8.0f ) )* 0.5f;
			float scale = 1.0f + 0.1f * percent;

			if( elapsed < 0 ) {
				elapsed = 0;
			}

			Color c = material.color;
			c.a = maxAlpha * ( 1.0f - percent*percent );

			material.color = c;
			regionSelect.transform.localScale = new Vector3( scale, scale, 1 );

			// The highlight is destroyed in the update that sees the finish flag, and returning
			// true lets Update drop the task.
			if( bFinish && null != regionSelect ) {
				Destroy( regionSelect );
				regionSelect = null;
			}

			elapsed -= Time.deltaTime;
			t += Time.deltaTime;
			return bFinish;
		}
	}
}
