using UnityEngine;

/// <summary>
///  COG入口クラス
/// </summary>
public class COGPlugin {
    /// <summary>
	/// 通知のコールバック
	/// </summary>
	public interface COGCallback
	{
		void DidFinishedCOGLogin(bool isSuccess, string authCode);
	};
	
	/// <summary>
	/// 登録環境種類
	/// </summary>
	public enum BuildEnv {
		COGBuildEnvDev = 0,
		COGBuildEnvPre,
		COGBuildEnvWWW,
	};
	
	/// <summary>
	/// コールバック
	/// </summary>
	public COGCallback callback;
	
	public static COGPlugin _instance;
	
	public COGPluginController _controller;
	
	/// <summary>
	/// Created on first access and kept until destroy() clears it.
	/// </summary>
	public static COGPlugin instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new COGPlugin();
			}
			return _instance;
		}
	}
	
	public COGPluginController controller
	{
		get
		{
			// With no "COGPlugin" object, one is made; AddComponent runs its Awake, which
			// registers it as the controller.
			GameObject gameObj = GameObject.Find("COGPlugin");
			if (null == gameObj)
			{
				
				GameObject pluginObject = new GameObject("COGPlugin");
				
				_controller = pluginObject.AddComponent<COGPluginController>();
			}
			if (_controller == null)
			{
				// If the object exists but nothing is registered, Awake is called and the
				// controller that is found is registered with this instance.
				COGPluginController controller = (COGPluginController)GameObject.FindObjectOfType(typeof(COGPluginController));
				
				controller.Awake();
				_controller = controller;
			}
			
			return _controller;
		}
		
		set
		{
			if (_controller == value)
			{
				return;
			}
			
			_controller = value;
		}
	}
	
	/**
	 * 破棄
	 */
	public void destroy()
	{
		// Both are cleared so the next access builds a new instance and looks up the controller
		// again.
		_instance = null;
		_controller = null;
	}
}
