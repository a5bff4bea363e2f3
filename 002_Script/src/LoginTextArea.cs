/// <summary>
/// Draws an IMGUI text or password field for login input and pairs it with two system-font
/// overlays. Awake creates the overlays. Start places them by turning this object's position into
/// top-left coordinates inside a VPWidth by VPHeight viewport. On each OnGUI call the text field is
/// drawn at the second overlay's position plus a stored offset. In text mode the input then has
/// line breaks removed, pictorial symbols replaced and its length clamped, the decide button is
/// toggled and typing sounds play. isFirstTouch_ separates the placeholder phase from real input,
/// and Update copies the current text to the first overlay once that phase is over.
/// </summary>
public class LoginTextArea : UnityEngine.MonoBehaviour {
	public UnityEngine.GUISkin loginSkin;
	public bool usePasswordField;
	public string initText = "Login ID";
	public string curText_ = string.Empty;
	private string preText_ = string.Empty;
	public int fieldWidth = 100;
	public int fieldHeight = 30;
	public float VPWidth = 1280f;
	public float VPHeight = 720f;
	public int maxStrLen = 10;
	private bool isFirstTouch_;
	public UIButton decideButton_;
	private float ioElapsedTime ;
	
	private GUISysfontReplacer	GUISysfontReplacer_ ;
	private GUISysfontReplacer	GUISysfontReplacer2_ ;
	
	private float deltaX ;
	private float deltaY ;
	private string surrogateReplace_ ;
	
	
	// init data
	private void Awake(){
		GUISysfontReplacer_	= new GUISysfontReplacer(gameObject, false) ;
		GUISysfontReplacer2_	= new GUISysfontReplacer(gameObject, false) ;
	}
	
	// initialize data and UI state
	private void Start(){
		// If CurName was assigned before this Start ran, that assignment set isFirstTouch_ and the
		// assigned text is kept; otherwise all three strings start empty.
		if( !isFirstTouch_ ) {
			initText = curText_ = preText_ = string.Empty;
		}
		surrogateReplace_ = Singleton<MessageTableAccessor>.Instance.getMessage("SP_MSG_REPLACE_CHAR") ;
		
		// UIButton
		decideButton_.controlIsEnabled = isFirstTouch_;

		// GUI config
		UnityEngine.GUIStyle guiStyle;
		if( usePasswordField ) {
			guiStyle = loginSkin.textArea;
		} else {
			guiStyle = loginSkin.textField;
		}
		// Turns a centre-origin world position into a top-left GUI position; with VPWidth 1280 and
		// x = 100, posX = 640 * (1 + 200/1280) = 740, and with VPHeight 720 and y = 100, posY =
		// 360 * (1 - 200/720) = 260.
		float posX = VPWidth*0.5f*( 1f + 2f* transform.position.x/VPWidth );
		float posY = VPHeight*0.5f*( 1f - 2f* transform.position.y/VPHeight );
		
		GUISysfontReplacer_.startSysfontGUI(
			new UnityEngine.Rect( posX, posY, fieldWidth, fieldHeight ),
			-0.01f, guiStyle ,SysFontText.PivotAlignment.TopLeft,false, null);	
		
		// NOTE: GUI position calcurate unique
		posX	= VPWidth * 0.5f - fieldWidth * 0.5f ;
		// The second overlay is placed at the viewport centre. deltaX and deltaY keep the offset
		// from that centre to the real position, and OnGUI adds the offset back.
		posY	= VPHeight * 0.5f - fieldHeight * 0.5f ;
		deltaX = VPWidth * 0.5f * (1f + 2f * transform.position.x / VPWidth) - posX ;
		deltaY = VPHeight * 0.5f * (1f - 2f * transform.position.y / VPHeight) - posY ; 
		
		GUISysfontReplacer2_.startSysfontGUI(
			new UnityEngine.Rect( posX, posY, fieldWidth, fieldHeight ),
			-0.01f, guiStyle ,SysFontText.PivotAlignment.TopLeft,false, null);	
			
		// Until the first touch the first overlay shows the default-name message; after that,
		// Update replaces it with curText_ every frame.
		GUISysfontReplacer_.updateSysfont( Singleton<MessageTableAccessor>.Instance.getMessage( "SYSTEM_MSG_LOGIN_DEFAULT_NAME" ) ) ;
	}
	
	// update with execute action, when user hit
	private void Update(){
		if(isFirstTouch_) {
			GUISysfontReplacer_.updateSysfont( curText_ ) ;
		}
	}
	
	// render GUI object
	private void OnGUI() {
		float screenWidth = UnityEngine.Screen.width;
		float screenHeight = UnityEngine.Screen.height;
		UnityEngine.Vector3 position = transform.position;
		
		// calcurate screen position
		UnityEngine.Vector2 charaPos = GUISysfontReplacer2_.GUISysfont();
		
		float posX = charaPos.x ;
		float posY = charaPos.y ;
		
		float bias = ServiceLocator<Configs>.Instance.ScreenBias ;
		// Adds half the difference between the biased size and the plain size; with fieldWidth 100
		// and ScreenBias 1.2, posX moves by (120 - 100) * 0.5 = 10.
		posX += ( fieldWidth*bias - fieldWidth ) *0.5f + deltaX ;
		posY += ( fieldHeight*bias- fieldHeight )*0.5f + deltaY ;
		
		UnityEngine.Vector3 pos = new UnityEngine.Vector3(
			posX,
			posY,
			position.z);
		
		UnityEngine.GUI.skin = loginSkin;
	
		// GUI
		if ( usePasswordField ) {
			GUISysfontReplacer.FontColor clr  = new GUISysfontReplacer.FontColor( loginSkin.textArea ) ;
			// Password mode masks input with '*' and caps it at 24 characters. None of the
			// sanitizing, clamping, button toggling or sounds that follow apply to this branch.
			curText_ = UnityEngine.GUI.PasswordField(
				new UnityEngine.Rect(pos.x, pos.y, fieldWidth,fieldHeight),
				curText_, "*"[0], 24,
				loginSkin.textArea);
			
			clr.resumeColor();
		} else {
			// Naming the control lets GetNameOfFocusedControl below tell when this field gains
			// focus.
			UnityEngine.GUI.SetNextControlName(gameObject.name);
			GUISysfontReplacer.FontColor clr  = new GUISysfontReplacer.FontColor( loginSkin.textField ) ;
			// Keeps the text from before this edit so the sound check below can compare lengths.
			preText_ = curText_;
			// The field accepts maxStrLen + 1 characters, and the Substring below then cuts the
			// text back to maxStrLen.
			curText_ = UnityEngine.GUI.TextArea(
				new UnityEngine.Rect(pos.x, pos.y, fieldWidth,fieldHeight),
				curText_, maxStrLen+1, loginSkin.textField);
			
			clr.resumeColor();
			if(!isFirstTouch_) {
				// The first focus clears the placeholder, switches on the touched state and plays
				// se076.
				if(UnityEngine.GUI.GetNameOfFocusedControl() == gameObject.name) {
					curText_ = string.Empty;
					preText_ = string.Empty;
					isFirstTouch_ = true;
					ServiceLocator<SoundPlayer>.Instance.sePlay("se076");
				}
			}
					
			// A TextArea takes Enter, so carriage returns and line feeds are stripped to keep the
			// value on one line.
			curText_ = curText_.Replace("\r", string.Empty);
			
			curText_ = curText_.Replace("\n", string.Empty);
			
			// Pictorial symbols are replaced with the SP_MSG_REPLACE_CHAR message text that Start
			// loaded.
			curText_ = MakeMiscComponent.replacePictorialSymbol( curText_, 1, surrogateReplace_ );
			
			if(curText_.Length > maxStrLen) {
				curText_ = curText_.Substring(0, maxStrLen);
			}
			
			// After the first touch the decide button is enabled only while the text is non-empty.
			if(isFirstTouch_) {
				if(curText_ == string.Empty) {
					decideButton_.controlIsEnabled = false;
				} else {
					decideButton_.controlIsEnabled = true;
				}
			}
			
			// Typing sounds are throttled. A change plays a sound and sets a 0.2 s countdown, and
			// further changes make no sound until it reaches zero. Time.deltaTime is subtracted on
			// each OnGUI call.
			if( (curText_ != preText_) && (ioElapsedTime <= 0f) ){		
				// A longer text plays se077. A shorter text, or one of equal length whose content
				// changed, plays se078.
				if(curText_.Length > preText_.Length) {
					ServiceLocator<SoundPlayer>.Instance.sePlay("se077");
				}else {
					ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
				}
				ioElapsedTime = 0.2f ;
			}
			ioElapsedTime -= UnityEngine.Time.deltaTime ;
			if (ioElapsedTime < 0f) {
				ioElapsedTime = 0f;
			}
		}
		 
	}
	
	// required for finish login / check validated input data, etc..
	public string CurName {
		get { return curText_; }
		// The decide button takes the value isFirstTouch_ had before this call. The field is then
		// marked as touched, so Start keeps the value and Update keeps showing it.
		set { initText = curText_ = value; decideButton_.controlIsEnabled = isFirstTouch_; isFirstTouch_ = true;/*, definitly decide as input login ID.*/GUISysfontReplacer_.updateSysfont( curText_ ); }
	}
	
	public bool IsNameInputed {
		// True only after a first touch or a CurName assignment, and only while the text is
		// non-empty.
		get { return (isFirstTouch_ && curText_ != string.Empty); }
	}
}
