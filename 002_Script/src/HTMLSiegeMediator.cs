/*
 * Connects the siege page with the server. register stores the completion callback and asks the
 * host to start the page. The page then calls request, which queues a pairings fetch. Each pairing
 * becomes a row of short country names and rank numbers, and rows that include the player's
 * country are flagged. The table goes back to the page as JSON. closeFrame reports bError to the
 * callback, destroys this object and plays a sound. OnGUI draws a debug Close button and a text
 * view of debugRankingStr while bShowDebugBtn is set.
 */
using UnityEngine;
using System;
using System.Collections;

public class HTMLSiegeMediator : HTMLSiegeMediatorBase
{
	/// <summary>
	/// Set by register and invoked once, from closeFrame, before the object is destroyed.
	/// </summary>
	private HTMLSiege.Callback callback = null;

    private float elapsed = 0;
    /// <summary>
    /// Handed to the callback as its isError argument by closeFrame.
    /// </summary>
    private bool bError = false;
    private string imageFileName = string.Empty;
    private bool bFirstUpdate = true;
    protected bool bShowDebugBtn = false;

    /// <summary>
    /// Text built by debugShowRanking and shown in the OnGUI text area; each call appends to it.
    /// </summary>
    protected string debugRankingStr = string.Empty;
    /// <summary>
    /// Must persist across OnGUI calls, because BeginScrollView returns the updated position and
    /// the next frame reads it.
    /// </summary>
    private Vector2 scroll = new Vector2(0, 0);

    public HTMLSiegeMediator()
	{
	}
	
    // ================================================================================
    // Unity 関数
    // ================================================================================

    /**
     * @brief  Unityコールバック関数
	 */
    private void Update()
    {
        if (bFirstUpdate)
        {
        }
    }

    private void OnGUI()
    {
        if (bShowDebugBtn)
        {
            // The debug Close button uses the same closeFrame path as the page, with an empty
            // argument.
            if (GUI.Button(new Rect(30, 250, 150, 32), "Close"))
            {
                this.closeFrame(string.Empty);
            }

            GUILayout.BeginArea(new Rect(400, 30, 450, 450));
            scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(450), GUILayout.Height(450));
            // The text area (1000 high) is taller than the 450-high scroll view, so long text can
            // be scrolled.
            GUILayout.TextArea(debugRankingStr, GUILayout.Width(400), GUILayout.Height(1000));
            GUILayout.EndScrollView();
            GUILayout.EndArea();
        }
    }

    // ================================================================================
    // パブリック関数
    // ================================================================================

    /**
     * @brief  HTML呼び出し
     * @param  HTMLSiege.Callback : callback
     * @return なし
     */
    public void register(HTMLSiege.Callback callback)
    {
        // The callback is stored before the page starts, so a later closeFrame can report to it.
        this.callback = callback;

        AppWrapper.ExternalCall("startSiege", "siege");
    }

	/// ================================================================================
    // 対戦組み合わせ取得
    // ================================================================================

    /**
     * @brief  JavaScriptから呼び出されるRequest
     * @param  string : strFromHTML
     * @return なし
     */
	public void request(string strFromHTML)
	{
        Hashtable hash = new Hashtable();
        // The first comma-separated field comes back as "func" so the page can route the reply; an
        // empty input gives an empty func.
        string[] split = strFromHTML.Split(',');
        hash["func"] = split[0];

        // The player's country id and the country table are read once, here, and captured by the
        // callbacks that run after the queued request completes.
        string myCountryId = Singleton<UserStatus>.Instance.Entry.country_;
        CountrySettingAccessor countryTable = Singleton<CountrySettingAccessor>.Instance;
        ServiceLocator<RpcQueue>.Instance.reliable(delegate (object sender)
        {
            WebApiClient api = (WebApiClient)sender;
            api.siegeGetPairings(delegate (object result)
            {
                Hashtable retHash = result as Hashtable;
                Hashtable pairing = HashAccessFuncs.getHash(retHash, "pairings");
                int i = 0;
                // Pairings are read under the keys "0", "1", "2", and so on; the loop stops at the
                // first missing index, so i ends up as the number of rows.
                while (pairing.ContainsKey(i.ToString()))
                {
                    Hashtable raw = HashAccessFuncs.getHash(pairing, i.ToString());
                    string def0 = HashAccessFuncs.getStr(raw, "defender", "0", string.Empty);
                    string atk0 = HashAccessFuncs.getStr(raw, "attacker", "0", string.Empty);
                    string atk1 = HashAccessFuncs.getStr(raw, "attacker", "1", string.Empty);

                    Hashtable row;
                    // A second attacker makes a three-country row. Ranks come from the index: for
                    // i = 1, def0Rank is 3, atk0Rank is 4 and atk1Rank is 5.
                    if (atk1 != string.Empty)
                    {
                        row = new Hashtable
                        {
                            {"def0", countryTable.getShortCountryNameMessage(def0) },
                            {"atk0", countryTable.getShortCountryNameMessage(atk0) },
                            {"atk1", countryTable.getShortCountryNameMessage(atk1) },

                            {"def0Rank", 2*i+1 },
                            {"atk0Rank", 2*i+2 },
                            {"atk1Rank", 2*i+3 },
                        };
                    }
                    else
                    {
                        row = new Hashtable
                        {
                            {"def0", countryTable.getShortCountryNameMessage(def0) },
                            {"atk0", countryTable.getShortCountryNameMessage(atk0) },
                            { "def0Rank", 2*i+1 },
                            { "atk0Rank", 2*i+2 },
                        };
                    }

                    // Any of the two or three countries matching the player's id marks the row
                    // with isMe = 1; rows without a match carry no isMe key.
                    if (def0 == myCountryId || atk0 == myCountryId || atk1 == myCountryId)
                    {
                        row["isMe"] = 1;
                    }

                    hash[i.ToString()] = row;
                    ++i;
                }
                // size lets the page read rows "0" through size-1.
                hash["size"] = i;

                string jsonString = MiniJSON.JsonEncode(hash);
                AppWrapper.ExternalCall("reseiveMessage", jsonString);

                return;
            });

            return;
        });
    }

    protected virtual void debugShowRanking(Hashtable hash)
    {
        // Reads the same shape that request builds: a size entry and rows keyed by index.
        int size = HashAccessFuncs.getInt(hash, "size");

        debugRankingStr += "size: " + size.ToString() + "\n\n";
        for (int i = 0; i < size; ++i)
        {
            Hashtable row = HashAccessFuncs.getHash(hash, i.ToString());

            debugRankingStr += row.ContainsKey("isMe")? "* ": "  ";
            debugRankingStr += row["def0"].ToString();
            debugRankingStr += " v.s. ";
            debugRankingStr += row["atk0"].ToString();

            // Only the last row also prints atk1.
            if (i+1 == size)
            {
                debugRankingStr += ", " + row["atk1"].ToString();
            }

            debugRankingStr += "\n";
        }
    }

    public void closeFrame(string strFromHTML)
    {
        // The callback runs before Destroy, and Destroy takes effect at the end of the frame, so
        // the sound below still plays.
        if (callback != null)
            callback(bError);

        Destroy(this.gameObject);
        ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
    }
}
