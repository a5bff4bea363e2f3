/*
 * Error dialog window: it reads "ErrorCode" from the window parameters, turns it into a message id
 * chosen by the window id, and shows that message through MessageTableAccessor. For a listed
 * window id, an unknown code becomes an empty message id. For any other window id, the raw code is
 * looked up as the message id.
 */
using UnityEngine;

public class ErrorDialog : WindowBase
{
	public SpriteText message_g;

	public override bool setup(WindowController.WindowParameter winParam)
	{
		HashAccessor accessor = new HashAccessor(winParam.hash);
		string error = accessor.getString("ErrorCode");
		// A window id not listed here leaves the raw error code as the message id.
		switch (winParam.id)
		{
		case "Shop":
			error = getShopErrorCode(error);
			break;
		case "Politic":
			error = getPoliticErrorCode(error);
			break;
		case "Deck":
			error = getDeckErrorCode(error);
			break;
		case "Battle":
			error = getBattleErrorCode(error);
			break;
		}
		message_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage(error);
		return (true);
	}

	private void onClose()
	{
		// The result id is set before the "close" coroutine starts, so the caller sees close.
		result_.id = WindowController.WindowResultId.close;
		this.Close();
	}
	
	private void Close()
	{
		// Starts the coroutine by name with a delay argument of 0.
		base.StartCoroutine("close", 0f);
	}
	
	private string getShopErrorCode(string errorCode)
	{
	    switch (errorCode)
		{
		case "lack of costs":
			return ("SHOP_MSG_ERROR_LACK_OF_COSTS");
		case "stockBox is full":
			return ("SHOP_MSG_ERROR_STOCKBOX_IS_FULL");
		case "not for sale":
			return ("SHOP_MSG_ERROR_NOT_FOR_SALE");
		}
		// Unknown shop codes give an empty message id.
		return (string.Empty);
	}

	private string getPoliticErrorCode(string errorCode)
	{
		switch (errorCode)
		{
		}
		return (string.Empty);
	}

	private string getDeckErrorCode(string errorCode)
	{
		switch (errorCode)
		{
		case "nonGeneral":
			return ("DECK_MSG_ERROR_NOGENERAL");
		case "overlap":
			return ("DECK_MSG_ERROR_OVERLAP");
		case "allEmpty":
			return ("DECK_MSG_ERROR_ALLEMPTY");
		}
		// Unknown deck codes give an empty message id.
		return string.Empty;
	}
	
	private string getBattleErrorCode(string errorCode)
	{
		switch (errorCode)
		{
		}
		return (string.Empty);
	}
}
