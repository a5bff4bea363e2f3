/*
 * Runs a login screen where the user picks one of two navigator characters and then a color for
 * it. The caller reads the result by polling isDecided and isCancel. Two swappable delegates drive
 * the screen: motionState runs every frame from Update and steps through tween animations, and
 * handlerState receives the messages forwarded by handler. Awake picks layout coordinates, Start
 * finds child objects and chooses the Okinawa path or the normal path, and each motion state
 * installs the next state once its tweens finish. Navigator indices 0 and 1 are the normal pair
 * and 2 and 3 the special Okinawa pair, offset by selectOkinawaId times two.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class LoginPageboySelect : LoginObserver
{

    /// <summary>
    /// True only after the color texture request in the decide branch of stateColorSelect has
    /// called back, not at the moment the decide button is pressed.
    /// </summary>
    public bool isDecided() { return bDecided; }
    /// <summary>
    /// Set when the user backs out of this screen toward country selection.
    /// </summary>
    public bool isCancel() { return bCancel; }

    //--------------------------------
    // private method
    //--------------------------------

    private void loadTexture( Material material, string texName ) {
        // Converts texName to a Unity3d asset URL, loads it asynchronously and assigns the texture
        // to material only when the load callback runs.
        string path = AssetPathConverter.convertUnity3dUrl( texName );	
		var loader = ServiceLocator<AsyncAssetLoader>.Instance;
		loader.load( path, texName, string.Empty, delegate(Texture2D texture) {
			LoginDebug.Log( "Finish Tex Load !" );
			material.mainTexture = texture;
			return;
        });
    }

    void Start () {
    
        // One color slot per navigator index 0 to 3, all starting at color 0; selectPageboy
        // indexes this list.
        curSelectColors.Add( 0 );
        curSelectColors.Add( 0 );
        curSelectColors.Add( 0 );
        curSelectColors.Add( 0 );

        // NavigatorTextureObject
        GameObject envObject = GameObject.Find( "LoginEnvironment" );
        env = envObject.GetComponent< LoginEnvironment >();
        // Registers navigator 0, and color 0 for every slot, as defaults before the user chooses.
        env.registerNavigator( 0 );
        for( int i = 0; i < curSelectColors.Count; ++i ) {
            env.registerNavigatorColor( i, 0 );
        }

        // PageboyObject
        pageBoy1.gameObject = transform.FindChild( "Pageboy1" ).gameObject;
        // charaId is the key for the greeting voice lookup in statePageboySelect; the special
        // Okinawa choice overwrites it with navigator ids 2 and 3.
        pageBoy1.charaId = env.getNavigatorId( 0 );
        pageboys.Add( pageBoy1 );

        pageBoy2.gameObject = transform.FindChild( "Pageboy2" ).gameObject;
        pageBoy2.charaId = env.getNavigatorId( 1 );
        pageboys.Add( pageBoy2 );

        // button
        backButton = transform.FindChild( "BackButton" ).gameObject;
        decideButton = transform.FindChild( "DecideButton" ).gameObject;
        backCountryButton = transform.FindChild( "BackCountryButton" ).gameObject;
        backCountryButton.SetActiveRecursively( false );

        // colorsManager
        pageboyColorsManager = gameObject.GetComponentInChildren< LoginPageboyColors >();
        // Runs before the marquees are found, which is why enableColorSelect checks them for null;
        // decideButton here is still the original child, later replaced in builderHierarchy.
        enableColorSelect( false );

        okinawaNormalButton = transform.FindChild( "OkinawaNormal" ).gameObject;
        okinawaSpecialButton = transform.FindChild( "OkinawaSpecial" ).gameObject;

        selectmarquee = transform.FindChild( "Marquee_Select" ).gameObject;
        colormarquee  = transform.FindChild( "Marquee_Color" ).gameObject;
        selectmarquee.SetActiveRecursively( true );
        colormarquee.SetActiveRecursively( false );

        // For country47 the pageboys stay parked off screen until an attribute button is pressed;
        // motionState_OkinawaSelect then starts the normal intro.
        if ( env.getCountryId() == "country47" ) {
            // OKINAWA

            motionState = new MotionState( motionState_OkinawaSelect );
            createMotion_OkinawaIntro();
        } else {
            // NORMAL

            okinawaNormalButton.SetActiveRecursively( false );
            okinawaSpecialButton.SetActiveRecursively( false );

            handlerState = new Handler( statePageboySelect );
            motionState = new MotionState( motionStatePageboy_PreRequest );
            createMotion_Intro();
        }

        // Must follow the lookups above, since it reparents Header and the marquees and destroys
        // the original DecideButton; it also reads pageBoy1Pos, set in Awake.
        builderHierarchy();
    }

    /// <summary>
    /// Awake runs before Start, so pageBoy1Pos and pageBoy2Pos are set before builderHierarchy and
    /// the intro tweens read them; the Low layout uses positions measured from the screen bottom,
    /// every other layout the fixed M positions.
    /// </summary>
    void Awake() {
        var configs = ServiceLocator<Configs>.Instance;
        Configs.LayoutType type  = configs.Layout;

        switch ( type ) {
        case Configs.LayoutType.Low:

            this.pageBoy1Pos = this.pageBoy1PosL;
            this.pageBoy2Pos = this.pageBoy2PosL;

            break;

        default:

            this.pageBoy1Pos = this.pageBoy1PosM;
            this.pageBoy2Pos = this.pageBoy2PosM;

            break;
        }
    }

    /// <summary>
    /// Moves Header under a new HeaderLayout object pinned to the top-left of the screen and both
    /// marquees under a MarqueeLayout object pinned to the top, then places pageboys, color
    /// swatches and buttons for the current layout type.
    /// </summary>
    private void builderHierarchy() {
        Configs.LayoutType type   = ServiceLocator<Configs>.Instance.Layout;
        GameObject         root   = new GameObject( "HeaderLayout" );
        root.transform.parent     = this.transform;

        // ローカル座標変更
        Transform t               = this.transform.FindChild( "Header" );
        t.parent                  = root.transform;
        // Zeroing the local position after reparenting makes the child sit exactly on the root
        // that the placer moves.
        t.localPosition           = Vector3.zero;

        // ボタンサイズ調整
        PackedSprite sprite       = t.GetComponent< PackedSprite >();
        sprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_LEFT );
        sprite.Setup( 225.0f, 75.0f );

        // レイアウト
        EZScreenPlacement placer        = root.AddComponent< EZScreenPlacement >();
        placer.relativeTo.horizontal    = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
        placer.relativeTo.vertical      = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
        placer.ignoreZ                  = true;
        // The leading slash looks up a root-level object named LoginSceneCamera.
        placer.renderCamera             = this.transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();

        // グループ化
        root                      = new GameObject( "MarqueeLayout" );
        root.transform.parent     = this.transform;

        // ローカル座標変更
        t                         = this.transform.FindChild( "Marquee_Select" );
        t.parent                  = root.transform;
        t.localPosition           = Vector3.zero;

        // ボタンサイズ調整
        sprite                    = t.GetComponent< PackedSprite >();
        sprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
        sprite.Setup( 400.0f, 40.0f );

        // ローカル座標変更
        t                         = this.transform.FindChild( "Marquee_Color" );
        t.parent                  = root.transform;
        t.localPosition           = Vector3.zero;

        // ボタンサイズ調整
        sprite                    = t.GetComponent< PackedSprite >();
        sprite.SetAnchor( SpriteRoot.ANCHOR_METHOD.UPPER_CENTER );
        sprite.Setup( 400.0f, 40.0f );

        // レイアウト
        placer                    = root.AddComponent< EZScreenPlacement >();
        placer.relativeTo.horizontal    = EZScreenPlacement.HORIZONTAL_ALIGN.NONE;
        placer.relativeTo.vertical      = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
        placer.ignoreZ                  = true;
        placer.renderCamera             = this.transform.Find( "/LoginSceneCamera" ).GetComponent< Camera >();

        // ローカル座標変更
        t                         = this.transform.FindChild( "Pageboy1" );
        // Keeps x, which the intro tweens drive, but takes y from the layout and fixes z at 5.
        t.localPosition           = new Vector3( t.localPosition.x, this.pageBoy1Pos.y, 5.0f );

        t                         = this.transform.FindChild( "Pageboy2" );
        t.localPosition           = new Vector3( t.localPosition.x, this.pageBoy2Pos.y, 5.0f );

        Transform colors          = this.transform.FindChild( "PageboyColors" );
        switch ( type ) {
        case Configs.LayoutType.Low:

            colors.localPosition      = new Vector3( -20.0f, 80.0f, 78.0f );
            // The loop i-->0 visits i = 4, 3, 2, 1, 0, covering PageboyColor0 to PageboyColor4.
            for( int i = 5; i-->0; ) {
                string       key  = "PageboyColor" + i.ToString();
                Transform    col  = colors.FindChild( key );

                // ローカル座標２変更
                col.localPosition   = new Vector3( ( 32.0f + 86.0f*i ), -17.0f, 0.0f );

                // サイズ調整
                LoginCollideRect col_area    = col.GetComponent< LoginCollideRect >();
                // The hit rect matches the 86 by 108 frame so a tap anywhere on the swatch counts.
                col_area.col_w               = 86.0f;
                col_area.col_h               = 108.0f;

                // 枠
                t  = col.FindChild( "Frame" );
                SimpleSprite frame = t.GetComponent< SimpleSprite >();
                frame.SetSize( 86.0f, 108.0f );

                // フェイス
                t = col.FindChild( "PageboySprite" );
                t.localPosition = new Vector3( 8.0f, -2.0f, 0.0f );
                SimpleSprite face = t.GetComponent< SimpleSprite >();
                face.Setup( 97.0f, 99.0f, new Vector2( 0.0f, 128.0f ), new Vector2( 128.0f, 128.0f ) );
            }

            break;

        default:

            // ローカル座標変更
            colors.localPosition      = new Vector3( -47.0f, 80.0f, 78.0f );
            for( int i = 5; i-->0; ) {
                string    key  = "PageboyColor" + i.ToString();
                t       = colors.FindChild( key );

                // ローカル座標２変更
                t.localPosition   = new Vector3( ( 32.0f + 106.0f*i ), -17.0f, 0.0f );
            }

            break;
        }

        // GlobalButton化
        t = this.transform.FindChild( "DecideButton" );
        UIButton decide_btn                 = t.GetComponent< UIButton >();
        // Replaces the scene's DecideButton with a GlobalButton that calls the same script and
        // method, then destroys the original; decideButton now refers to the new button, which
        // enableColorSelect toggles.
        this.decideButton      = GlobalButton.CreateNonLayoutDecideButton
            ( this.transform, decide_btn.scriptWithMethodToInvoke, decide_btn.methodToInvoke );
        // Hidden until the color stage.
        this.decideButton.active            = false;
        this.decideButton.transform.localPosition   = new Vector3( 188.0f, -97.0f, -81.0f );
        UnityEngine.Object.Destroy( t.gameObject );

        // グローバルボタン不要の宣言
        t = this.transform.FindChild( "BackCountryButton" );
        // Both back buttons are switched off here.
        t.gameObject.active     = false;

        t = this.transform.FindChild( "BackButton" );
        t.gameObject.active     = false;
    }

    /// <summary>
    /// When isOn, shows the decide button and color swatches and swaps the marquee from the select
    /// prompt to the color prompt; off reverses this.
    /// </summary>
    private void enableColorSelect( bool isOn ) {
        decideButton.active = isOn;
        pageboyColorsManager.setActive( isOn );

        if ( selectmarquee != null && colormarquee != null ) {
            selectmarquee.SetActiveRecursively( !isOn );
            colormarquee.SetActiveRecursively( isOn );
        }
    }
    private void enableSelect( bool isOn ) {
        // Toggles readiness of every LoginCollideRect found under this object, which includes the
        // swatch hit areas set up in the Low layout.
        LoginCollideRect[] rects = gameObject.GetComponentsInChildren< LoginCollideRect >();
        foreach( LoginCollideRect rect in rects ) {
            rect.setReady( isOn );
        }
    }
    /// <summary>
    /// Switches the LoginPageboyObserver on both pageboys on or off.
    /// </summary>
    private void pageboySelectState( bool isSelect ) {
        LoginPageboyObserver[] pageObs = new LoginPageboyObserver[]{
            pageBoy1.gameObject.GetComponent< LoginPageboyObserver >(),
            pageBoy2.gameObject.GetComponent< LoginPageboyObserver >()
        };
        foreach( LoginPageboyObserver observer in pageObs ) {
            observer.activeObserver( isSelect );
        }
    }

    /// <summary>
    /// Slides pageboy 1 in from x = -640 - 1280 = -1920 and pageboy 2 from 1920 to their layout x
    /// over one second; y tweens from and to the same value, so only x moves. The single update
    /// call moves each object onto its tween's start so it is not drawn at its old spot.
    /// </summary>
    private void createMotion_Intro() {
        float marginX = 1280.0f;

        pageBoy1.motion = new Motion();
        pageBoy1.motion.setTweener( "x", new Tweener( Tweener.cube, 1.0f, -640.0f-marginX, this.pageBoy1Pos.x ) );
        pageBoy1.motion.setTweener( "y", new Tweener( Tweener.cube, 1.0f, this.pageBoy1Pos.y, this.pageBoy1Pos.y ) );
        pageBoy1.update();

        pageBoy2.motion = new Motion();
        pageBoy2.motion.setTweener( "x", new Tweener( Tweener.cube, 1.0f,  640.0f+marginX, this.pageBoy2Pos.x ) );
        pageBoy2.motion.setTweener( "y", new Tweener( Tweener.cube, 1.0f, this.pageBoy2Pos.y, this.pageBoy2Pos.y ) );
        pageBoy2.update();

        enableColorSelect( false );
        enableSelect( false );
    }

    void Update () {
    
        // The active motion state runs once per frame and may replace itself.
        motionState();
    }

    public override void handler( string msg, int v0, int v1, int v2, Hashtable hash ) {

        // Messages go to whichever handler the current state installed; stateNothing swallows them
        // during transitions.
        handlerState( msg, v0, v1, v2, hash );
    }

    private void stateNothing( string msg, int v0, int v1, int v2, Hashtable hash ) {
    }

    /// <summary>
    /// Start and end of every tween are -1280, so both pageboys stay parked off screen while the
    /// Okinawa attribute buttons are shown.
    /// </summary>
    private void createMotion_OkinawaIntro() {
        float marginX = 1280.0f;

        pageBoy1.motion = new Motion();
        pageBoy1.motion.setTweener( "x", new Tweener( Tweener.cube, 1.0f, -marginX,  -marginX ) );
        pageBoy1.motion.setTweener( "y", new Tweener( Tweener.cube, 1.0f, -marginX,  -marginX ) );
        pageBoy1.update();

        pageBoy2.motion = new Motion();
        pageBoy2.motion.setTweener( "x", new Tweener( Tweener.cube, 1.0f, -marginX,  -marginX ) );
        pageBoy2.motion.setTweener( "y", new Tweener( Tweener.cube, 1.0f, -marginX,  -marginX ) );
        pageBoy2.update();

        enableColorSelect( false );
        enableSelect( false );
    }

    /// <summary>
    /// Normal keeps navigators 0 and 1 and offset 0; motionState_OkinawaSelect sees
    /// bSelectOkinawaAttrib on the next frame.
    /// </summary>
    private void onSelectOkinawaAttrib_normal() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_decide );

        bSelectOkinawaAttrib = true;
        selectOkinawaId = LoginPageboySelect.select_okinawa_normal_g;
    }
    /// <summary>
    /// Special swaps the character ids to navigators 2 and 3 and sets offset 1, so texture and
    /// selection indices shift by two.
    /// </summary>
    private void onSelectOkinawaAttrib_special() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_decide );

        pageBoy1.charaId = env.getNavigatorId( 2 );
        pageBoy2.charaId = env.getNavigatorId( 3 );

        bSelectOkinawaAttrib = true;
        selectOkinawaId = LoginPageboySelect.select_okinawa_special_g;
    }

    /// <summary>
    /// Polls each frame until an attribute button sets bSelectOkinawaAttrib, then hides both
    /// buttons and starts the normal intro.
    /// </summary>
    private void motionState_OkinawaSelect() {
        if ( bSelectOkinawaAttrib ) {
            okinawaNormalButton.SetActiveRecursively( false );
            okinawaSpecialButton.SetActiveRecursively( false );

            createMotion_Intro();

            motionState = new MotionState( motionStatePageboy_PreRequest );
        }
    }

    /// <summary>
    /// Runs for one frame: requests color 0 textures for the current pair, e.g. indices 2 and 3
    /// when selectOkinawaId is 1, loads the sex icons hidden, then hands over to the intro state.
    /// </summary>
    private void motionStatePageboy_PreRequest() {
        LoginCrossFader pb2   = pageBoy2.gameObject.GetComponentInChildren< LoginCrossFader >();
        LoginCrossFader pb1   = pageBoy1.gameObject.GetComponentInChildren< LoginCrossFader >();

        // pre load pageboy1
        string preTexName     = env.getNavigatorTextureName( (0 + selectOkinawaId*2), 0 );
        pb1.request( preTexName );

        // pre load pageboy2
        preTexName            = env.getNavigatorTextureName( (1 + selectOkinawaId*2), 0 );
        pb2.request( preTexName );

        NavigatorTableAccessor navigatorTable = Singleton<NavigatorTableAccessor>.Instance;

        // set pageboy's sex texture
        pageboys[ 0 ].setSexTexture( env.getSexTexture( navigatorTable.getSexType( env.getNavigatorId( 0 ) ) ) );
        pageboys[ 1 ].setSexTexture( env.getSexTexture( navigatorTable.getSexType( env.getNavigatorId( 1 ) ) ) );

        // pageboy's sex sprite disable
        pageboys[ 0 ].setActiveSexSprite( false );
        pageboys[ 1 ].setActiveSexSprite( false );

        motionState = new MotionState( motionStatePageboy_Intro );
    }
    private void motionStatePageboy_Intro() {

        // Counts unfinished tweens; both updates run every frame, so neither pageboy stalls while
        // the other finishes.
        int bEnd            = 0;

        bEnd               += ( pageBoy1.update() == true ) ? 0 : 1;
        bEnd               += ( pageBoy2.update() == true ) ? 0 : 1;

        // Once both have arrived, the sex icons appear, clicks are accepted and the state waits
        // for a selection.
        if ( bEnd == 0 ) {
            pageboys[ 0 ].setActiveSexSprite( true );
            pageboys[ 1 ].setActiveSexSprite( true );

            handlerState = new Handler( statePageboySelect );
            motionState  = new MotionState( motionStatePageboy_WaitSelect );

            enableSelect( true );
        }
    }
    /// <summary>
    /// Only category 0 messages are pageboy clicks; id is 0 or 1 and indexes pageboys.
    /// </summary>
    private void statePageboySelect( string msg, int category, int id, int v2, Hashtable hash ) {

        if ( category != 0 ) {
            return;
        }

        switch ( msg ) {
        case "onclick":
            // ユーザーが選択した
            selectPageboy = id + ( selectOkinawaId*2 );
            curSelectPageboy = pageboys[ id ];
            
            NavigatorTableAccessor navigatorTable = Singleton<NavigatorTableAccessor>.Instance;
            
            string voiceId = navigatorTable.getVoiceId( pageboys[ id ].charaId );
            // "none" marks a character without a greeting voice.
            if ( voiceId != "none" ) {
                env.playVoice( "pageboy", voiceId, NavigatorVoiceTableAccessor.VoiceScene.FirstGreeting );
            }

            handlerState  = new Handler( stateColorSelect );
            break;
        }
    }
    /// <summary>
    /// Picks up the selectPageboy set by the click handler, registers that navigator, hides the
    /// icons and starts the slide to the color layout, ignoring messages until it ends.
    /// </summary>
    private void motionStatePageboy_WaitSelect() {

        if ( selectPageboy != -1 ) {
            // 仕草登録
            this.env.registerNavigator( selectPageboy );

            enableSelect( false );
            createMotion_IntroColorSelect();

            // 性別アイコンを非表示
            pageboys[ 0 ].setActiveSexSprite( false );
            pageboys[ 1 ].setActiveSexSprite( false );

            handlerState = new Handler( stateNothing );
            motionState  = new MotionState( motionStatePageboy_IntroColorState );
        }
    }
    /// <summary>
    /// Returns from the pageboy choice to the Okinawa attribute buttons when one was chosen;
    /// otherwise ends the screen by setting bCancel.
    /// </summary>
    private void onCancelPageboySelect() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_cancel );

        if ( env.getCountryId() == "country47" ) {
            // 沖縄センター

            if ( bSelectOkinawaAttrib ) {
                // 沖縄属性の選択に戻る

                bSelectOkinawaAttrib = false;

                okinawaNormalButton.SetActiveRecursively( true );
                okinawaSpecialButton.SetActiveRecursively( true );

                motionState = new MotionState( motionState_OkinawaSelect );
                createMotion_OkinawaIntro();
            } else {
                // 国の選択に戻る

                handlerState  = new Handler( stateNothing );
                bCancel = true;
            }
        } else {
            // 国の選択に戻る

            handlerState  = new Handler( stateNothing );
            bCancel = true;
        }
    }

    /// <summary>
    /// Even indices (0, 2) are shown by pageboy 1, odd (1, 3) by pageboy 2. The chosen one slides
    /// from its current world x to pageBoyPos_SelectColor.x over 0.7 seconds and the other leaves
    /// to x = 1920 or -1920.
    /// </summary>
    private void createMotion_IntroColorSelect() {
        float marginX = 1280.0f;
        float left  = this.pageBoyPos_SelectColor.x;

        if ( selectPageboy % 2 == 0 ) {

            pageBoy1.motion = new Motion();
            pageBoy1.motion.setTweener
                ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy1.gameObject.transform.position.x, left ) );
            pageBoy1.motion.setTweener
                ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy1Pos.y, this.pageBoy1Pos.y ) );

            pageBoy2.motion = new Motion();
            pageBoy2.motion.setTweener
                ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy2.gameObject.transform.position.x, 640.0f+marginX ) );
            pageBoy2.motion.setTweener
                ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy2Pos.y, this.pageBoy2Pos.y ) );
        } else {
            pageBoy1.motion = new Motion();
            pageBoy1.motion.setTweener
                ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy1.gameObject.transform.position.x, -640.0f-marginX ) );
            pageBoy1.motion.setTweener
                ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy1Pos.y, this.pageBoy1Pos.y ) );

            pageBoy2.motion = new Motion();
            pageBoy2.motion.setTweener
                ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy2.gameObject.transform.position.x, left ) );
            pageBoy2.motion.setTweener
                ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy2Pos.y, this.pageBoy2Pos.y ) );
        }

        enableSelect( false );
    }

    /// <summary>
    /// Same wait as the intro; when both tweens finish, the swatches, decide button and hit areas
    /// become active.
    /// </summary>
    private void motionStatePageboy_IntroColorState() {

        int bEnd            = 0;

        bEnd               += ( pageBoy1.update() == true ) ? 0 : 1;
        bEnd               += ( pageBoy2.update() == true ) ? 0 : 1;

        if ( bEnd == 0 ) {

            handlerState = new Handler( stateColorSelect );
            motionState  = new MotionState( motionStatePageboy_WaitSelectColor );

            enableColorSelect( true );
            enableSelect( true );
        }
    }

    /// <summary>
    /// The back and decide buttons become synthetic category 2 onclick messages: id 1 for back, id
    /// 0 for decide.
    /// </summary>
    private void onBackToSelect() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_cancel );

        stateColorSelect( "onclick", 2, 1, 0, new Hashtable() );
    }
    private void onDecideColorSelect() {
        ServiceLocator<SoundPlayer>.Instance.sePlay( LoginDefine.se_decide );

        stateColorSelect( "onclick", 2, 0, 0, new Hashtable() );
    }
    /// <summary>
    /// Category 2 clicks go back (id 1) or confirm (id 0); changecolor messages carry the chosen
    /// color in id.
    /// </summary>
    private void stateColorSelect( string msg, int category, int id, int v2, Hashtable hash ) {
	
        if ( msg == "onclick" && category == 2 ) {
            if ( id == 1 ) {
                // Stores the color shown at the moment of going back.
                this.env.registerNavigatorColor( selectPageboy, curSelectColors[ selectPageboy ] );
                LoginDebug.Log( "Back to select." );

                handlerState = new Handler( stateNothing );
                // createMotion_BackToSelect resets selectPageboy to -1, so it must run after the
                // register call above, which still reads it.
                createMotion_BackToSelect();

                motionState = new MotionState( motionStatePageboy_BackToSelect );
                return;
            }
            if ( id == 0 ) {
                LoginDebug.Log( "Decide pageboy !" );

                LoginEnvironment       env    = GameObject.Find( "LoginEnvironment" ).GetComponent< LoginEnvironment >();
                // Maps navigator indices 0 to 3 to the pageboy that displays them, so index 2 uses
                // pageBoy1 and 3 uses pageBoy2.
                LoginPageboySelect.Pageboy[] pbs    = new LoginPageboySelect.Pageboy[4]{
					pageBoy1, pageBoy2,
					pageBoy1, pageBoy2
				};
				

                // Registers the source texture currently on the chosen pageboy's cross-fader.
                env.registerNavigatorTexture( pbs[ selectPageboy ].getSpriteObject().getSrcTexture() );
                env.registerNavigatorColor( selectPageboy, curSelectColors[ selectPageboy ] );
			
                // bDecided is set only inside this callback, after the colored texture is
                // registered, so isDecided stays false while the request is pending.
                env.requestCurNavigatorColorTexture( curSelectColors[ selectPageboy ], delegate( Texture2D tex ) {
                    env.registerNavigatorColorTexture( tex );

                    bDecided = true;

                    return;
                } );

                handlerState = new Handler( stateNothing );
                // Idle state; the screen now waits for the caller to read isDecided.
                motionState  = new MotionState( motionStatePageboy_WaitSelectColor );
                return;
            }
        }

        if ( msg == "changecolor" ) {
            // pageboyの色を変更
            curSelectColors[ selectPageboy ] = id;

            // 仕草を更新
            string navigatorTexName = this.env.getNavigatorTextureName( selectPageboy, curSelectColors[ selectPageboy ] );
            // Cross-fades the selected pageboy to its texture in the new color.
            curSelectPageboy.getSpriteObject().request( navigatorTexName );
		
            LoginDebug.Log( "change color id = " + id.ToString() );
        }
    }

    /// <summary>
    /// Does nothing; during color selection all work is driven by messages to stateColorSelect.
    /// </summary>
    private void motionStatePageboy_WaitSelectColor() {
    }

    /// <summary>
    /// Tweens both pageboys from their current x back to layout positions over 0.7 seconds,
    /// disables color and selection input, and clears selectPageboy so
    /// motionStatePageboy_WaitSelect waits for a new click.
    /// </summary>
    private void createMotion_BackToSelect() {

        pageBoy1.motion = new Motion();
        pageBoy1.motion.setTweener
            ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy1.gameObject.transform.position.x, this.pageBoy1Pos.x ) );
        pageBoy1.motion.setTweener
            ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy1Pos.y, this.pageBoy1Pos.y ) );

        pageBoy2.motion = new Motion();
        pageBoy2.motion.setTweener
            ( "x", new Tweener( Tweener.cube, 0.7f, pageBoy2.gameObject.transform.position.x, this.pageBoy2Pos.x ) );
        pageBoy2.motion.setTweener
            ( "y", new Tweener( Tweener.cube, 0.7f, this.pageBoy2Pos.y, this.pageBoy2Pos.y ) );

        enableColorSelect( false );
        enableSelect( false );

        pageboySelectState( false );

        selectPageboy = -1;
    }
	
    /// <summary>
    /// When both arrive, pageboy clicks and observers are re-enabled and the sex icons shown again.
    /// </summary>
    private void motionStatePageboy_BackToSelect() {

        int bEnd            = 0;

        bEnd               += ( pageBoy1.update() == true ) ? 0 : 1;
        bEnd               += ( pageBoy2.update() == true ) ? 0 : 1;

        if ( bEnd == 0 ) {

            handlerState = new Handler( statePageboySelect );
            motionState  = new MotionState( motionStatePageboy_WaitSelect );

            enableSelect( true );
            pageboySelectState( true );

            // 性別アイコンを表示
            pageboys[ 0 ].setActiveSexSprite( true );
            pageboys[ 1 ].setActiveSexSprite( true );
        }
    }

    //--------------------------
    // private
    //--------------------------

    private delegate void Handler( string msg, int v0, int v1, int v2, Hashtable hash );
    /// <summary>
    /// MotionState runs once per frame; in Handler the select handlers read v0 as category and v1
    /// as id.
    /// </summary>
    private delegate void MotionState();

    /// <summary>
    /// Interpolates one coordinate from s to e over time seconds through an easing function.
    /// </summary>
    private class Tweener {
        public delegate float Func( float t, float s, float e );

        private Func        func;
        private float                s = 0.0f;
        private float                e = 0.0f;
        private float                time = 1.0f;

        public Tweener( Func func, float time, float s, float e ) {
            this.func = func;
            // A zero duration becomes 1, so get never divides by zero.
            this.time = ( time == 0.0f ) ? 1.0f : time;
            this.s    = s;
            this.e    = e;
        }

        public float get( float t ) {

            // Elapsed time is normalized to 0..1 and clamped at 1, e.g. t = 0.35 with time 0.7
            // gives 0.5.
            return this.func( ( t>time )?1.0f:t/time, s, e );
        }

        //-------------------------------
        // アニメーション関数
        //-------------------------------
        public static float cube( float t, float s, float e ) {

            // Smoothstep easing 3t² - 2t³ with zero slope at both ends: t = 0.5 gives 0.25 × 2 =
            // 0.5, the midpoint.
            return ( s + ( e - s ) * ( ( t*t ) * ( -2.0f*t + 3.0f ) ) );
        }

        public float getTime() { return time; }
    }

    /// <summary>
    /// Combines up to three tweeners into a position; axes without a tweener keep their last value
    /// in pos, which starts at zero, so z stays 0 in every motion here.
    /// </summary>
    private class Motion {
        private Tweener     tx;
        private Tweener     ty;
        private Tweener     tz;
        private float       endTime;

        private float       curTime;
        private bool        bEnd;

        private Vector3     pos = new Vector3( 0.0f, 0.0f, 0.0f );

        public Vector3 update( float dt ) {
            // Time is clamped at endTime and bEnd latched, so the finishing call returns exactly
            // the end values.
            curTime+=dt;
            if ( curTime >= endTime ) {
                bEnd = true;
                curTime = endTime;
            }

            if ( tx != null ) {
                pos.x = tx.get( curTime );
            }
            if ( ty != null ) {
                pos.y = ty.get( curTime );
            }
            if ( tz != null ) {
                pos.z = tz.get( curTime );
            }

            return pos;
        }

        public void reset() {
            curTime = 0.0f;
            bEnd = false;
        }

        public bool isEnd() {
            return bEnd;
        }


        /// <summary>
        /// endTime becomes the longest duration among the tweeners set, e.g. 1.0 for the intro; an
        /// unknown coord is not stored but still extends endTime.
        /// </summary>
        public void setTweener( string coord, Tweener tweener ) {
            switch( coord ) {
            case "x":
                tx = tweener;
                break;

            case "y":
                ty = tweener;
                break;

            case "z":
                tz = tweener;
                break;
            }

            endTime = ( tweener.getTime() > endTime ) ? tweener.getTime() : endTime;
        }
    }

    private class AnimGameObject {
        public GameObject    gameObject     = null;
        public Motion        motion         = new Motion();

        /// <summary>
        /// Writes the tweened world position on each call and reports whether the tween has
        /// finished; with no object or motion it reports finished, so waiting states do not hang.
        /// </summary>
        public bool update() {
            if ( gameObject != null && motion != null ) {
                gameObject.transform.position = motion.update( UnityEngine.Time.deltaTime );

                return motion.isEnd();
            }

            return true;
        }
    }
    private class Pageboy : AnimGameObject {
        public int colorId = 0;
        public string charaId = string.Empty;
        private SimpleSprite sexSprite = null; // 100 x 150
        /// <summary>
        /// Returns the first LoginCrossFader under the pageboy, which shows its character texture.
        /// </summary>
        public LoginCrossFader getSpriteObject() {

            return gameObject.GetComponentInChildren< LoginCrossFader >();
        }
        /// <summary>
        /// Looks up the child named Sex and caches its sprite for setActiveSexSprite.
        /// </summary>
        public void setSexTexture( Texture tex ) {
            GameObject sexObject    = gameObject.transform.FindChild( "Sex" ).gameObject;
            sexSprite         = sexObject.GetComponent< SimpleSprite >();
            sexSprite.renderer.material.mainTexture  = tex;
        }

        public void setActiveSexSprite( bool isActive ) {
            if ( sexSprite != null ) {
                sexSprite.renderer.enabled = isActive;
            }
        }
    }

    //--------------------------------
    // Member
    //--------------------------------

    ///////////////////////////////////////////
    //private
    ///////////////////////////////////////////
    private bool                           bDecided                 = false;
    private bool                           bCancel                  = false;

    // 座標
    private Vector3                        pageBoy1PosL             = new Vector3( -200.0f, -Screen.height/2+  256.0f, 0.0f );
    private Vector3                        pageBoy2PosL             = new Vector3(  200.0f, -Screen.height/2+  256.0f, 0.0f );
    private Vector3                        pageBoy1PosM             = new Vector3( -224.0f,  64.0f,  0.0f );
    private Vector3                        pageBoy2PosM             = new Vector3(  224.0f,  64.0f,  0.0f );
    private Vector3                        pageBoyPos_SelectColor   = new Vector3( -250.0f, 151, 0.0f );

    private List< Pageboy >                pageboys                 = new List<Pageboy>();

    private Pageboy                        pageBoy1                 = new Pageboy();
    private Pageboy                        pageBoy2                 = new Pageboy();
    private GameObject                     backButton               = null;
    private GameObject                     decideButton             = null;
    private GameObject                     backCountryButton        = null;

    private Handler                        handlerState             = null;
    private MotionState                    motionState              = null;

    private Vector3                        pageBoy1Pos              = Vector3.zero;
    private Vector3                        pageBoy2Pos              = Vector3.zero;

    /// <summary>
    /// -1 means no pageboy chosen; otherwise a navigator index 0 to 3.
    /// </summary>
    public  int                            selectPageboy            = -1;
    private LoginPageboySelect.Pageboy     curSelectPageboy         = null;
    private List< int >                    curSelectColors          = new List< int >();

    private GameObject                     okinawaNormalButton      = null;
    private GameObject                     okinawaSpecialButton     = null;

    private GameObject                     selectmarquee            = null;
    private GameObject                     colormarquee             = null;

    private LoginPageboyColors             pageboyColorsManager     = null;
    private LoginEnvironment               env                      = null;

    private bool                           bSelectOkinawaAttrib     = false;
    /// <summary>
    /// 0 for the normal Okinawa attribute and the whole non-Okinawa path, 1 for special; doubled to
    /// offset navigator indices.
    /// </summary>
    private int                            selectOkinawaId          = 0;
    private static int                 select_okinawa_normal_g      = 0;
    private static int                 select_okinawa_special_g     = 1;

}
