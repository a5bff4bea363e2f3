/*
 * Fills the detail panel for the selected raid boss, first hiding every child. For a finished boss
 * (punish or escape) only the own or friend end-of-battle buttons are shown. For an active boss
 * the status texts, battle buttons and a newly built HP bar are shown, and Start and setBoss place
 * the status block and HP bar for non-Low layouts.
 */
using UnityEngine;

public class RaidBossMonsterInfo : MonoBehaviour
{
	//*Raid名前座標
	private static Vector3 StatusObjectPosLog_g = new Vector3(-192, 101, -80);
	private static Vector3 StatusObjectPosMid_g = new Vector3(-344, 166, -80);
	//*RaidHP座標
	private static Vector3 HpRootPosLow_g = new Vector3(-192, 99, -81);
	private static Vector3 HpRootPosMid_g = new Vector3(-344, 163, -81);

	public GameObject statusObject_;
	public GameObject buttonsObject_;
	public SpriteText levelText_;
	public SpriteText timeText_;
	public SpriteText costText_;
	public Vector3 hpRootPos_;
	ExpObject hpBar_;
	GameObject battleButtons_;
	//*ボタン
	public GameObject toBattle_own;
	public GameObject endBattle_own;
	public GameObject toBattle_friend;
	public GameObject endBattle_friend;
	
	public GameObject battleButtons
	{
		get
		{
			return battleButtons_;
		}
	}
	
	
	public void setBoss(RaidBoss boss)
	{
		// The previous HP bar is destroyed because a new one is created for each active boss.
		if (hpBar_ != null)
		{
			Destroy(hpBar_.gameObject);
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActiveRecursively(false);
		}
		if (boss == null)
		{
			// A null boss leaves everything hidden and clears battleButtons.
			battleButtons_ = null;
			return;
		}
		//*戦闘中は非表示に変更
		RaidBossScene scene = transform.parent.GetComponent<RaidBossScene>();
		if (boss.Status == "punish" || boss.Status == "escape")
		{
			// Own versus friend is decided by comparing the user's name with the boss's owner
			// text.
			if(Singleton<UserStatus>.Instance.Entry.userName_==boss.ornerText.text)
			{
				battleButtons_ = endBattle_own;
			}
			else
			{
				battleButtons_ = endBattle_friend;
			}
			battleButtons_.SetActiveRecursively(true);
			statusObject_.SetActiveRecursively(false);
			return;
		}

		if (Singleton<UserStatus>.Instance.Entry.userName_ == boss.ornerText.text)
		{
			battleButtons_ = toBattle_own;
		}
		else
		{
			battleButtons_ = toBattle_friend;
		}
		//*レイアウトのチェック
		if(ServiceLocator<Configs>.Instance.Layout!=Configs.LayoutType.Low)
		{
			// In the Low layout hpRootPos_ keeps whatever value it already had.
			hpRootPos_=HpRootPosMid_g;
		}
				
		statusObject_.SetActiveRecursively(true);
		battleButtons_.SetActiveRecursively(true);

		//*自分のボスでなければボタンを出す、戦闘ボタンを有効にする
		if (battleButtons_ == toBattle_own)
		{
			// EnablePoliticButton is turned off for the player's own boss and on for a friend's
			// boss.
			scene.EnablePoliticButton(false);
		}
		else
		{
			scene.EnablePoliticButton(true);
		}

		levelText_.Text = boss.enemyLevelText.text;
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		timeText_.Text = mta.getMessage("SYSTEM_MSG_RESTTIME_ABOUT") + boss.timeText.text;
		costText_.Text = mta.getMessage("VS_MSG_NEEDPOINT") + mta.getMessage("SYSTEM_MSG_BP") + "  " + boss.Cost.ToString();

		//*HPバー
		hpBar_ = RaidBoss.createHpBar(boss.Hp, boss.MaxHp);
		hpBar_.transform.parent = transform;
		hpBar_.transform.localPosition = hpRootPos_;
	}
	void Start()
	{
		//*レイアウトのチェック
		if(ServiceLocator<Configs>.Instance.Layout!=Configs.LayoutType.Low)
		{
			statusObject_.transform.localPosition=StatusObjectPosMid_g;
		}
	}
	
	
	//*死んだときに実行
	public void UnloadTexture()
	{
		// Passes the request on to the view on the child named battleMonster.
		transform.FindChild("battleMonster").GetComponent<RaidBossMonsterView>().UnloadTexture();
	}
}
