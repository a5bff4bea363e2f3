/*
 * Shows a word for the player to type, takes up to eight characters of input, and sends them to
 * the server's captchaVsBattle check before a vs battle. setup must supply writeString. Awake
 * builds the styles and three sysfont replacers, and Start positions them and shows the word and
 * the empty input. OnGUI draws the editable field until completeInput sets isComplete_. The
 * server's answer sets the window result to ok or close and shows a message, and the window closes
 * once that message is dismissed.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;

public class vsSettingMacroProvisionWindow : WindowBase
{
	private const int wordMaxLength_ = 8;
	/// <summary>
	/// Both rects are offsets from the screen centre; x -120 with width 240 centres the input box
	/// horizontally.
	/// </summary>
	private static Rect inputRect_ = new Rect(-120, -16, 240, 30);
	private static Rect wordRect_ = new Rect(-150, -78, 300, 30);
	private const string fieldName_ = "toBattleInput";
	public SpriteText writeWordText_;
	
	private GUIStyle style_;
	private GUIStyle styleInput_;
	private bool isComplete_;

	private string inputString_ = string.Empty;
    private char[] ignoreChar_ = new char[] { '\r', '\n', ' ' };
	private string writeWord_;
	private GUISysfontReplacer sysfontInput_;
	private GUISysfontReplacer sysfontWord_;
	private GUISysfontReplacer sysfontInput2_;
	
	public vsSettingMacroProvisionWindow()
	{
	}



	public override bool setup(WindowController.WindowParameter parameter)
	{
		isComplete_ = false;
		// The cast throws if writeString holds a non-string value.
		writeWord_ = (string)parameter.hash["writeString"];

		return base.setup(parameter);;
	}

	// UnityEngine.MonoBehaviour implements
	private void Awake()
	{
		GUISkin skin = SceneResources.load<GUISkin>("ChatSkin");
		style_ = skin.FindStyle("macroProvision");
		// The input style is a copy of the skin style, so the white 28-point input look leaves the
		// shared style unchanged.
		styleInput_ = new GUIStyle(style_);
		styleInput_.normal.textColor = new Color32(255, 255, 255, 255);
		styleInput_.fontSize = 28;

		sysfontInput_ = new GUISysfontReplacer(gameObject);
		sysfontWord_ = new GUISysfontReplacer(gameObject);
		sysfontInput2_ = new GUISysfontReplacer(gameObject);
    }

	private void Start()
	{
		sysfontInput_.startSysfontGUI(new Rect(GUISysfontReplacer.ScreenPc.x / 2 + inputRect_.x, GUISysfontReplacer.ScreenPc.y / 2 + inputRect_.y, inputRect_.width, inputRect_.height), -0.2f, styleInput_, SysFontText.PivotAlignment.MiddleCenter, false);
		sysfontWord_.startSysfontGUI(new Rect(GUISysfontReplacer.ScreenPc.x / 2 + wordRect_.x, GUISysfontReplacer.ScreenPc.y / 2 + wordRect_.y, wordRect_.width, wordRect_.height), -0.2f, style_, SysFontText.PivotAlignment.MiddleCenter, false);
		// This replacer only supplies the position of the editable TextField in OnGUI; its rect is
		// centred by half the width and height.
		sysfontInput2_.startSysfontGUI(new Rect(GUISysfontReplacer.ScreenPc.x / 2 - inputRect_.width / 2, GUISysfontReplacer.ScreenPc.y / 2 - inputRect_.height / 2, inputRect_.width, inputRect_.height), -0.2f, styleInput_, SysFontText.PivotAlignment.MiddleCenter, false);
		sysfontInput_.updateSysfont(inputString_);
		sysfontWord_.updateSysfont(writeWord_);
		// The word to type is also put on the clipboard.
		AndroidUtil.setClipBoard(writeWord_);
	}

	private void OnGUI()
	{
		Vector2 pos = sysfontInput2_.GUISysfont();
		float screenBias = ServiceLocator<Configs>.Instance.ScreenBias;
		// Shifts the field by half the growth under screenBias. Width 240 at bias 1.5 moves it 60
		// right, and height 30 gives 7.5 minus the fixed 9, so -1.5.
		pos.x += (inputRect_.width * screenBias - inputRect_.width) * 0.5f;
		pos.y += (inputRect_.height * screenBias - inputRect_.height) * 0.5f - 9f;
		Vector2 wordpos = sysfontWord_.GUISysfont();
		Rect rect = new Rect(pos.x, pos.y, inputRect_.width, inputRect_.height);
		Rect wordrect = new Rect(wordpos.x, wordpos.y, wordRect_.width, wordRect_.height);

		if (!isComplete_)
		{
			// text field		
			if (GUI.GetNameOfFocusedControl() == fieldName_)
			{
				Input.imeCompositionMode = IMECompositionMode.Off;
			}
			else
			{
				Input.imeCompositionMode = IMECompositionMode.Auto;
			}
			
			GUI.SetNextControlName(fieldName_);
			GUISysfontReplacer.FontColor fontcolor = new GUISysfontReplacer.FontColor(styleInput_);
			// GUI.TextField caps the text at wordMaxLength_ characters.
			inputString_ = GUI.TextField(rect, inputString_, wordMaxLength_, styleInput_);
			fontcolor.resumeColor();
			
			int index;
			// Keeps only the text before the first CR, LF or space, so "ab cd" becomes "ab".
			if ((index = inputString_.IndexOfAny(this.ignoreChar_)) > -1)
			{
				// 禁止文字をカット
				inputString_ = inputString_.Substring(0, index);
			}
			
			sysfontInput_.updateSysfont(inputString_);
			sysfontWord_.updateSysfont(writeWord_);
		}
	}
	
	public void completeInput()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se001");
		isComplete_ = true;
		
		// UI input stays blocked until the response callback runs.
		UIManager.instance.blockInput = true;

		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) 
		{
			WebApiClient webapi = (WebApiClient)sender;
			
			webapi.captchaVsBattle(inputString_,
				delegate(object result) 
			{
				UIManager.instance.blockInput = false;
				
				if (null == result) return;
				
				bool successful = (bool)((Hashtable)result)["successful"];
				string msg = string.Empty;

				if (successful)
				{
					// result_ is what the window reports when it closes: ok on success and close
					// otherwise.
					result_.id = WindowController.WindowResultId.ok;
					msg = Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_MINO_GOTOBATTLE");
				}
				else
				{
					result_.id = WindowController.WindowResultId.close;
					msg = Singleton<MessageTableAccessor>.Instance.getMessage("VS_MSG_MINO_RETURNPOLITIC");
				}
				
				ServiceLocator<WindowController>.Instance.createMessageWindowCS(msg, true, false, false,
					delegate(WindowController.WindowResult winResult)
					{
						// Starts the coroutine named close with a zero argument, and only from the
						// message window's callback.
						StartCoroutine("close", 0f);					
					}
				);
			});
	    });
    }
}
