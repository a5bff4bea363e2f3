/*
 * Shows the attack history of one raid boss as a ranked, paged list with one damage row per
 * attacking player. setRaidBossHistory moves the chosen boss piece to a fixed anchor, destroys the
 * previous rows and requests the boss detail. The reply fills attackerData_, and createList sorts
 * it, builds only as many row objects as one page holds and fills them through changePage, which
 * the page buttons call again when paging. isView is set by setRaidBossHistory and cleared by
 * returnRaidBoss, so replies that arrive late are dropped. Start must have run first, because it
 * creates the page buttons and picks the layout sizes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidBossBattleInfoList : MonoBehaviour
{
	//*Raid戦与ダメ人数
	private const int ViewListNum_g = 4;
	private const int ViewListNumLow_g = 2;
	private const int ViewListNumHig_g = 3;
	//*Raid戦与ダメ座標
	private const int AttackBasePosYLow_g = -42;
	private const int AttackBasePosYMid_g = -68;
	//*Raid戦与ダメ縦幅
	private const int IconHeightLow_g = 90;
	private const int IconHeightMid_g = 102;
	//*Raid戦与ダメ基準
	private const int BasePosLow_g = -4;
	private const int BasePosMid_g = -16;

	public GameObject raidBossRootPosition;
	RaidBossPageButton pageButtonRoot_;
	RaidBoss selectingBoss_;
	Vector3 prevPos;
	List<AttackData> attackerData_;
	List<RaidBossBattleInfo> battleData_;
	GameObject battleInfoObject;
	string ownerId_;
	bool isView;
	public RaidBossScene parent_;
	int ViewListNum_;
	int attackBasePosY_;
	int iconHeight_;
	int basePos_;

	//*Raid戦データのリストデータ
	private class AttackData
	{
		public AttackData()
		{
		}

		/// <summary>
		/// Pairs a player id key from playersInfo with that player's row table; id_ is compared
		/// with ownerId_ to choose the row animation.
		/// </summary>
		public AttackData(string id, Hashtable data)
		{
			id_ = id;
			data_ = data;
		}

		public Hashtable data_;
		public string id_;
	}

	void Awake()
	{
		attackerData_ = new List<AttackData>();
		battleData_ = new List<RaidBossBattleInfo>();
	}

	void Start()
	{
		battleInfoObject = SceneResources.load<GameObject>("raidBossAttack");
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
			ViewListNum_=ViewListNumLow_g;
			attackBasePosY_=AttackBasePosYLow_g;
			iconHeight_=IconHeightLow_g;
			basePos_=BasePosLow_g;
		}
		else
		{
			ViewListNum_=ViewListNumHig_g;
			attackBasePosY_=AttackBasePosYMid_g;
			iconHeight_=IconHeightMid_g;
			basePos_=BasePosMid_g;
		}
	}
	//*Raid戦攻撃履歴画面の表示設定
	public void setRaidBossHistory(RaidBoss raidBoss)
	{
		isView = true;

		//*表示リストを非表示
		pageButtonRoot_.gameObject.SetActiveRecursively(false);
		//*データ初期化
		attackerData_.Clear();
		if (0 != battleData_.Count)
		{
			// Row objects from the previously shown boss are destroyed, so each history view
			// builds fresh rows.
			foreach (RaidBossBattleInfo info in battleData_)
			{
				Destroy(info.gameObject);
			}
		}
		battleData_.Clear();
		selectingBoss_ = raidBoss;

		//* 駒を上に飛ばす
		prevPos = selectingBoss_.transform.localPosition;
		// prevPos keeps the piece's local position so returnRaidBoss can put it back after it is
		// moved to the anchor's world position.
		selectingBoss_.transform.position = raidBossRootPosition.transform.position;

		pageButtonRoot_.reset();

		ServiceLocator<RpcQueue>.Instance.reliable(sender => ((WebApiClient)sender).getRaidBossDetail(
			raidBoss.EntryHash, result =>
		{
			if (result == null)
			{
				return;
			}
			// A reply arriving after returnRaidBoss has cleared isView is ignored, so it cannot
			// rebuild a list that is already closed.
			if (!isView)
			{
				return;
			}
			HashAccessor hashAccessor = new HashAccessor((Hashtable)result);

			RaidBossScene parent = parent_;
			if (!hashAccessor.getHash("ownerInfo").ContainsKey("name")) //empty には "name" がない
			{
				return;
			}
			string ownerName = hashAccessor.getHash("ownerInfo")["name"].ToString();
			// Replies whose owner name differs from the currently selected boss are dropped as
			// stale.
			if (ownerName != selectingBoss_.OwnerName)
			{
				return;
			}
			Hashtable raidBossData = hashAccessor.getHash("raidBossInfo");
			if (null == raidBossData || 0 == raidBossData.Count)
			{
				//*データが無いので初期化して表示
				selectingBoss_.setUpEmpty();
				parent.selectMonster(null);	//*自分が消えた状態に
				ServiceLocator<WindowController>.Instance.createInstantWindow("RAIDBOSS_MSG_OWNERACCEPT", winresult=>
				{
					parent.backToSelecting();
				});
				return;
			}
			if (raidBossData["id"].ToString() != selectingBoss_.Id)
			{
				return;
			}

			// ownerId_ must be set before createList, because changePage compares each row's id
			// with it to play "own" or "friend".
			ownerId_ = hashAccessor.getHash("ownerInfo")["playerId"].ToString();

			createList(hashAccessor.getHash("playersInfo"));

			// The status is read before setRaidBossData so that a change can be detected and
			// pushed to the scene's info panel.
			string statusBefore = selectingBoss_.Status;
			selectingBoss_.setRaidBossData(hashAccessor.getInt("now"), raidBossData);
			selectingBoss_.selecting();

			// 保存している boss 情報が古い場合は更新する
			if (statusBefore != selectingBoss_.Status)
			{
				parent.bossInfo_.setBoss(selectingBoss_);
			}
		}));
	}

	void createList(Hashtable attackerTable)
	{
		foreach (DictionaryEntry attacker in attackerTable)
		{
			attackerData_.Add(new AttackData(attacker.Key.ToString(), (Hashtable)attacker.Value));
		}
		// Sorts by damage, highest first, with the stored doubles truncated to int; e.g. x =
		// 1200.0 and y = 500.0 give 500 − 1200 < 0, so 1200 comes first.
		attackerData_.Sort((x, y) => (int)(double)y.data_[RaidBossBattleInfo.DamageKey_g] -
			(int)(double)x.data_[RaidBossBattleInfo.DamageKey_g]);


		// With more entries than one page, the page buttons appear, rows start at attackBasePosY_
		// and exactly ViewListNum_ rows are built; otherwise there is one row per entry from
		// basePos_. E.g. the Low layout with 5 attackers gives rows at y −42 and −132, and with 1
		// attacker a single row at −4.
		int rowCount = ViewListNum_;
		float pos = basePos_;
		if (attackerData_.Count > ViewListNum_)
		{
			//*表示リストを表示
			pageButtonRoot_.gameObject.SetActiveRecursively(true);
			pageButtonRoot_.ViewMax = ViewListNum_;
			pos = attackBasePosY_;
			//*リスト数を設定
			pageButtonRoot_.ListMax = attackerData_.Count;
			//*表示中項目を変更するためにdelegate設定
			pageButtonRoot_.setChangePageDelegate(firstindex =>
			{
				changePage(firstindex);
			});
		}
		else
		{
			rowCount = attackerData_.Count;
		}

		for (int i = 0  ; i < rowCount; i++)
		{
			//*データを表示する枠を作成
			RaidBossBattleInfo newData = ((GameObject)Instantiate(battleInfoObject)).GetComponent<RaidBossBattleInfo>();
			battleData_.Add(newData);
			newData.transform.parent = transform;
			newData.transform.localPosition = new Vector3(0, pos - i * iconHeight_, 0);
		}

		//*表示データにしたがってアイコンの所有者を設定する
		changePage(0);
	}

	//*表示中項目の変更
	void changePage(int index)
	{
		// index is the first entry shown, and row i shows entry index + i, with rows past the end
		// set empty; e.g. 5 entries, 3 rows and index 3 fill two rows and blank the third.
		for (int i = 0 ; i < battleData_.Count; i++)
		{
			if (i + index < attackerData_.Count)
			{
				battleData_[i].setUp(attackerData_[i + index].data_);
				PackedSprite sprite = battleData_[i].GetComponent<PackedSprite>();
				if (ownerId_ == attackerData_[i + index].id_)
				{
					sprite.PlayAnim("own");
				}
				else
				{
					sprite.PlayAnim("friend");
				}
			}
			else
			{
				battleData_[i].setUpEmpty();
			}
		}
		//*ボタンの状態を更新
		pageButtonRoot_.setButton();
	}


	//*Raid戦履歴画面から戻るときに実行
	public void returnRaidBoss()
	{
		// Clearing isView first makes any pending detail reply return early; the piece then goes
		// back to its saved local position.
		isView = false;
		selectingBoss_.transform.localPosition = prevPos;
		selectingBoss_.nonSelecting();
	}
}
