/*
 * Drives the collection quest scene. It fades in, waits for the quest data cache to be ready, and
 * then plays a fixed quest script whose commands are bound to the HUD controller. OnDestroy stops
 * the script and clears the shared script environment, and Update toggles the debug log window
 * with the D key.
 */
using UnityEngine;

//----------------------------------------------------------------------
// 収集クエストのメインコンポーネント.
//----------------------------------------------------------------------

public class Quest : MonoBehaviour
{
	public static readonly string scriptName_g = "stq0_main_01";//normal型(チュートリアル終了時以外)はステージ1エリア1で動作させています


    // スクリプトプレイヤー.
    private ScriptPlayer scriptPlayer_ = new ScriptPlayer();

    private DebugMenuVisibleChecker dmvChecker;

    private QuestScriptCommand scriptCommand_;

    public QuestHUDController hudController_;

    private const int buttonHeight = 50;

    //----------------------------------------------------------------------

    void Awake()
    {
        // フェードインさせる.
        ServiceLocator<Fader>.Instance.play(1.0f, 0);

        // 砂時計を非表示にするために必ずリセットする
        StatusView.timerViewSetting_g = true;
    }

    //----------------------------------------------------------------------
        
    void Start()
    {
        // setup runs only once QuestDataCache calls it back, so scriptCommand_ stays null until
        // then.
        Singleton<QuestDataCache>.Instance.setup(setup);
    }

    private void setup()
    {
        scriptPlayer_.setup(true, true, true);
        scriptCommand_ = new QuestScriptCommand(scriptPlayer_.Environment, hudController_);
        scriptPlayer_.play(scriptName_g, delegate() {print("end");});
        scriptCommand_.Layouter = scriptPlayer_.Layouter;
    }

    //----------------------------------------------------------------------
    
    void OnDestroy()
    {
        // スクリプトプレイヤーをクリア.
        scriptPlayer_.stop();
        scriptPlayer_ = null;

        // The null check covers a scene that is destroyed before the cache callback arrives.
        if (scriptCommand_ != null)
        {
            scriptCommand_.clear();
            scriptCommand_ = null;
        }
    	
    	Singleton<Script.Environment>.clear();
    }
    
    void Update()
    {
	bool buildFlag= true;

        // デバッグキー.
        if (null == Script.StanderdLibrary.debugLog_g) {   return; }
        if (Input.GetKeyDown(KeyCode.D))
        {
        	// XOR with true flips the window between shown and hidden on each press.
        	Script.StanderdLibrary.debugLog_g.showWindow_ ^= buildFlag;
        }
    }
}
