/*
 * Evaluates one numbered condition of a politic mission against its table row. Static dictionaries
 * map each condition-type string to a getter and each checker string to a comparison. A getter
 * computes a current value, such as a building count, a resource amount, a quest flag or profile
 * state, from the grade, level and target columns. A checker compares that value with the table's
 * argument. checkCondition runs every getter/checker pair for the condition and counts the passes.
 * It marks the condition cleared with the server time once the count reaches the required number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Politicミッションの条件関数
public class PoliticMissionConditionOne
{
	// 引数計算用関数
	private delegate object GetArgFunc(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	);

	// チェック用関数
	private delegate bool CheckFunc(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	);
	// 参照系
	private UserStatus userStatus_;
	/// <summary>
	/// Captured once in the constructor; the static getters reach them through their `one`
	/// parameter rather than looking them up again.
	/// </summary>
	private PoliticMap map_;
	private PoliticMissionManager manager_;
	private CountrySettingAccessor country_;

	// 設定データ
	private PoliticMissionTableOne conditionHash_;	// 条件テーブル
	/// <summary>
	/// One-based: the constructor adds 1 to the index it is given, so index 0 reads condition 1 of
	/// the table.
	/// </summary>
	private int conditionId_;						// 条件ID

	// 作業用フラグ
	private int workValue_;
	/// <summary>
	/// Zero means not cleared; otherwise it is the server second at which setStatus last received a
	/// nonzero status.
	/// </summary>
	private long clearTime_;
	/// <summary>
	/// Number of passing sub-checks required; zero makes IsDisable true, so checkCondition returns
	/// false without evaluating anything.
	/// </summary>
	private int needCount_;

	// ミッション状態ハッシュ
	private static Dictionary<string, PoMissionStatus> statusHash_;

	// ゲッター関数
	private static Dictionary<string, GetArgFunc> argList;

	// 条件評価関数
	private static Dictionary<string, CheckFunc> checkList;
	
	// 通常のコンストラクタ
	public PoliticMissionConditionOne(int id, PoliticMissionTableOne missionHash, int status)
	{
		userStatus_ = Singleton<UserStatus>.Instance;
		map_ = PoliticMap.Instance;
		manager_ = PoliticMissionManager.Instance;
		country_ = Singleton<CountrySettingAccessor>.Instance;

		conditionHash_ = missionHash;
		// Must be set before the next line, because the required count is read per condition ID;
		// for example, id 2 reads the count of table condition 3.
		conditionId_ = id + 1;
		needCount_ = conditionHash_.getConditionCount(conditionId_);
		// A nonzero saved status is stamped with the current server time, not with any earlier
		// clear time.
		setStatus(status);
	}
	
	// static コンストラクタ
	static PoliticMissionConditionOne()
	{
		// ミッション分野ハッシュ
		Dictionary<string, PoMissionStatus> mission_status_Hash = new Dictionary<string, PoMissionStatus>
		{
			{"none",		PoMissionStatus.none},
			{"locked",		PoMissionStatus.locked},
			{"opened",		PoMissionStatus.opened},
			{"accepted",	PoMissionStatus.accepted},
			{"finished",	PoMissionStatus.finished},
			{"closed",		PoMissionStatus.closed},
			{"end",			PoMissionStatus.end},
		};
		
		// 引数ハッシュ
		Dictionary<string, GetArgFunc> arg_Hash = new Dictionary<string, GetArgFunc>
		{
			{"none",					gafGetSystem},
			{"totalBuildingCount",		gafGetTotalBuildingCount},
			{"missionStatus",			gafGetMissionStatus},
			{"resourceCount",			gafGetResourceCount},
			{"storyQuestClear",			gafIsClearQuest},
			{"allStoryQuestClear",		gafIsAllStoryQuestClear},
			{"currentBuildingCount",	gafGetBuildingCount},
			{"categoryGradeCount",		gafGetCategoryGradeCount},
			{"checkMyTownName",			gafCheckMyTownName},
			{"checkMyProfile",			gafCheckMyProfile},
			{"getKokudaka",				gafGetKokudaka},
			{"payoutResource",			gafPayoutResource},
			{"errantryTimes",			gafErrantryTimes},
			{"friendFirstClick",		gafFriendFirstClick},
		};
		
		// チェッカーハッシュ
		Dictionary<string, CheckFunc> check_List = new Dictionary<string, CheckFunc>
		{
			{"system",					funcSystem},
			{"greater_than",			funcGreaterThanTotal},
			{"less_than",				funcLessThanTotal},
			{"eq_greater_than",			funcEqualGreaterThanTotal},
			{"eq_less_than",			funcEqualLessThanTotal},
		};
		
		// アサインをしておく
		statusHash_ = mission_status_Hash;
		// Keys must match the table strings exactly; an unknown condition or checker key makes the
		// dictionary indexer in checkCondition throw KeyNotFoundException.
		argList = arg_Hash;
		checkList = check_List;
	}
	
	// フラグの強制変更関数
	public void setStatus(int status)
	{
		workValue_ = status;
		if (status == 0)
		{
			clearTime_ = 0;
		}
		else
		{
			// Any nonzero status counts as cleared, so IsClear becomes true.
			clearTime_ = ServerTime;
		}
	}
	
	// とりあえずのGetArg関数
	private static object gafGetSystem(
		PoliticMissionConditionOne one,
		object garde,
		object level,
		object target
	)
	{
		
		// The "none" getter always yields 0; it is registered in the map like the real getters.
		return 0;
	}
	
	// ParameterTableへのキャスト補助
	private static string castString(object obj)
	{
		// Table cells may arrive wrapped in ParameterTable.Value or as raw objects; the wrapper is
		// unwrapped by its explicit conversion, anything else is cast directly. obj must be
		// non-null or GetType throws.
		if (obj.GetType() == typeof(ParameterTable.Value))
		{
			ParameterTable.Value tableValue = (ParameterTable.Value)obj;
			return (string)tableValue;
		}
		
		return (string)obj;
	}

	private static double castValue(object obj)
	{
		if (obj.GetType() == typeof(ParameterTable.Value))
		{
			ParameterTable.Value tableValue = (ParameterTable.Value)obj;
			return (double)tableValue;
		}
		
		// A raw value must be a boxed double; unboxing a boxed int here throws
		// InvalidCastException.
		return (double)obj;
	}

	// ParameterTableへのキャスト補助
	private static double castInt(object obj)
	{
		if (obj.GetType() == typeof(ParameterTable.Value))
		{
			ParameterTable.Value tableValue = (ParameterTable.Value)obj;
			return (int)tableValue;
		}
		
		// Unboxes to int and widens the result to double; the checkers cast it back to int.
		return (int)obj;
	}
	
	// 建物個数取得関数
	private static object gafGetTotalBuildingCount(
		PoliticMissionConditionOne one,
		object garde,
		object level,
		object target
	)
	{
		object    ret = 0;
		string    workString = castString(target);
		UserStatus  us = Singleton<UserStatus>.Instance;
		
		if (workString != null)
		{
			// Counts buildings by name through UserStatus, not through the map's building list as
			// the currentBuildingCount getter does.
			ret = us.getBuildingCount(workString);
		}

		return ret;
	}

	// 建物個数取得関数
	private static object gafGetBuildingCount(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		string    workTarget = castString(target);
		
		if(workTarget == null)
		{
			return ret;
		}
		
		// "any" becomes the wildcard -1; any other text is parsed and throws FormatException if
		// not numeric. For example, grade "2" and level "any" query (target, 2, -1).
		int       workGrade = -1;
		string    gradeStr = castString(grade);
		
		if(gradeStr != "any")
		{
			workGrade = int.Parse(gradeStr);
		}
		
		
		int       workLevel = -1;
		string    levelStr = castString(level);
		
		if(levelStr != "any")
		{
			workLevel = int.Parse(levelStr);
		}

		// Without a map the result stays 0.
		PoliticMap tilemap = one.map_;
		
		if(null != tilemap)
		{
			ret = tilemap.BuildingList.getBuildingCount(workTarget, workGrade, workLevel);
		}
		
		return ret;
	}

	// 建物カテゴリ待遇別個数取得
	private static object gafGetCategoryGradeCount(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		// Unlike the other getters the default here is 1, returned when the target is null or no
		// map is present.
		object    ret = 1;
		string    workTarget = castString(target);
		
		if(workTarget == null)
		{
			return ret;
		}
		
		int       workGrade = -1;
		string    gradeStr = castString(grade);
		
		if(gradeStr != "any")
		{
			workGrade = int.Parse(gradeStr);
		}
		
		
		int       workLevel = -1;
		string    levelStr = castString(level);
		
		if(levelStr != "any")
		{
			workLevel = int.Parse(levelStr);
		}

		PoliticMap tilemap = one.map_;
		
		if(null != tilemap)
		{
			ret = tilemap.BuildingList.getCategoryBuildingCount(workTarget, workGrade, workLevel);
		}
		
		return ret;
	}

	// ミッション状況チェック関数
	private static object gafGetMissionStatus(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		// For this getter the level column holds a status name and the target column a mission
		// code. For example, level "finished" yields 1 only while that mission is finished; an
		// unknown name logs an error and yields 0.
		string    statusString = castString(level);
		
		if(!statusHash_.ContainsKey(statusString))
		{
			Debug.LogError("GetMissionStatus Error! MissionStatus Error!:" + statusString);
			return ret;
		}

		PoMissionStatus  shouldStatus = statusHash_[statusString];
		string    missionCode = castString(target);
		PoMissionStatus  currentStatus = one.manager_.MissionList.getMissionStatus(missionCode);
		
		if(currentStatus == shouldStatus)
		{
			ret = 1;
		}
		
		return ret;
	}

	// 施設リソース量
	private static object gafGetResourceCount(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		UserStatus us = one.userStatus_;
		string    resource = castString(target);
		
		// 数量取得
		ret = us.getResourceValue(resource);

		return ret;
	}
	
	// ストーリー進行フラグチェック関数
	private static object gafIsClearQuest(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		string    questClearGrade = castString(grade);
		int       questClearGradeInt = 0;
		
		// Here "any" becomes 0, not -1.
		if("any" != questClearGrade)
		{
			questClearGradeInt = int.Parse(castString(grade));
		}

		// The target column is parsed as well, so it must be numeric or int.Parse throws even
		// though only grade and section are passed on.
		int       questSectionNo = int.Parse(castString(level));
		int       buildXID = int.Parse(castString(target));
		PoliticMissionProgressList  missionList = one.manager_.MissionList;

		if (missionList.IsClearStoryQuestByCompleteFlags(questClearGradeInt, questSectionNo))
		{
			ret = 1;
		}

		return ret;
	}
	// ストーリー進行フラグチェック関数
	private static object gafIsAllStoryQuestClear(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		string    questClearGrade = castString(grade);
		int       questClearGradeInt = 0;
		
		if("any" != questClearGrade)
		{
			questClearGradeInt = int.Parse(castString(grade));
		}

		// Same column rules as the single-quest getter, but asks whether the quests before the
		// section are cleared.
		int       sectionNo = int.Parse(castString(level));
		int       buildXID = int.Parse(castString(target));
		PoliticMissionProgressList  missionList = one.manager_.MissionList;

		if (missionList.IsPreviousStoryQuestCleared(questClearGradeInt, sectionNo))
		{
			ret = 1;
		}

		return ret;
	}

	// 基本政庁の名前が変更されているか？
	private static object gafCheckMyTownName(
		PoliticMissionConditionOne one,
		object garde,
		object level,
		object target
	)
	{
		object    ret = 0;
		UserStatus userStatus = one.userStatus_;
		if(userStatus == null)
		{
			return ret;
		}
		
		CountrySettingAccessor  countrySetting = one.country_;
		if(countrySetting == null)
		{
			return ret;
		}
	
		// マップの名前を取得する
		if(countrySetting.getDefaultMapNameMessgae(userStatus.Entry.country_) == userStatus.getMapName(0))
		{
			// 変更なし
			ret = 0;
		}
		else
		{
			// 変更した
			ret = 1;
		}
		
		return ret;
	}

	// 自己紹介文を入力しているか？
	private static object gafCheckMyProfile(
		PoliticMissionConditionOne one,
		object grade,
		object level,
		object target
	)
	{
		object    ret = 0;
		UserStatus userStatus = one.userStatus_;
		if (userStatus != null)
		{
			// Null or empty text yields 0, as does a missing UserStatus.
			if ((userStatus.MyProfileComment != null) && (userStatus.MyProfileComment != string.Empty))
			{
				ret = 1;
			}
			else
			{
				ret = 0;
			}
		}
		return ret;
	}

	// コクダカを取得
	private static object gafGetKokudaka(
		PoliticMissionConditionOne one,
		object grad,
		object level, 
		object target
	)
	{
		object	ret = 0;
		UserStatus	userStatus = one.userStatus_;
		if (userStatus != null)
		{
			ret = userStatus.Kokudaka;
		}
		return ret;
	}

	// 指定のアイテムを支払っているか
	private static object gafPayoutResource(
		PoliticMissionConditionOne one,
		object grad,
		object level,
		object target
	)
	{
		object	ret = 0;
		UserStatus	 userStatus = one.userStatus_;
		// The target is an item ID converted to a resource key; a null or "none" key leaves the
		// result at 0.
		string  itemStr = userStatus.convItemIdToResourceKey(castString(target));
		if (itemStr != null)
		{
			if ("none" != itemStr)
			{
				ret = userStatus.getResourceValue(itemStr);
			}
		}
		return ret;
	}

	// 探索した回数を取得
	private static object gafErrantryTimes(
		PoliticMissionConditionOne one,
		object grad,
		object level,
		object target
	)
	{
		object	ret = 0;
		UserStatus	userStatus = one.userStatus_;
		if (userStatus != null)
		{
			ret = userStatus.ErrantryTimes;
		}
		return ret;
	}

	// フレンドに一度でもクリックされたか
	private static object gafFriendFirstClick(
		PoliticMissionConditionOne one,
		object grad,
		object level,
		object target
	)
	{
		object	ret = 0;
		if (one.manager_.IsClearFriendTutorial)
		{
			ret = 1;
		}
		return ret;
	}

	// 常にFalseである
	private static bool funcSystem(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	)

	{
		// Paired with the "system" key; it fails whatever the arguments are.
		return false;
	}
	
	// データは計算値よりも小さいか
	private static bool funcGreaterThanTotal(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	)
	{
		bool ret = false;
		// dataArg is the table's argument and calcArg is the getter's result, so "greater_than"
		// passes when the computed value exceeds the table value. For example, argument 5 and
		// count 6 gives true.
		int  workData = (int)castValue(dataArg);
		int  workCalc = (int)castInt(calcArg);
		
		if(workData < workCalc)
		{
			ret = true;
		}
		
		return ret;
	}

	// データは計算値よりも大きいか
	private static bool funcLessThanTotal(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	)
	{
		bool ret = false;
		int  workData = (int)castValue(dataArg);
		int  workCalc = (int)castInt(calcArg);
		
		// "less_than" passes when the computed value is below the table argument.
		if(workData > workCalc)
		{
			ret = true;
		}
		
		return ret;
	}
	
	// データは計算値以下か
	private static bool funcEqualGreaterThanTotal(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	)
	{
		bool ret = false;
		int  workData = (int)castValue(dataArg);
		int  workCalc = (int)castInt(calcArg);
		
		// "eq_greater_than" passes when the computed value is at least the argument; for example,
		// argument 3 and count 3 gives true.
		if(workData <= workCalc)
		{
			ret = true;
		}
		
		return ret;
	}

	// データは計算値以上か
	private static bool funcEqualLessThanTotal(
		PoliticMissionConditionOne one,
		object dataArg,
		object calcArg
	)
	{
		bool ret = false;
		int  workData = (int)castValue(dataArg);
		int  workCalc = (int)castInt(calcArg);
		
		// "eq_less_than" passes when the computed value is at most the argument.
		if(workData >= workCalc)
		{
			ret = true;
		}
		
		return ret;
	}
	
	// 状態チェック
	public bool checkCondition(bool isManual)
	{
		if(IsDisable == true)
		{
			return false;
		}
			
		// An automatic check on an already cleared condition returns false, so it reports true
		// only on the first clear. A manual check re-evaluates and can reset the status to 0.
		if(isManual == false)
		{
			if(IsClear == true)
			{
				return false;
			}
		}
		
		bool ret = false;

		// 複数条件をチェック
		ArrayList conditions = conditionHash_.getConditionTypes(conditionId_);
		ArrayList grades     = conditionHash_.getConditionGrades(conditionId_);
		ArrayList levels     = conditionHash_.getConditionLevels(conditionId_);
		ArrayList targets    = conditionHash_.getConditionTargets(conditionId_);
		ArrayList checkers   = conditionHash_.getConditionCheckers(conditionId_);
		ArrayList args       = conditionHash_.getConditionArgs(conditionId_);
		
		// エラーチェック(発生してはイケない）
		if(conditions.Count != checkers.Count ||
			conditions.Count != args.Count      )
		{
			Debug.LogError(" politicMission condition" + conditionId_ + " data count missmatch!!");
			return false;
		}
		
		int   starCount = 0;

		for(int inLoop = 0; inLoop < conditions.Count; inLoop++)
		{
			// Getter関数の取得には引数が必要な場合がある
			object  getArgRet = argList[(string)conditions[inLoop]](this, grades[inLoop], levels[inLoop], targets[inLoop]);
			
			// getArg関数を持つ
			if(checkList[(string)checkers[inLoop]](this, args[inLoop], getArgRet) == true)
			{
				starCount += 1;
			}
		}
		
		// 結果をセット
		if(starCount >= needCount_)
		{
			setStatus(1);
			ret = true;
		}
		else
		{
			setStatus(0);
		}
		return ret;
	}

	public string getItemCode() {
		// Icon code stored for this condition's ID in the table.
		return conditionHash_ .getConditionIcon(conditionId_);
	}
	
	// 条件データ
	public PoliticMissionTableOne Condition
	{
		get
		{
			return conditionHash_;
		}
	}
	
	// 有効条件か
	public bool IsEnable
	{
		get
		{
			// A negative count makes IsEnable and IsDisable both false.
			return (needCount_ > 0);
		}
	}
	
	// 無意味な条件か
	public bool IsDisable
	{
		get
		{
			return (needCount_ == 0);
		}
	}

	// クリア済みか
	public bool IsClear
	{
		get
		{
			return (clearTime_ != 0);
		}
	}
	
	// クリアした時間
	public long ClearTime
	{
		get
		{
			return clearTime_;
		}
	}
	
	// 作業用フラグ
	public int WorkValue
	{
		get
		{
			return workValue_;
		}
		set
		{
			// Changes only the work value; clearTime_ and IsClear are left untouched.
			workValue_ = value;
		}
	}
	
	/// <summary>
	/// Seconds from the shared clock service, used as the clear timestamp.
	/// </summary>
	private static long ServerTime {get{ return ServiceLocator<ClockTimer>.Instance.Sec; } }

}
