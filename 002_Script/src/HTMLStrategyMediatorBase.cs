/*
 * Shared plumbing for the strategy mediators. It holds the callback, the call-origin flag and a
 * StrategyLogAnalizer that subclasses drive in their register. request reloads any RankingPicker
 * in the scene, decodes the page's JSON string and hands the table to the virtual requestCore,
 * where subclasses build their reply. closeFrame passes the first comma-separated field to the
 * callback, destroys the object and plays a sound. While bShowDebugBtn is set, OnGUI offers Close,
 * Next and Pre buttons.
 */
using UnityEngine;
using System;
using System.Collections;

public class HTMLStrategyMediatorBase : HTMLCore
{
    protected HTMLStrategy.Callback callback = null;
    protected bool bCallFromStrategy = false;

    protected float elapsed = 0;
    protected bool bError = false;
    protected bool bShowDebugBtn = false;
    protected bool bDebug = false;

    /// <summary>
    /// Each mediator owns its own analyzer, created together with the component.
    /// </summary>
    protected StrategyLogAnalizer analizer = new StrategyLogAnalizer();

    protected bool bFirstUpdate = true;
    protected string debugRankingStr = string.Empty;
    protected Vector2 scroll = new Vector2(0, 0);

    public HTMLStrategyMediatorBase()
	{
	}

    public void setDebug(bool isDebug)
    {
        bDebug = isDebug;
    }

    private void OnGUI()
    {
        if (bShowDebugBtn)
        {
            if (GUI.Button(new Rect(30, 250, 150, 32), "Close"))
            {
                this.closeFrame(string.Empty);
            }
            if (GUI.Button(new Rect(30, 350, 150, 32), "Next"))
            {
                // Next and Pre build the same JSON shape the page sends and go through request, so
                // the subclass's requestCore answers them.
                Hashtable hash = new Hashtable
                {
                    {"request", StrategyLogAnalizer.g_next }
                };
                string request = MiniJSON.JsonEncode(hash);
                this.request(request);
            }
            if (GUI.Button(new Rect(30, 380, 150, 32), "Pre"))
            {
                Hashtable hash = new Hashtable
                {
                    {"request", StrategyLogAnalizer.g_pre }
                };
                string request = MiniJSON.JsonEncode(hash);
                this.request(request);
            }

            GUILayout.BeginArea(new Rect(300, 30, 550, 450));
            scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(550), GUILayout.Height(450));
            GUILayout.TextArea(debugRankingStr, GUILayout.Width(500), GUILayout.Height(2000));
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
    }

    private void Update()
    {
        if (bFirstUpdate)
        {
        }
    }

    public void request(string strFromHTML)
    {
        // 順位取得
        RankingPicker picker = GameObject.FindObjectOfType(typeof(RankingPicker)) as RankingPicker;
        // FindObjectOfType returns null when no RankingPicker is in the scene, and the reload is
        // skipped.
        if (null != picker)
        {
            picker.reload();
        }

        // The decoded value is cast with as, so JSON that is not an object yields null, which
        // requestCore receives.
        Hashtable jsonHash = MiniJSON.JsonDecode(strFromHTML) as Hashtable;

        this.requestCore(jsonHash);
    }

    /// <summary>
    /// Empty in the base class; subclasses override it to build and send their reply.
    /// </summary>
    protected virtual void requestCore(Hashtable inHash)
    {
    }

    public void closeFrame(string strFromHTML)
    {
        if (callback != null)
        {
            // An empty argument gives the callback an empty string.
            string[] split = strFromHTML.Split(',');
            callback(split[0]);
        }

        Destroy(this.gameObject);
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
    }
}
