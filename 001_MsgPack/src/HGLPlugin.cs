/*
 * Lazily creates one shared plugin instance that links a login callback to a scene controller
 * component. The controller getter looks up a game object named "HGLPlugin" and creates it with an
 * HGLPluginController when it is absent. That component's Awake then registers itself back on this
 * instance. destroy drops both references, so the next access builds fresh ones.
 */
using System;

public class HGLPlugin
{
    /// <summary>
    /// Cast to int by Initialize and passed to the native startup call.
    /// </summary>
    public enum BuildEnv
    {
        KP_BUILD_ENV_TEST = 0, // 開発環境
        KP_BUILD_ENV_REAL = 1,  // 本番環境
    }

    public static HGLPlugin _instance = null;
    /// <summary>
    /// There is no locking: the first reader creates the instance, and after destroy the next
    /// reader makes a new one.
    /// </summary>
    public static HGLPlugin instance
    {
        get
        {
            if (_instance == null) { _instance = new HGLPlugin(); }
            return _instance;
        }
    }

    #region コントローラー
    public HGLPluginController _controller;
    public HGLPluginController controller
    {
        get
        {
            // The lookup is by name on every read, so if that object is renamed or removed, the
            // next read creates another one.
            UnityEngine.GameObject pluginObject = UnityEngine.GameObject.Find("HGLPlugin");
            if (null == pluginObject)
            {
                UnityEngine.GameObject go = new UnityEngine.GameObject("HGLPlugin");
                _controller = go.AddComponent<HGLPluginController>();
            }
            // The object can exist before its Awake has run; Awake is called and the found
            // controller is kept on this instance.
            if (_controller == null)
            {
                // Awakeがまだ呼ばれてない場合コールする
                HGLPluginController found = (HGLPluginController)UnityEngine.Object.FindObjectOfType(typeof(HGLPluginController));
                found.Awake();
                _controller = found;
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
    #endregion

    public interface HGLCallback
    {
        /// <summary>
        /// The arguments come from one comma-separated native message, split in
        /// HGL_DidFinishedHGLogin.
        /// </summary>
        void DidFinishedHGLogin(bool isSuccess, string accId, string ticket, string platform, string hangameName);
    }

    public HGLCallback callback;

    public void destroy()
    {
        // Only the references are cleared; the game object and its controller stay in the scene.
        _instance = null;
        _controller = null;
    }
}
