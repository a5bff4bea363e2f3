/*
 * Shows a yes/no confirmation page in a browser frame on a new GameObject and hands the caller's
 * callback the chosen answer when the page closes.
 */
using UnityEngine;
using System.Collections;

public class ChatConfirmRenderer : BrowserProxy {
	private static readonly string htmlName_g = "chatConfirm/confirm.html";
	private static readonly string frameName_g = "chatConfirm_frame";

	public enum Result {
		yes,
		no
	}
	public delegate void CloseCallback(Result result);

	Result result_ = Result.no;
	
	public static void open(CloseCallback callback) {
		GameObject rendererObject = new GameObject("ChatConfirmRenderer");
		ChatConfirmRenderer renderer = rendererObject.AddComponent<ChatConfirmRenderer>();
	
		renderer.openImpl(callback);
	}
	
	void openImpl(CloseCallback callback) 
	{
		// The lambda reads result_ at close time, so it reports the last button pressed, or no if
		// neither was pressed.
		base.open(htmlName_g, frameName_g, () => callback(result_));
	}
	
	protected override void setup() {
		bind("yes", onPushYesButton);
		bind("no", onPushNoButton);
	}
	
	void onPushYesButton(Hashtable argv, BrowserProxy.Callback callback) 
	{
		result_ = Result.yes;
		callback(null);
	}
	
	void onPushNoButton(Hashtable argv, BrowserProxy.Callback callback) 
	{
		result_ = Result.no;
		callback(null);
	}
}
