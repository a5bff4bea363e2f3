/*
 * Opens an item inventory dialog through WindowController and reports the player's choice through
 * a callback. All four setup overloads lead to the full one, defaulting canUse to true or wrapping
 * a no-argument callback. Setup disables map swiping, script skipping and script clicks, and
 * onResult restores them after the callback and the self-destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleInventory : MonoBehaviour
{
	private static readonly string prefabName_g = "SimpleInventoryDialog"; ///< インベントリウィンドウプレハブ名
	
	public delegate void CallbackVoid();
	public delegate void Callback(string itemId, bool isUse, Hashtable itemList);

	private Callback callback_;

	private SingleUICameraSwitcher cameraSwitcher_ = new SingleUICameraSwitcher();
	private PoliticMapCamera politicMapCamera_;
	private bool scriptIsClickEnable_;
	
	/// <summary>
	/// The wrapper ignores the selection and just calls the no-argument callback.
	/// </summary>
	public void setup(string title, List<string> itemIds, CallbackVoid callback)
	{
		setup(title
		      , itemIds
		      , true
		      , delegate(string itemId, bool isUse, Hashtable itemList)
		      {
			callback();
		});
	}
	
	public void setup(string title, List<string> itemIds, Callback callback)
	{
		setup(title, itemIds, true, callback);
	}
	
	public void setup(string title, List<string> itemIds, bool canUse, CallbackVoid callback)
	{
		setup(title
		      , itemIds
		      , canUse
		      , delegate(string itemId, bool isUse, Hashtable itemList)
		      {
			callback();
		});
	}

	//初期化処理
	public void setup(string title, List<string> itemIds, bool canUse, Callback callback)
	{
		Hashtable hash = new Hashtable() {
			{ "title", title },
			{ "itemIds", itemIds },
			{ "canUse", canUse },
		};
		
		callback_ = callback;
		// During a scene change the callback fires at once with "none", false and null, and none
		// of the state below is changed.
		if (ServiceLocator<StreamingSceneChanger>.Instance.IsRunning)
		{
			callback_("none", false, null);
			return;
		}
		
		StatusView.Instance.IsMask = true;
		UIManager.instance.blockInput = false;
		Script.Layouter.isAutoSkip_ = false;
		Script.Layouter.isFullAutoSkip_ = false;
		// The click flag is saved so onResult can restore its previous value instead of forcing it
		// on.
		scriptIsClickEnable_ = Script.Layouter.isClickEnable_;
		Script.Layouter.isClickEnable_ = false;
		politicMapCamera_ = FindObjectOfType(typeof(PoliticMapCamera)) as PoliticMapCamera;
		if(null != politicMapCamera_)
		{
			politicMapCamera_.CanSwipe = false;
		}
		
		cameraSwitcher_.setup(ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.Camera);
		//ウィンドウを構築.
		ServiceLocator<WindowController>.Instance.create(prefabName_g, prefabName_g, hash, 
		           true, false, false, onResult);
	}
	
	//ウィンドウからのリザルト.
	void onResult(WindowController.WindowResult result)
	{
		//リザルトを受け取る.
		string useItemId = "none";
		// With no hash or missing keys, the callback gets "none", false and null.
		System.Collections.Hashtable useItemList = null;
		bool isUse = false;
		
		Hashtable hash = result.hash;
		if(null != hash){
			if(hash.ContainsKey("itemId")){
				useItemId = (string)hash["itemId"];
			}
			if (hash.ContainsKey("isUse")){
				isUse = (bool)hash["isUse"];
			}
			if(hash.ContainsKey("list")){
				useItemList = (Hashtable)hash["list"];
			}
		}
		
		//コールバックを呼び出します.
		callback_(useItemId, isUse, useItemList);

		//自分自身を削除.
		GameObject.DestroyObject(gameObject);
		// Unity defers object destruction to the end of the frame, so the cleanup below still runs
		// after DestroyObject.
		cameraSwitcher_.clear();
		StatusView.Instance.IsMask = false;
		UIManager.instance.blockInput = false;
		Script.Layouter.isClickEnable_ = scriptIsClickEnable_;
		if(null != politicMapCamera_)
		{
			politicMapCamera_.CanSwipe = true;
			politicMapCamera_ = null;
		}
	}
}
