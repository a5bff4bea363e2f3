/*
 * Shows a skipped battle's result, revealing five round results one at a time before the totals.
 * setup hides every result element and disables OK and Cancel. setupResult fills in names, types,
 * countries, round and battle decisions and stats, then sets initFlag so Update starts the reveal.
 * When the fifth round is shown, the totals and the battle decision appear, both buttons are
 * enabled and a win or lose sound plays. Tapping the mask jumps straight to that final state. onOk
 * and onCancel set the window result, start the close coroutine and then run the optional
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SkipBattleResult : WindowBase 
{
	public SysFontText attackerName_g;
	public SysFontText defenderName_g;
	public PackedSprite attackerType_g;
	public PackedSprite defenderType_g;
	public SpriteText attackerCountry_g;
	public SpriteText defenderCountry_g;
	public SpriteText attackerHonor_g;
	public SpriteText defenderHonor_g;

	public SpriteText skillCountSubject_g;
	public SpriteText skillCountNum_g;
	public SpriteText battlePointSubject_g;
	public SpriteText battlePointNum_g;
	public SpriteText successionWinCountSubject_g;
	public SpriteText successionWinCountNum_g;

	public PackedSprite battleDecision_g;
	public MessageWindowStatus l_g;

	public PackedSprite[] roundDecision_A;
	public PackedSprite[] roundDecision_D;

	public delegate void MessageWindowCallback();
	MessageWindowCallback okCallback_ = null;
	MessageWindowCallback cancelCallback_ = null;

	private int consecutiveWin; //連勝数
	private long skillCount;//獲得経験値
	private int battlePoint;//戦功
	private bool isWin;
	private bool initFlag = false;
	/// <summary>
	/// Seconds between round reveals.
	/// </summary>
	private float interval = 0.15f;
	private float lastTime;
	private static Dictionary<string, int> bim = null;
	private int drawCount = 0;
	private bool effectSkipFlag = false;

	public MessageWindowCallback OkButtonCallback
	{
		set
		{
			this.okCallback_ = value;
		}
	}

	public MessageWindowCallback CancelButtonCallback
	{
		set
		{
			this.cancelCallback_ = value;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Does nothing until setupResult has run, and stops once all five rounds are shown.
		if (!initFlag || drawCount >= 5) 
		{
			return;
		}

		float nowTime = UnityEngine.Time.time;
		float interval_self = interval;
		// The fifth round waits three intervals, 0.45 seconds instead of 0.15.
		if (drawCount == 4) 
		{
			interval_self = interval * 3.0f;
		}

		// lastTime starts at the moment setupResult ran, so the first round appears one interval
		// later.
		if ((nowTime - lastTime) > interval_self) 
		{
			lastTime = nowTime;
			this.roundDecision_A[drawCount].Hide (false);
			this.roundDecision_D[drawCount].Hide (false);
			this.drawCount++;
		}

		// Runs on the frame drawCount reaches 5; the early return above keeps it from repeating.
		if(drawCount == 5)
		{
			skillCountSubject_g.Hide(false);
			skillCountNum_g.Hide(false);
			battlePointSubject_g.Hide(false);
			battlePointNum_g.Hide(false);
			successionWinCountSubject_g.Hide(false);
			successionWinCountNum_g.Hide(false);
			this.battleDecision_g.Hide (false);
			this.l_g.OkButtonEnabled = true;
			this.l_g.CancelButtonEnabled = true;

			if (isWin) 
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se086" );	
			} 
			else 
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se087" );	
			}
		}
	}

	public override bool setup(WindowController.WindowParameter winParam)
	{
		Hashtable info = winParam.hash;

		this.attackerName_g = MakeMiscComponent.changeTextMeshToSysFontText(this.transform.FindChild("name_a").gameObject, 18, SysFontText.PivotAlignment.UpperLeft, SysFont.Alignment.Left, 1, 10);
		this.defenderName_g = MakeMiscComponent.changeTextMeshToSysFontText(this.transform.FindChild("name_b").gameObject, 18, SysFontText.PivotAlignment.UpperLeft, SysFont.Alignment.Left, 1, 10);
		this.attackerName_g.Text = string.Empty;
		this.defenderName_g.Text = string.Empty;

		this.attackerType_g.Hide (true);
		this.defenderType_g.Hide (true);

		this.attackerCountry_g.text = string.Empty;
		this.defenderCountry_g.text = string.Empty;
		this.attackerHonor_g.text = string.Empty;
		this.defenderHonor_g.text = string.Empty;
		this.skillCountNum_g.text = string.Empty;
		this.battlePointNum_g.text = string.Empty;
		this.successionWinCountNum_g.text = string.Empty;

		skillCountSubject_g.Hide(true);
		skillCountNum_g.Hide(true);
		battlePointSubject_g.Hide(true);
		battlePointNum_g.Hide(true);
		successionWinCountSubject_g.Hide(true);
		successionWinCountNum_g.Hide(true);

		this.battleDecision_g.Hide (true);

		// Both round arrays must hold at least five elements.
		for (int i = 0; i < 5; i++) 
		{
			this.roundDecision_A [i].Hide (true);
			this.roundDecision_D [i].Hide (true);
		}

		this.l_g.OkButtonEnabled = false;
		this.l_g.CancelButtonEnabled = false;

		// A mask tap skips the reveal instead of closing the window.
		this.setMaskCollisionCallback(this.skipEffect);

		return true;
	}

	/// <summary>
	/// Must be called after setup, which creates the SysFontText name fields. roundDecision needs
	/// at least five entries; true gives the attacker a win and the defender a loss for that round.
	/// </summary>
	public void setupResult(bool isWin, 
	                        string name_a, 
	                        string type_a, 
	                        string country_a, 
	                        string name_d, 
	                        string type_d, 
	                        string country_d, 
	                        bool[] roundDecision, 
	                        int battlePoint,
	                        int consecutiveWin,
	                        int skillCount)
	{
		CountrySettingAccessor csa = Singleton<CountrySettingAccessor>.Instance;

		attackerName_g.Text = name_a;
		defenderName_g.Text = name_d;

		this.attackerType_g.PlayAnim (getType (type_a));
		this.attackerType_g.Hide (false);

		this.defenderType_g.PlayAnim (getType (type_d));
		this.defenderType_g.Hide (false);

		// Country text stays empty if the accessor is unavailable.
		if(csa != null) attackerCountry_g.text = csa.getDoubleCountryNameMessage(country_a);
		if(csa != null) defenderCountry_g.text = csa.getDoubleCountryNameMessage(country_d);

		this.battlePoint = battlePoint;
		this.consecutiveWin = consecutiveWin;
		this.skillCount = skillCount;
		this.isWin = isWin;

		for (int i = 0; i < 5; i++) 
		{
			if (roundDecision [i]) 
			{
				this.roundDecision_A [i].PlayAnim ("win");
				this.roundDecision_D[i].PlayAnim("lose");
			}
			else 
			{
				
				this.roundDecision_A [i].PlayAnim ("lose");
				this.roundDecision_D[i].PlayAnim("win");
			}
			
		}
		if(isWin)
		{
			this.battleDecision_g.PlayAnim("win");
		}
		else
		{
			this.battleDecision_g.PlayAnim("lose");
		}

		skillCountNum_g.text = skillCount.ToString();
		battlePointNum_g.text = battlePoint.ToString();
		successionWinCountNum_g.text = consecutiveWin.ToString();

		drawCount = 0;
		// Restarts the reveal timer from this moment.
		lastTime = UnityEngine.Time.time;

		this.initFlag = true;
	}

	private void onOk()
	{
		Debug.Log ("onOk");
		
		this.result_.id = WindowController.WindowResultId.ok;
		this.IsCloseSePlay = false;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		this.Close ();

		if (okCallback_ != null) 
		{
			// Runs right after the close coroutine is started.
			okCallback_ ();
		}
	}
	
	private void onCancel()
	{
		this.result_.id = WindowController.WindowResultId.cancel;
		this.IsCloseSePlay = false;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");	
		// Only cancel stops the BGM, using 0.25 as its argument.
		ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(0.25f);
		this.Close();

		if (cancelCallback_ != null) 
		{
			cancelCallback_ ();
		}
	}

	private void skipEffect()
	{
		// Ignored after a skip or after Update has finished the reveal; setting drawCount to 5
		// below also stops Update, so the result sound plays once.
		if (effectSkipFlag || 5 <= drawCount) return;

		effectSkipFlag = true;

		for(int i=0; i<5; ++i)
		{
			this.roundDecision_A [i].Hide (false);
			this.roundDecision_D [i].Hide (false);
		}

		skillCountSubject_g.Hide(false);
		skillCountNum_g.Hide(false);
		battlePointSubject_g.Hide(false);
		battlePointNum_g.Hide(false);
		successionWinCountSubject_g.Hide(false);
		successionWinCountNum_g.Hide(false);
		
		this.battleDecision_g.Hide (false);
		this.l_g.OkButtonEnabled = true;
		this.l_g.CancelButtonEnabled = true;
		drawCount = 5;

		if (isWin) 
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se086" );	
		} 
		else 
		{
			ServiceLocator<SoundPlayer>.Instance.sePlay( "se087" );	
		}
	}

	private void Close()
	{
		Debug.Log ("Close");
		                
		this.StartCoroutine("close", 0f);
	}

	/// <summary>
	/// Converts an attribute to the animation name for the type sprite; an unknown attribute gives
	/// null.
	/// </summary>
	private string getType(string attribute)
	{
		switch (attribute) 
		{
			case "human":
				return "HUM";
			case "oni":
				return "ONI";
			case "evil":
				return "GENMA";
			default:
				return null;
		}
	}
}
