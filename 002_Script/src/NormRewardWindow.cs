/*
 * Shows the reward window for an event quota. setup swaps in standard buttons, hides them, asks
 * the server for the quota progress of the given type and builds eight reward tiles.
 * setNowNormStatus turns that progress into the status text, the visible buttons and the tile
 * contents. Pressing receive calls the server again and grants the rewards. It then either redraws
 * for the next completed level or closes with an ok result. Every close writes the last known
 * status into the window result under "normStatus", where the caller can read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ノルマ報酬窓
/// </summary>
public class NormRewardWindow : WindowBase {
	// リワード数
	private const int rewardNum_g = 8;

	// 報酬画像幅(midレイアウト)
	private const int RewardWidthMid_g = 87;

	// 報酬画像幅(lowレイアウト)
	private const int RewardWidthLow_g = 68;

	// ポイントスプライト
	public SpriteText pointSprite_;
	
	// 報酬用Rootオブジェクト
	public Transform rewardRoot_;
	// 受け取る用ボタン
	public UIButton receiveButton_;
	// とじる用ボタン
	public UIButton closeButton_;
	// いいえ用ボタン
	public UIButton noButton_;
	// ノルマ呼び出しタイプ
	private string normType_ = string.Empty;
	// ポイント (参加時は、参加による増加を見込んで前にポイントを足している)
	private int nowPoint_;
	// ノルマが参照されたときの状態を保管する
	private string lastNormState_ = "accept";

	// 報酬の名前リスト 
	private List<RaidBossNormReward> rewards_;
	// 報酬幅
	private int rewardWidth_;
	
	/// <summary>
	/// Maps each quota type to the message key prefix that setNowNormStatus extends with
	/// "_NORM_COMPLETE" or "_NORM_NEXT". For example, "vsBattle" gives
	/// "NORMREWARD_MSG_VS_NORM_NEXT". Its keys are the same five types that
	/// getNormTypeTableAccessor accepts.
	/// </summary>
	public static readonly Dictionary<string, string> normSettingParams_ = new Dictionary<string, string> {
		{ "giganticRaidBoss", 	"NORMREWARD_MSG_GIGANTIC" },
		{ "vsBattle",		 	"NORMREWARD_MSG_VS" },
		{ "turfWarBattle",	 	"NORMREWARD_MSG_TURFWAR" },
		{ "siegeBattle",		"NORMREWARD_MSG_SIEGE" },
		{ "strategyBattle", 	"NORMREWARD_MSG_STRATEGY" },
	};

	/////////////////////////////////////////////////////////////////////////
	/* MonoBehaviour関連 */
	/////////////////////////////////////////////////////////////////////////
	public override bool setup(WindowController.WindowParameter parameter)
    {
		// Must run first: it replaces the three button fields with fresh instances and sets
		// rewardWidth_, which the tile layout in the response handler reads.
		buildSetupHierarchy();

		// 初めは報酬ボタンを隠す
		receiveButton_.gameObject.active = false;
		noButton_.gameObject.active = false;
		closeButton_.gameObject.active = false;

		nowPoint_ = (int)parameter.hash["point"];
		// An empty type closes the window at once but still reports it as opened. The point value
		// is cast before this check, so the hash must hold "point" even then.
		if (string.Empty == (string)parameter.hash["type"]) {
			Close();
			return true;
		}

		normType_ = (string)parameter.hash["type"];

		/// リワード情報取得
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender) {
				try {
					var webApi = (WebApiClient)sender;
					webApi.getEventsTrophyProgress(normType_, delegate(object result) {
						try {
							if(result == null) {
								return;
							}

							// 報酬表示オブジェクトを8つ作る
							GameObject rewardObj = SceneResources.load<GameObject>("RewardNormWindow");
							rewards_ = new List<RaidBossNormReward>();
							for(int i = 0; i < rewardNum_g; i++) {
								GameObject popObj = (GameObject)Instantiate(rewardObj);
								popObj.transform.parent = rewardRoot_;

								// Tiles form two rows of four. With the mid width 87, columns
								// x=0..3 land at -261, -87, 87 and 261 (spacing of twice the
								// width, centred on zero), and rows y=0 and 1 land at +64.5 and
								// -64.5.
								int x = i % 4;
								int y = i / 4;

								popObj.transform.localPosition = (Vector3.right * rewardWidth_ * (x - 2) * 2) +
																 (Vector3.right * rewardWidth_) +
																 (Vector3.down * (y - 0.5f) * 129);

								rewards_.Add(popObj.GetComponent<RaidBossNormReward>());
							}
							
							setNowNormStatus((Hashtable)result);
						} catch {
						}
					});
				} catch {
				}
			}
		);

		// Windowを開くことに成功したらtrue
		return true;
	}

	/// <summary>
	/// Creates the result hash on demand, so the status can be attached even when no hash was set.
	/// </summary>
	void setResultLastNormStatus(string status) {
		if( null == result_.hash ) {
			result_.hash = new Hashtable();
		}
		result_.hash["normStatus"] = status;
	}

	private void buildSetupHierarchy() {
		GameObject temp;
		
		// Each button is rebuilt through GlobalButton at the original's parent, position and name,
		// keeping the original's invoke target and method. The original object is then destroyed
		// and the field points at the new one.
		Transform trans = receiveButton_.transform;
		UIButton btn = receiveButton_;
		temp = GlobalButton.CreateNonLayoutYesButton(
			trans.parent, btn.scriptWithMethodToInvoke, btn.methodToInvoke);
		temp.transform.localPosition = trans.localPosition;
		temp.name = trans.name;
		
		receiveButton_ = temp.GetComponent<UIButton>();
		Destroy(trans.gameObject);

		trans = noButton_.transform;
		btn = noButton_;
		temp = GlobalButton.CreateNonLayoutNoButton(
			trans.parent, btn.scriptWithMethodToInvoke, btn.methodToInvoke);
		temp.transform.localPosition = trans.localPosition;
		temp.name = trans.name;

		noButton_ = temp.GetComponent<UIButton>();
		Destroy(trans.gameObject);

		trans = closeButton_.transform;
		btn = closeButton_;
		temp = GlobalButton.CreateNonLayoutCloseButton(
			trans.parent, btn.scriptWithMethodToInvoke, btn.methodToInvoke);
		temp.transform.localPosition = trans.localPosition;
		temp.name = trans.name;

		closeButton_ = temp.GetComponent<UIButton>();
		Destroy(trans.gameObject);

		// リワードの幅設定
		if (Configs.LayoutType.Low == ServiceLocator<Configs>.Instance.Layout) {
			rewardWidth_ = RewardWidthLow_g;
		} else {
			rewardWidth_ = RewardWidthMid_g;
		}
	}

	/// <summary>
	/// 手動で閉じる
	/// </summary>
	public void Close() {
		result_.id = WindowController.WindowResultId.close;
		setResultLastNormStatus(lastNormState_);
		StartCoroutine("close", 0.0f);
	}
		
	/// <summary>
	/// 報酬を受け取る
	/// </summary>
	public void recieve() {
        // Disabled before the request, so further presses do nothing while it is pending.
        // setNowNormStatus enables it again if another level is complete.
        receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		// リワードの手動受け取りアクセス用webApi
		ServiceLocator<RpcQueue>.Instance.reliable(
			delegate(object sender) {
				try {
					var webApi = (WebApiClient)sender;
					// The second argument is the progress key: "vsBattle" sends "vsBattlePoint",
					// the same key setNowNormStatus reads.
					webApi.receiveEventsTrophy(normType_, normType_ + "Point", delegate(object result) {
						try {
							if(result == null) {
								return;
							}
							
							// 報酬付与
							var hashA = new HashAccessor((Hashtable)result);
							RewardProcessor.processAll(hashA.getHash("rewards"),hashA.getHash("toInbox"));
							ServiceLocator<SoundPlayer>.Instance.sePlay("se001");
							// 報酬状態
							var progress = hashA.getHash("progress");
							hashA = new HashAccessor(progress);
							// "complete" here means the next level is already reached, so the
							// window redraws from the returned progress. Any other status closes
							// the window with an ok result carrying that status.
							lastNormState_ = hashA.getHash(normType_ + "Point")["status"].ToString();
							//continnue
							if(lastNormState_ == "complete") {
								setNowNormStatus(progress);
							}
							//close
							else {
								result_.id = WindowController.WindowResultId.ok;
								setResultLastNormStatus(lastNormState_);
								StartCoroutine("close", 0.0f);
							}
						} catch {
						}
					});
				} catch {
				}
			}
		);
	}

	/// <summary>
	/// Returns the trophy table for a quota type, or null for any other string. Exceptions raised
	/// later in setNowNormStatus are caught by the response handlers that call it.
	/// </summary>
	public static TrophyCommonTableAccessor getNormTypeTableAccessor(string type) {
		switch(type) {
		case "giganticRaidBoss":
			return Singleton<GiganticRaidBossTrophyTableAccessor>.Instance;
        case "vsBattle":
            return Singleton<VsBattleTrophyTableAccessor>.Instance;
        case "turfWarBattle":
            return Singleton<TurfWarBattleTrophyTableAccessor>.Instance;
        case "siegeBattle":
            return Singleton<SiegeBattleTrophyTableAccessor>.Instance;
        case "strategyBattle":
            return Singleton<StrategyBattleTrophyTableAccessor>.Instance;
		}
		return null;
	}

	/// <summary>
	/// 報酬達成時のパラメータを作成
	/// </summary>
	class trophyTableParams { public trophyTableParams(int amount, string rewardId) { clearAmount_ = amount; rewardId_ = rewardId; }
		public int clearAmount_;
		public string rewardId_;
	}

	/// <summary>
	/// Only turf war quotas choose a reward variant, using the catalogue field id of the current
	/// battlefield. Every other type passes an empty suffix to getReward.
	/// </summary>
	private string getClearRewardSuffix() {
		if( normType_ == "turfWarBattle" ) {
			string fieldId = Singleton<TurfWarBriefCache>.Instance.Battlefield;
			return Singleton<TurfWarBattleFieldTableAccessor>.Instance.getFieldIdFromCatalogue( fieldId );
		}
		return string.Empty;
	}

	/// <summary>
	/// Reads the level and status under "&lt;type&gt;Point", looks up the clear amount and reward
	/// id for that level, then sets the text, buttons and tiles. lastNormState_ is updated here, so
	/// a later Close reports this status.
	/// </summary>
	private void setNowNormStatus(Hashtable table) {
		// テーブルアクセサの取得
		var trophyTableAccessor = getNormTypeTableAccessor(normType_);
		
		// 報酬アクセサの取得
		var rewardTableAccessor= Singleton<RewardTableAccessor>.Instance;

		// メッセージアクセサの取得
        var message			= Singleton<MessageTableAccessor>.Instance;
		// API結果アクセサの取得
		var hashA			= new HashAccessor(table);
		
		// 現在の達成情報の抽出
		var progress		= hashA.getHash(normType_ + "Point");
		hashA				= new HashAccessor(progress);
		var nowLevel		= hashA.getInt("level");
		var trophyParam 	= trophyTableAccessor.getClearAmount(trophyTableAccessor.getKey(nowLevel));
		var nowrewardId		= getClearRewardSuffix();
		var nowReward 		= trophyTableAccessor.getReward(trophyTableAccessor.getKey(nowLevel), nowrewardId);
		
		lastNormState_			= hashA.getString("status");
		var condition		= lastNormState_;

		// とりあえず報酬達成か未達成かだけ判別させる
		var showflag = false;
		switch(condition) {
		case "complete":
			// 報酬が表示できる
			receiveButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			pointSprite_.Text = string.Format(message.getMessage(normSettingParams_[normType_] + "_NORM_COMPLETE"), trophyParam);
			showflag = true;
			break;
		case "accept":
			// 受け取るボタンを無効にする
            receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			// The second argument is the number of points still needed: a clear amount of 500 with
			// nowPoint_ 320 shows 180.
			pointSprite_.Text = string.Format(message.getMessage(normSettingParams_[normType_] + "_NORM_NEXT"), trophyParam, trophyParam - nowPoint_);
			showflag = false;
			break;
		case "lock":
			// 受け取るボタンを無効
			receiveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
            // ノルマメッセージ: ノルマロック
			pointSprite_.Text = message.getMessage("NORMREWARD_MSG_NORM_LOCK");
			// 報酬のクリアの方を強制的にdisable
			for(var i = 0; i < rewards_.Count; i++) {
				rewards_[i].setNonData();
			}
			showflag = false;
			break;
		}
		// Receive and No are shown only for "complete"; otherwise only Close is shown. An
		// unmatched status also lands here, with Close shown and the text left unchanged.
		receiveButton_.gameObject.active = showflag;
		noButton_.gameObject.active = showflag;
		closeButton_.gameObject.active = !showflag;

		// ロック状態なら報酬はからでいい
		if("lock" == condition) {
			return;
		}
		
		// 報酬リストを取得(getRewardで取得できる数だけ)
		var dataList = new List<RewardTableAccessor.RewardData>();
		// Reward slots are numbered from 1. Slots whose itemId is "none" are skipped and the rest
		// are packed to the front. If only slots 1, 2 and 4 hold items, tiles 0 to 2 show them and
		// tiles 3 to 7 are cleared.
		for(var i = 0; i < rewards_.Count; i++) {
			var rewardData = rewardTableAccessor.getReward(nowReward, i + 1);
			if(rewardData.itemId != "none") {
				dataList.Add(rewardData);
			}
		}
		
		// 報酬の表示
		for(var i = 0; i < rewards_.Count; i++) {
			if(i < dataList.Count) {
				rewards_[i].setData(dataList[i]);
			} else {
				rewards_[i].setNonData();
			}
		}
	}
}
