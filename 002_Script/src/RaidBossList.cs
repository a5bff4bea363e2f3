/*
 * Builds the raid boss selection list, with the player's own boss in a fixed slot and friends'
 * bosses in a paged list. createBossList destroys the previous pieces and creates the own boss if
 * there is one. It sorts the friend entries by status and then by limit, moves a cached boss that
 * is still alive to the front, and builds as many row pieces as one page holds. changePage fills
 * those reused rows from raidBossData_ starting at a given index, and the page buttons call it
 * too. Selecting a piece reports it to parent_.selectMonster, and Start must run before
 * createBossList because it makes the lists and page buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBossList : MonoBehaviour
{
	//*Raidリスト最大数
	private const int ViewBossNum_g = 4;
	private const string buttleCountKey_g = "";
	//*Raidリスト最大数
	private const int ViewBossNumLow_g = 2;
	//*Raidリスト最大数
	private const int ViewBossNumHig_g = 3;
	//*Raidリスト座標
	private const int AttackBasePosYLow_g = -42;
	private const int AttackBasePosYMid_g = -68;
	//*Raidリスト縦幅
	private const int IconHeightLow_g = 90;
	private const int IconHeightMid_g = 102;
	//*Raidリスト基準
	private const int BasePosLow_g = -4;
	private const int BasePosMid_g = -16;

	public RaidBossScene parent_;
	RaidBossPageButton pageButtonRoot_;
	public Transform ownRoot_;
	RaidBoss ownRaidBoss_;
	List<RaidBoss> viewRaidBoss_;//ビューにあるもの
	List<Hashtable> raidBossData_;//全部のドロップリストのハッシュテーブルが入っている
	int firstViewIndex_;
	GameObject raidBossObject_;
	SoundPlayer soundPlayer_;
	/// <summary>
	/// Server time from the last list response, passed to each piece's setUp.
	/// </summary>
	int nowTime_;
	int ViewBossNum_;
	int attackBasePosY_;
	int iconHeight_;
	int basePos_;


	void Start()
	{
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		viewRaidBoss_ = new List<RaidBoss>();
		raidBossData_ = new List<Hashtable>();
		raidBossObject_ = SceneResources.load<GameObject>("raidBossSelect");
		SetupSp();
	}

	void SetupSp()
	{
		GameObject buttonRoot = (GameObject)Instantiate(SceneResources.load<GameObject>("pageButtons"));
		buttonRoot.transform.parent = transform;
		buttonRoot.transform.localPosition = new Vector3(190, -83, 0);
		pageButtonRoot_ = buttonRoot.GetComponent<RaidBossPageButton>();
		buttonRoot.SetActiveRecursively(false);
		//*レイアウトのチェック
		if(ServiceLocator<Configs>.Instance.Layout==Configs.LayoutType.Low)
		{
			ViewBossNum_=ViewBossNumLow_g;
			attackBasePosY_=AttackBasePosYLow_g;
			iconHeight_=IconHeightLow_g;
			basePos_=BasePosLow_g;
		}
		else
		{
			ViewBossNum_=ViewBossNumHig_g;
			attackBasePosY_=AttackBasePosYMid_g;
			iconHeight_=IconHeightMid_g;
			basePos_=BasePosMid_g;
		}
	}

	public void createBossList(Hashtable table, Hashtable cacheBoss)
	{
		// A null table leaves the current list as it is.
		if (null == table)
		{
			return;
		}

		//*全部のボスreset
		if (null != ownRaidBoss_)
		{
			Destroy(ownRaidBoss_.gameObject);
			ownRaidBoss_ = null;
		}

		foreach (RaidBoss raid in viewRaidBoss_)
		{
			Destroy(raid.gameObject);
		}
		viewRaidBoss_.Clear();
		raidBossData_.Clear();

		HashAccessor hashAccessor = new HashAccessor(table);
		nowTime_ = hashAccessor.getInt("now");

		Hashtable playerRaidBoss = hashAccessor.getHash("player");
		Hashtable friendRaidBoss = hashAccessor.getHash("friend");

		//*作成
		if (null != playerRaidBoss && 0 != playerRaidBoss.Count)
		{//*自分のボスデータを作る
			// The own boss sits under ownRoot_ at its origin rather than among the paged rows.
			ownRaidBoss_ = ((GameObject)Instantiate(raidBossObject_)).GetComponent<RaidBoss>();
			ownRaidBoss_.transform.parent = ownRoot_;
			ownRaidBoss_.transform.localPosition = Vector3.zero;
			ownRaidBoss_.setUp(true/*自分のボス*/, playerRaidBoss, nowTime_, raidBoss =>
			{
				parent_.selectMonster(raidBoss);
			});
		}

		//*日付とステータスでソート

		//*全部のリストをつくる、ソート用
		foreach (DictionaryEntry entry in friendRaidBoss)
		{
			// Only the values of the friend table are kept; its keys play no part in ordering.
			raidBossData_.Add((Hashtable)entry.Value);
		}
		//*ソート
		raidBossData_.Sort((Hashtable x, Hashtable y) =>
			{
				// Orders by the status rank from statusNumber, then by ascending limit within a
				// rank; e.g. alive with limit 300, then alive with limit 500, then punish with
				// limit 100. Limits are doubles truncated to int.
				Hashtable raid_x = (Hashtable)x["raidBossInfo"];
				Hashtable raid_y = (Hashtable)y["raidBossInfo"];
				//*条件ソート
				int statusOrder = statusNumber(raid_x[RaidBoss.statusKey_g].ToString()) 
					- statusNumber(raid_y[RaidBoss.statusKey_g].ToString());
				if (0 == statusOrder)
				{
					return (int)(double)raid_x[RaidBoss.limitKey_g] - (int)(double)raid_y[RaidBoss.limitKey_g];
				}
				else
				{
					return statusOrder;
				}
			});
			
		
		bool cacheFlg = false;
		//*攻撃したボスは優先して表示する
		//* ボスがない   RIdBossPrevAttackData == null
		//* ボスがあり
		//*     存在してる，生きてる RIdBossPrevAttackData != null && equal  && Status == ALIVE
		//*     存在してない，逃げた RIdBossPrevAttackData != null && equal  && Status != ALIVE
		//*     最初からない         RIdBossPrevAttackData != null && !equal 
		//*                      
		if (null != cacheBoss)
		{
			// Finds the friend entry whose entry hash has the same index and owner as the cached
			// boss. It is moved to the front only when its status ranks 0 (alive), so it shows on
			// the first page.
			Hashtable cacheEntryHash = null;
			foreach (Hashtable entryHash in raidBossData_)
			{
				//*aiを投げたボスを求める
				if (isRaidBossEqual(cacheBoss, (Hashtable)entryHash["entry"]))
				{
					cacheEntryHash = entryHash;
					break;
				}
			}
			if (null != cacheEntryHash && statusNumber(((Hashtable)(cacheEntryHash["raidBossInfo"]))[RaidBoss.statusKey_g].ToString()) == 0)
			{
				//*ボスがちゃんと生きていてかつリスト表示できるならば
				//*リストの先頭へ持って行く
				raidBossData_.Remove(cacheEntryHash);
				raidBossData_.Insert(0, cacheEntryHash);
				cacheFlg = true;
			}
		}

		// Same paging rule as the battle list: more entries than one page show the page buttons
		// and build ViewBossNum_ rows from attackBasePosY_, otherwise one row per entry from
		// basePos_. E.g. the mid layout with 2 entries puts rows at y −16 and −118.
		int rowCount = ViewBossNum_;
		float pos = basePos_;
		if (raidBossData_.Count > ViewBossNum_)
		{
			//*表示リストを表示
			pageButtonRoot_.gameObject.SetActiveRecursively(true);
			pageButtonRoot_.ViewMax = ViewBossNum_;
			pos = attackBasePosY_;
			//*リスト数を設定
			pageButtonRoot_.ListMax = raidBossData_.Count;
			//*表示中項目を変更するためにdelegate設定
			pageButtonRoot_.setChangePageDelegate(firstindex =>
			{
				changePage(firstindex);
			});
		}
		else
		{
			rowCount = raidBossData_.Count;
		}

		//*ビューのGOを作る
		for (int j = 0; j < rowCount ; j++)
		{
			RaidBoss viewRaid = ((GameObject)Instantiate(raidBossObject_)).GetComponent<RaidBoss>();
			viewRaidBoss_.Add(viewRaid);
			viewRaid.transform.parent = transform;
			viewRaid.transform.localPosition = new Vector3(0, pos - j * iconHeight_, 0);
		}

		pageButtonRoot_.reset();
		//*表示データにしたがってアイコンを設定する
		changePage(0);
	}

	/// <summary>
	/// Two entry hashes match when both the numeric index (a double truncated to int) and the owner
	/// string are equal.
	/// </summary>
	bool isRaidBossEqual(Hashtable entryHash_x ,Hashtable entryHash_y)
	{
		int indexX = (int)((double)entryHash_x["index"]);
		int indexY = (int)((double)entryHash_y["index"]);
		string userNameX = entryHash_x["owner"].ToString();
		string userNameY = entryHash_y["owner"].ToString();
		if ((indexX == indexY) && (userNameX == userNameY))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Maps a status string to its sort rank: alive 0, punish 1, escape 2. The table is rebuilt on
	/// every call.
	/// </summary>
	int statusNumber(string statusX)
	{
		Hashtable statusNumbers = new Hashtable();
		statusNumbers.Add("alive", 0);
		statusNumbers.Add("punish", 1);
		statusNumbers.Add("escape", 2);

		return (int)statusNumbers[statusX];
	}

	//*表示中項目の変更
	void changePage(int index)
	{
		// Row i shows entry index + i, and rows beyond the data are set empty. Afterwards any
		// selection other than the own boss is cleared, since a selected friend row may now show a
		// different boss.
		for (int i = 0; i < viewRaidBoss_.Count ; i++)
		{
			if (i + index < raidBossData_.Count)
			{
				viewRaidBoss_[i].setUp(false, raidBossData_[index + i], nowTime_, boss =>
					{
						parent_.selectMonster(boss);
					});
			}
			else
			{
				viewRaidBoss_[i].setUpEmpty();
			}
		}
		if (viewRaidBoss_.Count > 0)
		{
			if (parent_.selectingBoss_ != ownRaidBoss_ || parent_.selectingBoss_==null)
			{//*自分以外のボスの表示リストなら
				parent_.selectingBoss_ = null;
			}
		}

		//*ボタンの状態を更新
		pageButtonRoot_.setButton();
	}

	//*戦闘終了時などボスリストから削除する場合
	public void deleteBossData(RaidBoss boss)
	{
		// List.Remove finds the entry equal to boss.DataHash, which for a Hashtable means the same
		// instance. The row count stays the same, so the freed slot shows empty once the first
		// page is redrawn.
		raidBossData_.Remove(boss.DataHash);
		pageButtonRoot_.reset();
		changePage(0);
	}

	//*自分のボスを消す
	public void deleteOwnBoss()
	{
		// The page buttons are hidden once the friend list fits on one page.
		Destroy(ownRaidBoss_.gameObject);
		parent_.selectMonster(null);
		if (raidBossData_.Count <= ViewBossNum_)
		{
			//*表示リストを非表示
			pageButtonRoot_.gameObject.SetActiveRecursively(false);
		}
	}
}
