/*
 * Shows a short message window with a single back button. setup sets size to s and type to c
 * before using them. As a result, changeResoButton swaps the s panel's ok button for a back
 * button, every panel is hidden, and only the s panel is shown with that button centered. The text
 * comes from DirectMessage, or from DialogCode looked up in the message table. When a
 * MessageWindowSceneId is given, the code first passes through a per-scene error mapping. Handlers
 * store a result id, start the close coroutine and run the matching callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class StrategyMessageWindowSmall : WindowBase
{
	// 拠点画面のエラーの種類
	public enum MessageWindowSceneId
	{
		none		= 0,		// NONE
		shop		= 1,		// ショップ
		politic		= 2,		// 政策
		deck		= 3,		// 編成
		battle		= 4,		// 戦略
	}
	
	public enum MessageWindowSize
	{
		s			= 0,
		m			= 1,
		l			= 2,
	}

	public enum MessageWindowType
	{
		a			= 0,
		b			= 1,
		c			= 2,
	}

	// ステータス
	public MessageWindowStatus s_g;
	public MessageWindowStatus m_g;
	public MessageWindowStatus l_g;
	private int buttonYOffset = 12;
	/// <summary>
	/// Holds the message y shift for each MessageWindowSize, indexed by its int value, with one
	/// entry per size.
	/// </summary>
	private int[] messageYOffset = new int[]{ 15, 15, 15 };

	public SpriteText message_g;

	// コールバック
	public delegate void MessageWindowCallback();
	private MessageWindowCallback okCallback_ = null;
	private MessageWindowCallback cancelCallback_ = null;
	private MessageWindowCallback yesCallback_ = null;
	private MessageWindowCallback noCallback_ = null;
	private MessageWindowCallback closeCallback_ = null;

	private MessageWindowStatus active_;
	private MessageWindowSize size_;
	private MessageWindowType type_;
	private Vector3 basePos_;

	public MessageWindowCallback OkButtonCallback
	{
		set
		{
			okCallback_ = value;
		}
	}
	
	public MessageWindowCallback CancelButtonCallback
	{
		set
		{
			cancelCallback_ = value;
		}
	}
	
	public MessageWindowCallback YesButtonCallback
	{
		set
		{
			yesCallback_ = value;
		}
	}
	
	public MessageWindowCallback NoButtonCallback
	{
		set
		{
			noCallback_ = value;
		}
	}
	
	public override bool setup( WindowController.WindowParameter winParam )
	{
		// play accept SE
		ServiceLocator<SoundPlayer>.Instance.sePlay("se068");

		// get Hashtable parameter
		Hashtable param = winParam.hash;
		
		// active window status
		active_ = s_g;
		size_ = MessageWindowSize.s;
		type_ = MessageWindowType.c;

		// This call must follow the size_ assignment, since it indexes messageYOffset by size_. It
		// must also precede the type c branch, which centers the ok_g it replaces.
		changeResoButton();
		
		// hide window
		s_g.gameObject.SetActiveRecursively(false);
		m_g.gameObject.SetActiveRecursively(false);
		l_g.gameObject.SetActiveRecursively(false);
		
		// active window setting
		switch (size_)
		{
		case MessageWindowSize.s:
			active_ = s_g;
			break;
		case MessageWindowSize.m:
			active_ = m_g;
			break;
		case MessageWindowSize.l:
			active_ = l_g;
			break;
		}

		// show window
		active_.gameObject.SetActiveRecursively(true);

		MessageWindowSceneId sceneId = MessageWindowSceneId.none;
		if(param.ContainsKey("MessageWindowSceneId"))
		{
			// Unboxing through int requires the stored value to be a boxed int; any other boxed
			// type throws InvalidCastException.
			sceneId = (MessageWindowSceneId)(int)param["MessageWindowSceneId"];
		}

		// ボタンの状態
		HashAccessor accessor = new HashAccessor(param);
		switch (type_)
		{
		case MessageWindowType.a:
			active_.setButtonStatus(true, true, false, false);
			break;
			
		case MessageWindowType.b:
			active_.setButtonStatus(false, false, true, true);
			break;
		
		case MessageWindowType.c:
			active_.setButtonStatus(false, false, true, false);
			// ok_g here is the back button created in changeResoButton, and only its x is set to
			// 0.
			Vector3 position = active_.ok_g.transform.localPosition;
			position.x = 0f;
			active_.ok_g.transform.localPosition = position;
			break;
			
		default:
			Debug.Log("MessageWindow.setup() : Illegal type ( " + type_ + " )");
			return false;
		}

		// 表示するメッセージ
		if(!param.ContainsKey("DirectMessage"))
		{
			string msgCode = accessor.getString("DialogCode");
			// With a scene id, the DialogCode is mapped first: scene deck with overlap becomes
			// DECK_MSG_ERROR_OVERLAP, which is then looked up. An unknown code maps to
			// string.Empty before the lookup.
			message_g.Text = (sceneId == MessageWindowSceneId.none) ? updateDialog(msgCode) : updateErrorDialog(sceneId, msgCode);
		}	
		else	
		{
			message_g.Text = accessor.getString("DirectMessage");
		}

		basePos_ = message_g.transform.localPosition;

		return true;
	}

	private void changeResoButton()
	{
		Transform tran = message_g.transform;
		// Raises the message by the offset for the current size, which is 15 for s.
		tran.localPosition = new Vector3(tran.localPosition.x, tran.localPosition.y + messageYOffset[(int)size_], tran.localPosition.z);
		
		// The back button calls the same script and method as the original ok button, so the
		// handler that button was wired to still runs.
		GameObject back = GlobalButton.CreateNonLayoutBackButton(
			s_g.transform,
			s_g.ok_g.scriptWithMethodToInvoke,
			s_g.ok_g.methodToInvoke);
		back.GetComponent<UIButton>().SetAnchor(UIButton.ANCHOR_METHOD.TEXTURE_OFFSET);
		back.transform.localPosition = s_g.ok_g.transform.localPosition;

		Vector3 pos = back.transform.localPosition;

		Configs configs = ServiceLocator<Configs>.Instance;
		if (configs.Layout != Configs.LayoutType.Low)
		{
			// Outside the Low layout the button sits 12 above the old ok position; z -0.1 is set
			// in every layout.
			pos.y += buttonYOffset;
		}
		pos.z = -0.1f;

		back.transform.localPosition = pos;
		
		s_g.ok_g = back.GetComponent<UIButton>();
		
		// The new button is parented to the panel itself, not to the Button child, so destroying
		// that child leaves it in place.
		UnityEngine.Object.Destroy(s_g.transform.FindChild("Button").gameObject);
	}

	// メッセージ更新用
	private string updateDialog( string code )
	{			
		MessageTableAccessor accessor = Singleton<MessageTableAccessor>.Instance;
		
		return accessor.getMessage( code );
	}

	private string updateErrorDialog(MessageWindowSceneId sceneId, string code)
	{
		// none and any unlisted id leave the code unmapped; setup sends none through updateDialog
		// instead.
		switch (sceneId) {
			case MessageWindowSceneId.shop: code = getShopErrorCode(code); break;
			case MessageWindowSceneId.politic: code = getPoliticErrorCode(code); break;
			case MessageWindowSceneId.deck: code = getDeckErrorCode(code); break;
			case MessageWindowSceneId.battle: code = getBattleErrorCode(code); break;
		}
		return Singleton<MessageTableAccessor>.Instance.getMessage(code);
	}

	private void onOk()
	{			
		Debug.Log("onOk");

		result_.id = WindowController.WindowResultId.ok;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		Close();
		if (okCallback_ != null)
		{
			okCallback_();
		}
	}
	
	private void onCancel()
	{
		result_.id = WindowController.WindowResultId.cancel;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		Close();
		if (cancelCallback_ != null)
		{
			cancelCallback_();
		}
	}

	private void onYes()
	{
		result_.id = WindowController.WindowResultId.ok;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		Close();
		if (yesCallback_ != null)
		{
			yesCallback_();
		}
	}
	
	private void onNo()
	{
		result_.id = WindowController.WindowResultId.cancel;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		Close();
		if (noCallback_ != null)
		{
			noCallback_();
		}
	}
	
	private void Close()
	{
		Debug.Log("Close");

		StartCoroutine("close", 0.0f);
	}

	/// <summary> メッセージの座標を移動させる </summary>
	public void messageLocate(Vector2 pos)
	{
		// Offsets are measured from basePos_, which is captured at the end of setup, and they do
		// not accumulate across calls.
		Vector3 position = basePos_;
		position.x += pos.x;
		position.y += pos.y;
		message_g.transform.localPosition = position;
	}

	/// <summary> ショップのエラー表示 </summary>
	private string getShopErrorCode(string errorCode)
	{
		// Uses the same mapping as StrategyMessageWindow.getShopErrorCode.
		switch (errorCode) {
			case "lack of costs": 		return "SHOP_MSG_ERROR_LACK_OF_COSTS";
			case "stockBox is full": 	return "SHOP_MSG_ERROR_STOCKBOX_IS_FULL";
			case "not for sale": 		return "SHOP_MSG_ERROR_NOT_FOR_SALE";
			default: break;
		}
		return string.Empty;
	}

	/// <summary> 政策、研究のエラー表示 </summary>
	private string getPoliticErrorCode(string errorCode)
	{
		switch (errorCode) {
			default: break;
		}
		return string.Empty;
	}

	/// <summary> 編成のエラー表示 </summary>
	private string getDeckErrorCode(string errorCode)
	{
		switch (errorCode) {
			case "nonGeneral": 	return "DECK_MSG_ERROR_NOGENERAL";
			case "overlap": 	return "DECK_MSG_ERROR_OVERLAP";
			case "allEmpty": 	return "DECK_MSG_ERROR_ALLEMPTY";
			default: break;
		}
		return string.Empty;
	}

	/// <summary> 戦略画面のエラー表示 </summary>
	private string getBattleErrorCode(string errorCode)
	{
		switch (errorCode) {
			default: break;
		}
		return string.Empty;
	}

}
