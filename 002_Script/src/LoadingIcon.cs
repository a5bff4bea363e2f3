/*
 * Draws a loading screen with OnGUI: a black full-screen fill, a snapshot texture of the current
 * tip, a line and minoImage_ beside it, and image_ in the bottom-right corner fading between
 * opaque and transparent. Awake sets up the styles and 1x1 textures, and Start loads the two
 * images. play restarts the fade and picks a random tip, which needs initTips to have set
 * tipsCount_ first. StartTips builds system-font objects for the tip, Update renders them once
 * into texture_, and StopTips destroys the snapshot worker and releases that texture. All
 * placement is scaled by Configs.ScreenBias.
 */
using UnityEngine;
using System.Collections;

public class LoadingIcon : MonoBehaviour
{
	/// <summary>
	/// Offset of image_ from the bottom-right screen corner, before ScreenBias scaling.
	/// </summary>
	private static readonly Vector2 offset_g = new Vector2( 32f, 32f );
    private static readonly Vector2 minoSize_g = new Vector2( 128f, 128f );
    /// <summary>
    /// Offset of the tips block from screen centre; StartTips also uses it as the local position of
    /// the font root.
    /// </summary>
    private static readonly Vector2 tipsWidthOffset_g = new Vector2( -272f, -8f );
    private static readonly float tipsTitleHeightOffset_g = -3f;

    void Awake()
    {
        lineTexture_ = new Texture2D( 1, 1 );
        lineTexture_.SetPixel( 0, 0, new Color( 0.78f, 0.588f, 0.313f ) );
        lineTexture_.Apply();

        // Copy of tipsStyle_ so the title can have its own font size; the Low layout uses 28 and
        // 22, others 30 and 24.
        tipsTitleStyle_ = new GUIStyle( tipsStyle_ );		
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low )
		{
			tipsTitleStyle_.fontSize = 28;
			tipsStyle_.fontSize = 22;
		}
		else
		{
			tipsTitleStyle_.fontSize = 30;
			tipsStyle_.fontSize = 24;
		}

        fillTexture_ = new Texture2D( 1, 1 );
        fillTexture_.SetPixel( 0, 0, new Color( 0, 0, 0 ) );
        fillTexture_.Apply();

        tipsCount_ = 0;
        tipsId_ = -1;

    }
    public void initTips()
    {
        // tipsが指定されてない場合はランダム
        tipsCount_ = Singleton< DefinesTableAccessor >.Instance.getTipsCount( "pc" );
        // Integer Random.Range excludes the upper bound, so ids run from 0 to tipsCount_ - 1.
        tipsId_ = Random.Range(0,tipsCount_);
        setTips();
    }

    void Start()
	{
		Configs configs = ServiceLocator<Configs>.Instance;
		string path = configs.language_ + "/Loading/ui0_050_003_1";
		image_ = Resources.Load( path ) as Texture2D;
		path = configs.language_ + "/Loading/ui1_010_130_1";
		minoImage_ = Resources.Load( path ) as Texture2D;
	}

	public void play()
	{
		alpha_ = 1f;
		iTween.Stop( gameObject, "ValueTo" );
		// Ping-pong tween from 1 to 0 over 1.5 s, passed to alpha_ through onUpdateAlpha on each
		// update.
		Hashtable hash = iTween.Hash(
			"from", 1f, "to", 0.0f, "time", 1.5f,
			"onupdate", "onUpdateAlpha", "looptype", iTween.LoopType.pingPong );
		iTween.ValueTo( gameObject, hash );

        // tipsが一つもなければ何もしない
        if (0 >= tipsCount_)
        {
            return;
        }
        // tipsが一つでもあったらランダムで表示する
        tipsId_ = Random.Range(0, tipsCount_);
        setTips();
	}

    private void setTips()
    {
        tipsText_ = Singleton<MessageTableProxy>.Instance.getMessage("TIPS_MSG_" + tipsId_ );

        // tipsが無い
        if (0 >= tipsText_.Length)
        {
            tipsText_ = tipsTitle_ = string.Empty;
            tipsTitleSize_ = tipsSize_ = Vector2.zero;
            return;
        }

        // The message must hold the title, a newline, then the body; e.g. "Title\nBody text" gives
        // title "Title" and body "Body text". Without a newline IndexOf returns -1 and Substring
        // throws.
        tipsTitle_ = tipsText_.Substring(0, tipsText_.IndexOf("\n"));
        tipsText_ = tipsText_.Remove(0, tipsText_.IndexOf("\n") + 1);

        tipsSize_ = tipsStyle_.CalcSize( new GUIContent( tipsText_ ) );
        tipsTitleSize_ = tipsTitleStyle_.CalcSize( new GUIContent( tipsTitle_ ) );
    }


	private void onUpdateAlpha( float value )
	{
		alpha_ = value;
	}
	
	void OnGUI()
	{
        GUI.depth = depth_;
        float screenBias = ServiceLocator<Configs>.Instance.ScreenBias;

		// Example at ScreenBias 1 on a 1920x1080 screen: x = 960 - 272 = 688, y = 540 - 8 = 532.
		Rect tipsPosition = new Rect(
            Screen.width / 2f + tipsWidthOffset_g.x * screenBias,
            Screen.height / 2f + tipsWidthOffset_g.y * screenBias,
            tipsSize_.x * screenBias, tipsSize_.y * screenBias);


		if( fillTexture_ )
		{
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), fillTexture_ );
		}

		if( texture_ )
		{
			// Centres the background-sized snapshot, e.g. width 1024 on a 1280-wide screen gives x
			// = 128.
			GUI.DrawTexture( new Rect(
				-( backGraund_.width * screenBias - Screen.width ) * 0.5f, 
				-( backGraund_.height * screenBias - Screen.height ) * 0.5f,
				backGraund_.width * screenBias, 
				backGraund_.height * screenBias ), texture_ );
		}

		if( null != lineTexture_ && texture_ )
		{
			GUI.DrawTexture(new Rect(tipsPosition.x,
                tipsPosition.y - 5f * screenBias, 
                512f, 1f), lineTexture_);
		}

		if( null != minoImage_ && texture_ )
		{
            GUI.DrawTexture(new Rect(tipsPosition.x - minoSize_g.x * screenBias,
                (Screen.height - minoSize_g.y * screenBias) / 2f,
                minoSize_g.x * screenBias, 
				minoSize_g.y * screenBias), minoImage_ );
		}

		if( null != image_ )
		{	
			// This alpha stays on GUI.color until it is reset to white before UnderComm draws.
			GUI.color = new Color( 1f, 1f, 1f, alpha_ );
			if( alpha_ > 0f )
			{
				Rect position = new Rect(
					Screen.width - image_.width * screenBias - offset_g.x * screenBias,
					Screen.height - image_.height * screenBias - offset_g.y * screenBias,
					image_.width * screenBias, image_.height * screenBias );
				GUI.DrawTexture( position, image_ );
			}
		}

		if( null != ServiceLocator<Fader>.Instance.UnderComm )
		{
			GUI.color = Color.white;
			ServiceLocator<Fader>.Instance.UnderComm.onGUI();
		}
	}

    void Update()
    {
        if (!visibleTips_)
        {
            return;
        }

        // The snapshot is attempted once per StartTips; bSnapshot_ is set even when the loading
        // switch is off, and then no tip texture is drawn.
        if (!bSnapshot_)
        {
			// Stop_Tips演出は入ってれば表示しない
			if( Singleton<OnOffTableAccessor>.Instance.checkEnable( "loading", false ) )
			{
				snapshot_ = new RenderingSnapshot();

				SysfontTitleText_.updateSysfont( tipsTitle_ );
				SysfontTipsText_.updateSysfont( tipsText_ );

				GameObject sysfont = SysfontRoot_;
				sysfont.SetActiveRecursively( true );

				// Renders the font root into a texture the size of backGraund_ and stores it in
				// texture_ once ready.
				snapshot_.process(
					sysfont,
					(int)backGraund_.width, (int)backGraund_.height,
					RenderTextureFormat.ARGB32, ( Texture texture ) =>
					{
						texture_ = texture;
                        texture_.filterMode = FilterMode.Bilinear;
					}, 0f );
			}

            bSnapshot_ = true;
        }
    }

	public void StartTips()
	{
		visibleTips_ = true;
        bSnapshot_ = false;
        texture_ = null;

		SysfontTitleText_ = new GUISysfontReplacer( gameObject, false );
		SysfontTitleText_.startSysfontGUI( backGraund_, -0.2f, tipsTitleStyle_, SysFontText.PivotAlignment.CENTER_RIGHT ,true );
        SysfontTitleText_.sysFontText().IsBold = true;

		SysfontTipsText_ = new GUISysfontReplacer( gameObject, false );
		SysfontTipsText_.startSysfontGUI( backGraund_, -0.2f, tipsStyle_, SysFontText.PivotAlignment.CENTER_RIGHT ,true );
        SysfontTipsText_.sysFontText().IsBold = true;

        SysfontRoot_ = new GameObject();
        SysfontRoot_.transform.parent = transform;
        SysfontTipsText_.fontObject().transform.parent = SysfontRoot_.transform;
        SysfontTitleText_.fontObject().transform.parent = SysfontRoot_.transform;
        // Places the font root at the tips offset, raised by 40 units, with the body 24 units
        // below the title.
        SysfontRoot_.transform.localPosition = new Vector3(tipsWidthOffset_g.x, 40f +  tipsWidthOffset_g.y, 10.0f);
        SysfontTitleText_.fontObject().transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        SysfontTipsText_.fontObject().transform.localPosition = new Vector3(0.0f, -24.0f, 0.0f);

        // Kept hidden until Update activates it for the snapshot.
        SysfontRoot_.SetActiveRecursively( false );
	}

    public void StopTips()
    {
        visibleTips_ = false;
        if( null != snapshot_ )
        {
            Destroy( snapshot_.Worker );
            if ( null != texture_ )
            {
                ( texture_ as RenderTexture ).Release();
                texture_ = null;
            }
         }
    }
    private float alpha_ = 1f;

	public int depth_;
	private Rect backGraund_ = new Rect( 0f, 0f, 1024f, 512f );
	private Texture2D image_;
	private Texture2D minoImage_;

	private GUISysfontReplacer SysfontTipsText_;
	private GUISysfontReplacer SysfontTitleText_;

    private RenderingSnapshot snapshot_;
    private Texture texture_;
    private bool bSnapshot_ = false;

    private GameObject SysfontRoot_;
    private bool visibleTips_ = false;

    private string tipsText_ = string.Empty;
    private string tipsTitle_ = string.Empty;
    private Texture2D fillTexture_ = null;

    public GUIStyle tipsStyle_;
    private GUIStyle tipsTitleStyle_;
    private Vector2 tipsSize_;
    private Vector2 tipsTitleSize_;
    private Texture2D lineTexture_ = null;

    private int tipsCount_ = 0;	
    private int tipsId_ = -1;
}
