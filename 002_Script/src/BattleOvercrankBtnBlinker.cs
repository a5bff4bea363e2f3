/*
 * Toggles an "over crank" fast-forward by setting Time.timeScale, and blinks the button while it
 * is on. setOverCrankToggle flips the flag: turning it on applies the given time scale, and
 * turning it off always restores 1. Update fades the button alpha down slowly and back up quickly
 * while over crank is on, and applies the alpha to the button's material every frame.
 */
using UnityEngine;

public class BattleOvercrankBtnBlinker : MonoBehaviour
{
    public GameObject overCrankButton;

    private bool bOverCrank = false;
    private float overCrankBtnAlpha = 1.0f;
    /// <summary>
    /// Sign of the alpha change per frame: -1 fades out and +1 fades in.
    /// </summary>
    private float alphaDirect = -1.0f;
    private float blinkInterval = 1.0f;
    /// <summary>
    /// Fade-in runs at 4 and fade-out at 1, so the button brightens four times faster than it dims.
    /// </summary>
    private float blinkSpeed = 1.0f;



    /// <summary>
    /// UIの初期化
    /// </summary>
    public void setup()
    {
        //オーバークランクを初期化しなおす
        if (BattleEnvironment.getSkipModeEnable())
        {
            // This toggles rather than sets, so if over crank is already on, setup turns it off.
            setOverCrankToggle(1.75f);
        }
    }

    /// <summary>
    /// オーバークランクを強制的に外す
    /// </summary>
    public void offOverCrank()
    {
        if(bOverCrank){
            // The argument is ignored here because the on branch always restores a time scale of
            // 1.
            setOverCrankToggle(1f);
        }
    }

    /// <summary>
    /// オーバークランクのON/OFF切り替え
    /// </summary>
    public void onOverCrankToggle()
    {
        setOverCrankToggle(4.0f);
    }

    /// <summary>
    /// オーバークランク用パラメータのON/OFF
    /// </summary>
    /// <param name="timeScale">タイムスケール 1.0fが通常時 1.0以下で遅くなり1.0以上で早くなる</param>
    private void setOverCrankToggle(float timeScale)
    {

        //タイムスケール制御用トグルボタン
        if (bOverCrank == true)
        {
            // Turning off ignores timeScale and restores normal speed.
            Time.timeScale = 1f;
            overCrankBtnAlpha = 1f;
        }
        else
        {
            overCrankBtnAlpha = 1f;
            Time.timeScale = timeScale;
        }
        bOverCrank = !bOverCrank;
    }

    void Start()
    {
    }

    void Update()
    {
        // オーバークランクボタン
        if (bOverCrank)
        {
            // Time.deltaTime is already multiplied by timeScale, so dividing by Time.timeScale
            // keeps the blink rate in real time. Example: with an interval of 1, a full fade-out
            // takes about 1 real second and a fade-in about 0.25 seconds at any time scale.
            overCrankBtnAlpha += alphaDirect * (Time.deltaTime / blinkInterval) / Time.timeScale * blinkSpeed;
            if (overCrankBtnAlpha <= 0.0f)
            {
                overCrankBtnAlpha = 0.0f;
                // At full transparency the fade reverses and speeds up to 4; at full opacity it
                // reverses again at speed 1.
                alphaDirect = 1.0f;
                blinkSpeed = 4.0f;
            }
            else if (overCrankBtnAlpha >= 1.0f)
            {
                overCrankBtnAlpha = 1.0f;
                alphaDirect = -1.0f;
                blinkSpeed = 1.0f;
            }
        }
        // The color is also written when over crank is off, which keeps the button at the alpha of
        // 1 set by the toggle.
        overCrankButton.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, overCrankBtnAlpha);
    }
}
