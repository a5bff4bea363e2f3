/*
 * Shows a cell's attack and ranking log as a fixed stack of system-font text lines. Start builds
 * 15 or 18 line objects below title_, the count depending on the layout type read in SetupSp,
 * wraps each in a GUISysfontReplacer, and then hides the window. OpenCellLogWindow toggles the
 * window on and off with a sound. update reads "attackLogs" from StrategyDataCache.CellData,
 * clears every line and replays the entries keyed "0", "1" and so on through addLog, which
 * dispatches to the attack or ranking formatter. Lines fill from the top and stop once the buffer
 * is full.
 */
using System.Collections;
using UnityEngine;

public class StrategyCellLog : MonoBehaviour
{
	private const int logTextsCountLow_g		= 15;
	private const int logTextsCountMid_g		= 18;
	
	private const float logTextHeight_g		= 18.0f;
	private const float logTextOffset_g		= 30.0f;
	private const int logFontSize_g			= 25;
	private const int fieldWidth_g			= 483;
	private const int fieldHeight_g			= 20;
	
	/// <summary>
	/// Set in SetupSp, which must run before Start allocates logTexts_ with this size.
	/// </summary>
	private int			logTextsCount_g;
	private readonly Color bTeamColor_g = new Color(1.0f, 0.4745098f, 0.39215687f, 1.0f);
	private readonly Color aTeamColor_g = new Color(0.6117647f, 0.7490196f, 0.9843137f, 1.0f);
	
	private GUISysfontReplacer[]	logTexts_;
	private GUIStyle				style_;
	
	//	行バッファのインデックス
	private int		logIndex_;
	
	public UIButton battleInfo_;
	bool 			openLog_;
	public SpriteText title_;
		
	void Start()
	{
		SetupSp();
		
		GameObject original = SceneResources.load<GameObject>("logText");
		logTexts_ = new GUISysfontReplacer[logTextsCount_g];
		Vector3 pos = new Vector3(-236, title_.transform.localPosition.y - logTextOffset_g ,0);
		for (int i = 0; i < logTextsCount_g; i++)
		{
			GameObject textObj = Instantiate(original) as GameObject;
			textObj.transform.parent = this.transform;
			textObj.transform.localPosition = pos;
			pos.y -= logTextHeight_g;
			
			TextMesh textMesh = textObj.GetComponent<TextMesh>();
			textMesh.text = string.Empty;
			textMesh.name = "line" + i;
			textMesh.renderer.enabled = false;
			
			logTexts_[i] = new GUISysfontReplacer(textObj.gameObject, false);
			logTexts_[i].startSysfontGUI(new Rect(0, 0, fieldWidth_g, fieldHeight_g), -1.0f, style_, SysFontText.PivotAlignment.TOP_LEFT, false);
			logTexts_[i].updateSysfont(string.Empty);
			logTexts_[i].fontObject().transform.localPosition = new Vector3(0, 0, -1);
		}
		// The window starts hidden, which matches openLog_ being false.
		this.gameObject.SetActiveRecursively(false);
	}
	
	void SetupSp()
	{
		openLog_ = false;
		style_ = new GUIStyle(SceneResources.load<GUISkin>("ChatSkin").textField);
		style_.fontSize = 18;
		if (Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout)
		{
			logTextsCount_g = logTextsCountLow_g;
		}
		else
		{
			logTextsCount_g = logTextsCountMid_g;
		}
	}
	
	void OpenCellLogWindow()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		
		if(openLog_ == true)
		{
			this.gameObject.SetActiveRecursively(false);
			openLog_ = false;
		}
		else
		{
			this.gameObject.SetActiveRecursively(true);
			openLog_ = true;
		}	
	}
	
	//	バッファをクリア
	public void clearLog()
	{
		foreach (GUISysfontReplacer l in logTexts_)
		{
			l.updateSysfont(string.Empty);
		}
		// Resets the write position so the next addLogText fills the top line again.
		logIndex_ = 0;
	}
	
	//	ログを追加
	public void addLog(Hashtable log)
	{
		string logType = (string)log["logType"];
		// Unknown logType values add nothing.
		switch (logType)
		{
		case "cellRanking" :
			addRankingLog(log);
			break;
		case "attack" :
			addAttackLog(log);
			break;
		}
	}
	
	private void addAttackLog(Hashtable log)
	{
		string attackerName = (string)log["name"];
		string team = (string)log["team"];
		int score = (int)(double)log["score"];
		// Team "a" gets aTeamColor_g and any other value gets bTeamColor_g.
		Color color = (team == "a") ? aTeamColor_g : bTeamColor_g;
		MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
		string fmt = message.getMessage("STRATEGY_MSG_CELL_LOG_ATTACK_FORMAT");
		
		addLogText(string.Format(fmt, attackerName, score), color);
	}
	
	//	ランキングログを追加
	public void addRankingLog(Hashtable log)
	{
		// Writes a header line, one line per ranker read under keys "0" to Count-1 with rank i+1,
		// and a prize line, all in the team color; a ranking of n entries takes n+2 lines.
		Hashtable ranker = (Hashtable)log["ranker"];
		string team = (string)log["team"];
		int turn = (int)(double)log["turn"];
		
		Color color = (team == "a") ? aTeamColor_g : bTeamColor_g;
		
		MessageTableAccessor message = Singleton<MessageTableAccessor>.Instance;
		
		string teamName = string.Empty;
		if (team == "a")
		{
			teamName = message.getMessage("STRATEGY_MSG_LOG_TEAM_EAST");
		}
		else
		{
			teamName = message.getMessage("STRATEGY_MSG_LOG_TEAM_WEST");
		}
		
		addLogText(string.Format(message.getMessage("STRATEGY_MSG_CELL_LOG_TURN_FORMAT"), turn, teamName), color);
		for (int i = 0; i < ranker.Count; i++)
		{
			Hashtable rankerData  = (Hashtable)ranker[i.ToString()];
			string rankerName 	= (string)rankerData["name"];
			int score		= (int)(double)rankerData["score"];
			
			addLogText(string.Format(message.getMessage("STRATEGY_MSG_CELL_LOG_RANKING_FORMAT"), i+1, rankerName, score), color);
		}
		addLogText(message.getMessage("STRATEGY_MSG_LOG_RECEIVED_PRIZE"), color);
	}
	
	//	単一行のログを追加
	private void addLogText(string msg, Color color)
	{
		// Lines beyond the buffer are dropped, so logIndex_ never passes the buffer length and the
		// modulo below leaves the index as it is.
		if (logIndex_ >= logTexts_.Length)
		{
			return;
		}
		
		GUISysfontReplacer logText = logTexts_[logIndex_++ % logTexts_.Length];
		logText.sysFontText().FontColor = color;
		logText.updateSysfont(msg);
	}
	
	private Hashtable getLog()
	{
		StrategyDataCache dataCache = Singleton<StrategyDataCache>.Instance;
		return (Hashtable)dataCache.CellData["attackLogs"];
	}
	
	public void update()
	{
		Hashtable logs = getLog();
		clearLog();
		
		//	ログの行数が無い場合は更新しない
		int logsCount = logs.Count;
		if (logsCount == 0)
		{
			// With no entries, battleInfo_ is disabled and all lines stay blank.
			battleInfo_.controlIsEnabled = false;
			return;
		}
		battleInfo_.controlIsEnabled = true;
		
		//	ログの行数がBufferより少ない分はBufferに追加する
		logsCount = Mathf.Min(logTexts_.Length, logsCount);
		for (int i = 0; i < logsCount; i++)
		{
			// Stops at the first missing index key, so entries after a gap are not shown.
			if (!logs.ContainsKey(i.ToString()))
			{
				break;
			}
			
			addLog((Hashtable)logs[i.ToString()]);
		}
	}
}
