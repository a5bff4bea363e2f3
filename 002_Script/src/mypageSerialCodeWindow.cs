/*
 * Runs a window where the player types a 16-character serial code into four boxes of four
 * characters, sends it to the server and shows what it granted. setup builds the buttons and
 * system-font overlays, then OnGUI redraws the four text fields each frame while mode_ is input,
 * uppercasing and filtering what is typed. The OK button checks the total length, joins the boxes
 * with hyphens and sends the code through the RPC queue. The reply either switches to the result
 * panel or leaves an error message under the boxes. In result mode the same OK handler closes the
 * window with an ok result, while the back button closes it with a close result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mypageSerialCodeWindow : WindowBase{

	/// <summary>
	/// input shows body_g with the text boxes and result shows resultBody_g; onOkButton and OnGUI
	/// branch on this value.
	/// </summary>
	enum InputMode {
		input,
		result,
	};
	/// <summary>
	/// Four boxes of maxLength_g characters each, so InputCheck passes only when every box is full.
	/// </summary>
	const int serialcodeLength = 16;
	private const int field_BoxWidth_g = 96;
	private const int field_BoxHeight_g = 34;
	/// <summary>
	/// Serves both as the character limit of each text field and as the number of boxes, and so
	/// sets the size of both overlay arrays.
	/// </summary>
	private const int maxLength_g = 4;
	/// <summary>
	/// Visible system-font text for each box, placed at the same per-box offsets OnGUI adds, and
	/// given the filtered box contents after every edit.
	/// </summary>
	private GUISysfontReplacer[] SysfontIntroText_;
	/// <summary>
	/// These overlays are all set up at the unshifted base point; OnGUI takes the vector each one
	/// returns as the starting point for its text field.
	/// </summary>
	private GUISysfontReplacer[] SysfontIntroText2_;
	public GUISkin skin_g;

	/// <summary>
	/// Box contents, kept uppercase, filtered by checkTrim and at most four characters long.
	/// </summary>
	private string box1_ = string.Empty;
	private string box2_ = string.Empty;
	private string box3_ = string.Empty;
	private string box4_ = string.Empty;

	InputMode mode_;
	
	public PackedSprite body_g;
	public PackedSprite serial_g;
	public SpriteText title_g;
	public SpriteText message_g;
	public UIButton okButton_g;
	private UIButton returnButton_g;

	public PackedSprite resultBody_g;
	public SpriteText resultTitle_g;
	public SpriteText resultMessage_g;
	public UIButton resultOkButton_g;
	
	private GameObject resourcePrefab_;

	private string argvId_;
	private Hashtable argvHash_;

	public mypageSerialCodeWindow ()
	{

	}
	
	//-----------------------------------------------------------------
	#region setup
	public override bool setup( WindowController.WindowParameter winParam )
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

		argvId_ = winParam.id;
		argvHash_ = winParam.hash;
		title_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_SERIAL_CODE_INPUT");

		// Starts in input so that disp shows the entry panel and OnGUI draws the fields.
		mode_ = InputMode.input;

		SetupSp();

		// Runs after SetupSp because the buttons are created under body and resultBody, so they
		// are hidden or shown together with their panels.
		disp();
		
		return true;
	}
	
	void SetupSp()
	{
		// The back button is a child of body_g, so it is hidden with the input panel; it leads to
		// onReturnButton and a close result.
		GameObject returnBtnObj = GlobalButton.CreateBackButton(body_g.transform, this, "onReturnButton");
		GlobalButton.LayoutRightBottom(returnBtnObj);
		returnButton_g = GlobalButton.GetButton(returnBtnObj);

		// This button and the result-panel OK button both call onOkButton, which tells them apart
		// by mode_.
		GameObject okBtnObj = GlobalButton.CreateNonLayoutDecideButton(base.transform.FindChild("body"), this, "onOkButton");
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos(okBtnObj, new Vector3(0, -108, -1.0f));
		} else {
			// Non-Low layouts place the button lower and stretch the panel base to a height of
			// 350, moved down by 25, to make room for it.
			GlobalButton.SetPos(okBtnObj, new Vector3(0, -133, -1.0f));
			Transform transformBase = base.transform.FindChild("body/base");
			PackedSprite bodyBase = transformBase.GetComponent<PackedSprite>();
			bodyBase.height = 350;
			transformBase.localPosition = new Vector3(0,-25,0);
		}
		okButton_g = GlobalButton.GetButton(okBtnObj);

		GameObject okBtnObjResult = GlobalButton.CreateNonLayoutDecideButton(base.transform.FindChild("resultBody"), this, "onOkButton");
		if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) {
			GlobalButton.SetPos(okBtnObjResult, new Vector3(0, -80, -7.1f));
		} else {
			GlobalButton.SetPos(okBtnObjResult, new Vector3(0, -80, -7.1f));
		}
		resultOkButton_g = GlobalButton.GetButton(okBtnObjResult);

		// Scaled to 1.5 times the screen width and height.
		resultBody_g.SetSize(ServiceLocator<Configs>.Instance.ScreenWidth*1.5f, ServiceLocator<Configs>.Instance.ScreenHeight*1.5f);

		// Sets the font size on the shared text-field style before the overlays below are started
		// with it.
		skin_g.textField.fontSize = 24;
		SysfontIntroText_ = new GUISysfontReplacer[maxLength_g];
		SysfontIntroText_[0] = new GUISysfontReplacer(gameObject,false);
		// The x offsets are -179.5, -59, 59 and 179.5 around the base x of 592; the y offset 35.5
		// equals the box height 34 plus 1.5, matching what OnGUI adds.
		SetupSysfont(SysfontIntroText_[0], -179.5f,35.5f);
		SysfontIntroText_[1] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText_[1], -59f,35.5f);
		SysfontIntroText_[2] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText_[2], 59f,35.5f);
		SysfontIntroText_[3] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText_[3], 179.5f,35.5f);
		
		SysfontIntroText2_ = new GUISysfontReplacer[maxLength_g];
		SysfontIntroText2_[0] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText2_[0],0,0);
		SysfontIntroText2_[1] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText2_[1],0,0);
		SysfontIntroText2_[2] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText2_[2],0,0);
		SysfontIntroText2_[3] = new GUISysfontReplacer(gameObject,false);
		SetupSysfont(SysfontIntroText2_[3],0,0);
	}
	
	void SetupSysfont(GUISysfontReplacer sysfont, float deltaX, float deltaY)
	{
		Vector2 wp;
		// Base point (592, 343) plus the offset; the rect is one box, 96 by 34.
		wp.x = 592 + deltaX;
		wp.y = 343 + deltaY; 
		sysfont.startSysfontGUI(
			                    new Rect(wp.x, wp.y, field_BoxWidth_g, field_BoxHeight_g), -1,
			                    skin_g.textField,
			                    SysFontText.PivotAlignment.center, false);
	}
	#endregion setup
	#region UpdateLoop
	void OnGUI()
	{
		if (mode_ == InputMode.input) {

			// Each anchor overlay returns a vector used as the origin of its field; the same
			// per-box offsets as in SetupSp are then added.
			Vector2 vsysfont0 = SysfontIntroText2_[0].GUISysfont();
			Vector2 vsysfont1 = SysfontIntroText2_[1].GUISysfont();
			Vector2 vsysfont2 = SysfontIntroText2_[2].GUISysfont();
			Vector2 vsysfont3 = SysfontIntroText2_[3].GUISysfont();
			// 5:4への対応
			float sc = ServiceLocator<Configs>.Instance.ScreenBias;
			// Centres the box for a scaled screen: with ScreenBias 1.25, x gains (120 - 96) * 0.5
			// = 12, giving 12 - 179.5 = -167.5, and y gains (42.5 - 34) * 0.5 + 35.5 = 39.75. The
			// rect itself stays 96 by 34.
			vsysfont0.x += ((field_BoxWidth_g*sc)-field_BoxWidth_g)*0.5f -179.5f;
			vsysfont0.y += ((field_BoxHeight_g*sc)-field_BoxHeight_g)*0.5f + field_BoxHeight_g+1.5f;  
			vsysfont1.x += ((field_BoxWidth_g*sc)-field_BoxWidth_g)*0.5f -59f;
			vsysfont1.y += ((field_BoxHeight_g*sc)-field_BoxHeight_g)*0.5f + field_BoxHeight_g+1.5f;  
			vsysfont2.x += ((field_BoxWidth_g*sc)-field_BoxWidth_g)*0.5f +59f;
			vsysfont2.y += ((field_BoxHeight_g*sc)-field_BoxHeight_g)*0.5f + field_BoxHeight_g+1.5f;  
			vsysfont3.x += ((field_BoxWidth_g*sc)-field_BoxWidth_g)*0.5f +179.5f;
			vsysfont3.y += ((field_BoxHeight_g*sc)-field_BoxHeight_g)*0.5f + field_BoxHeight_g+1.5f;  

			Rect rect0 = new Rect(vsysfont0.x, vsysfont0.y, field_BoxWidth_g, field_BoxHeight_g);
			// TextField caps the input at four characters; the text is uppercased before
			// filtering, so lowercase letters survive as their capitals.
			box1_ = GUI.TextField(rect0, box1_ , maxLength_g, SysfontIntroText_[0].inputStyle()).ToUpper();
			box1_ = checkTrim(box1_);
			// The overlay shows the filtered text, not the raw input.
			SysfontIntroText_[0].updateSysfont(box1_);
			
			Rect rect1 = new Rect(vsysfont1.x, vsysfont1.y, field_BoxWidth_g, field_BoxHeight_g);
			box2_= GUI.TextField(rect1, box2_ , maxLength_g, SysfontIntroText_[1].inputStyle()).ToUpper();
			box2_ = checkTrim(box2_);
			SysfontIntroText_[1].updateSysfont(box2_);
			
			Rect rect2 = new Rect(vsysfont2.x, vsysfont2.y, field_BoxWidth_g, field_BoxHeight_g);
			box3_ = GUI.TextField(rect2, box3_ , maxLength_g, SysfontIntroText_[2].inputStyle()).ToUpper();
			box3_ = checkTrim(box3_);
			SysfontIntroText_[2].updateSysfont(box3_);
			
			Rect rect3 = new Rect(vsysfont3.x, vsysfont3.y, field_BoxWidth_g, field_BoxHeight_g);
			box4_ = GUI.TextField(rect3, box4_ , maxLength_g, SysfontIntroText_[3].inputStyle()).ToUpper();
			box4_ = checkTrim(box4_);
			SysfontIntroText_[3].updateSysfont(box4_);
			
		}
	}
		
	/// <summary>
	/// Keeps characters from a set of 18 uppercase letters and ten digits and removes the others in
	/// place. A one-character substring's IndexOfAny gives 0 on a match and -1 otherwise, while
	/// Length - 1 is 0, so only non-matches are removed. For example, "AB1" becomes "A1". An empty
	/// string is returned unchanged.
	/// </summary>
	string checkTrim(string str)
	{
		char[] string_array = new char[] { 'A', 'C', 'E', 'F', 'G', 'H', 'J', 'K',
			'L', 'N', 'P', 'Q', 'R', 'T', 'U', 'W',
			'X', 'Y', '0', '1', '2', '3', '4', '5',
			'6', '7', '8', '9'}; 
		
		
		if(str.Length > 0){
			for(int i = 0; i < str.Length; i++){
				string testStr = str.Substring(i,1);
				int matchIndex = testStr.IndexOfAny(string_array);
				if(matchIndex != testStr.Length-1){
					str = str.Remove(i,1);
				}
			}
		}
		
		return str;
	}
	
	
	void disp()
	{
		// SetActiveRecursively also toggles every child, including the buttons created in SetupSp.
		body_g.gameObject.SetActiveRecursively( mode_ == InputMode.input);
		resultBody_g.gameObject.SetActiveRecursively( mode_ == InputMode.result);
	}

	#endregion UpdateLoop

	#region public

	void onResultClose()
	{
		// Reached only from result mode through onOkButton.
		result_.id = WindowController.WindowResultId.ok;
		Close();
	}

	void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		Close();
	}

	void Close(){
		// Starts the coroutine named close by name; result_.id must be set first, as both callers
		// do.
		StartCoroutine("close", 0.0f);
	}
	
	void onOkButton()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");		
		// In input mode the button submits the code; in result mode it closes the window.
		if (mode_ == InputMode.input) {
			if(InputCheck()){
				sendSerialCode();
			}
		} else {
			onResultClose();
		}
	}
	
	bool InputCheck()
	{
		bool ret = true;
		// Only the total length is checked. Because each box caps at four characters, a total of
		// 16 means all four are full; for example, 4 + 4 + 4 + 3 = 15 shows the red error.
		int length_sum = box1_.Length+box2_.Length+box3_.Length+box4_.Length;
		if( length_sum < serialcodeLength ){
			message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR" );
			message_g.Color = Color.red;
			ret = false;
		}else{
			// Clears any earlier error before the code is sent.
			message_g.Text = string.Empty;
			message_g.Color = Color.white;
		}
		
		return ret;
	}
	
	void sendSerialCode()
	{
		// For example, boxes ACEF, 0123, ... give ACEF-0123-..., 19 characters with three hyphens.
		string serialcode = box1_+"-"+box2_+"-"+box3_+"-"+box4_;

		// Both buttons stay disabled until the reply arrives, and are enabled again in the
		// callback after resultSerialCode has run.
		okButton_g.controlIsEnabled = false;
		returnButton_g.controlIsEnabled = false;

		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {			WebApiClient webApi = (WebApiClient) sender;			webApi.useEventcode( serialcode, delegate( object result ) {				Hashtable hash = (Hashtable)result;

				resultSerialCode( hash );			
				
				okButton_g.controlIsEnabled = true;
				returnButton_g.controlIsEnabled = true;

			} );
		} );
		
	}

	/// <summary>
	/// Branches on the reply's error string. An empty string means success; ban switches to the
	/// result panel with a failure message; the other errors keep the input panel up and write a
	/// message under the boxes.
	/// </summary>
	void resultSerialCode( Hashtable hash )
	{
		HashAccessor ha = new HashAccessor( hash );

		string error = ha.getString("error");
		string name = ha.getString("name");
		switch(error) {
		// On success the title is the reply's name, and each itemIds key becomes a line of item
		// name, the cross message and the count parsed as an int.
		case "":
			body_g.gameObject.SetActiveRecursively(false);
			resultBody_g.gameObject.SetActiveRecursively(true);
			resultTitle_g.Text = name;
			Hashtable itemIdsHash = (Hashtable)hash["itemIds"];
			string itemLsit = string.Empty;
			if(itemIdsHash !=null){
				foreach( string itemId in itemIdsHash.Keys ){
					itemLsit = itemLsit + Singleton<ItemsTableAccessor>.Instance.getName(itemId) + 
								 Singleton<MessageTableAccessor>.Instance.getMessage( "SYSTEM_MSG_CROSS" ) + 
								 int.Parse(itemIdsHash[itemId].ToString()) +"\n";
				}
			}
			// The item lines are followed by a blank line and the inbox notice.
			resultMessage_g.Text = itemLsit +"\n" + Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ITEM_INBOX" );
			// The panels are toggled directly above rather than through disp; OnGUI stops drawing
			// fields from the next frame on.
			mode_ = InputMode.result;
			break;
		case "ban":
			body_g.gameObject.SetActiveRecursively(false);
			resultBody_g.gameObject.SetActiveRecursively(true);
			resultMessage_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR_FAILED" );
			mode_ = InputMode.result;
			break;
		// These errors leave mode_ at input, so the player can edit the code and send it again.
		case "expire":
			message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR_TIME_OVER" );
			break;
		case "used":
			message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR_USED" );
			break;
		case "decode":
			message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR_UNKNOWN" );
			break;
		// Any unrecognised error string gets the same message as decode.
		default:
			message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage( "MYPAGE_MSG_SERIAL_CODE_ERROR_UNKNOWN" );
			break;			
		}
	}
	
	
	void onReturnButton()
	{
		onClose();
	}
	
	#endregion
}
