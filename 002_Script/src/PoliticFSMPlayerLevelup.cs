/*
 * Plays the level-up script once pending experience objects and freezing buildings are gone. It
 * then checks whether the new level changes the map size in the player level table. If it does,
 * updateMap fades and rebuilds the map before returning. Otherwise the updater goes straight back
 * to its previous mode, or to Product when that mode was Levelup itself. mapId_ is taken from the
 * map at construction and used for every size lookup.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// プレイヤーレベルアップ演出
/// </summary>
public class PoliticFSMPlayerLevelup : PoliticFSMBase
{
	private Politic politic_;

    private PoliticOperator operator_;

	private PoliticGainResourceCreate creater_;

	bool isQuit_;

	private int mapId_;

	public PoliticFSMPlayerLevelup(PoliticMap map) : base(map)
    {
		politic_ = GameObject.Find("politic").GetComponent<Politic>();
        operator_ = map.Operator;
		creater_ = map.mapCamera_.transform.GetComponentInChildren<PoliticGainResourceCreate>();

		mapId_ = map.MapInfo.MapId;
        transition(wait);
    }

    public static PoliticFSMPlayerLevelup create(PoliticMap map)
    {
        return new PoliticFSMPlayerLevelup(map);
    }

    private int wait(int signal)
    {
        switch (signal) {
		case FSMBase.Signal.Enter:
			operator_.lockOperate();
			break;
		case FSMBase.Signal.Execute:
			// Waits until the resource effect creator exists, no experience objects remain and no
			// building is freezing; only then does the script start.
			if (null == creater_ || 0 < creater_.ExpObjectNum || Map.BuildingList.getFreezingBuildingCount() != 0) {
				break;
			}

			transition(levelup);
			break;
		case FSMBase.Signal.Exit:
			// Unlocks here even though levelup locks again on its Enter right after.
			operator_.unlockOperate();
			break;
        }

        return 0;
    }

    private bool isUpdateMapSize()
    {
		bool isUpdate = false;
        PlayerLevelTableAccessor table = Singleton<PlayerLevelTableAccessor>.Instance;
		int level = PoliticMap.Instance.UserInfo.Exp.level_;
		// Clamped so that level 1 is compared with itself and reports no change.
		int beforeLevel = level - 1;
		if (beforeLevel < 1) {
			beforeLevel = 1;
		}

		// マップサイズを取得
		ArrayList beforSizeArray = table.getMapSize(beforeLevel, mapId_);
		// Entries are boxed doubles, so each one is unboxed as double before being truncated to
		// int in the comparisons below.
		ArrayList afterSizeArray = table.getMapSize(level, mapId_);

		// サイズが変わってればマップサイズ更新フラグを立てる
		if ((int)(double)afterSizeArray[0] != (int)(double)beforSizeArray[0]) {
			// 二次元配列が{h, w}の順なので、変わってればすぐにマップサイズ更新フラグを立てる
			isUpdate = true;
		}

		if ((int)(double)afterSizeArray[1] != (int)(double)beforSizeArray[1]) {
			isUpdate = true;
		}

		return isUpdate;
    }

    /// <summary>
    /// レベルアップのスクリプトを再生
    /// </summary>
    private int levelup(int signal)
    {
        switch (signal) {
            case FSMBase.Signal.Enter:
                operator_.lockOperate();
				Map.BuildingList.allResetNowIcon();

				isQuit_ = false;

				int beforeLevel = Singleton<UserStatus>.Instance.Exp.level_ - 1;
				if (beforeLevel < 1) {
					beforeLevel = 1;
				}
				startScript("scr2_000002_01", null, () => isQuit_ = true);
                break;
            case FSMBase.Signal.Execute:
                if (isQuit_) {
					isQuit_ = false;

					// 演出終了後、マップサイズが変わって無いか確認し、変わってたらマップリサイズする
					if(isUpdateMapSize()) {
						transition(updateMap);
					} else {
						// Changing back to Levelup would enter this mode again, so Product is used
						// instead.
						if (Map.FSMUpdater.LastMode == PoliticFSMUpdater.Mode.Levelup) {
							Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
						} else {
							Map.FSMUpdater.changeMode(Map.FSMUpdater.LastMode);
						}
					}
                }

                break;
            case FSMBase.Signal.Exit:
                endScript();
                operator_.unlockOperate();
                break;
        }

        return 0;
    }

    /// <summary>
    /// レベルアップした結果、マップサイズが変わってたらリサイズする
    /// </summary>
    private int updateMap(int signal)
    {
        switch (signal) {
			case FSMBase.Signal.Enter:
				operator_.lockOperate();

				// フェード
				ServiceLocator<Fader>.Instance.play(1.0f, 0.5f);

				int level = PoliticMap.Instance.UserInfo.Exp.level_;
				ArrayList mapSizeArray = Singleton<PlayerLevelTableAccessor>.Instance.getMapSize(level, mapId_);

				// The current grid size is compared with the table. When it already matches,
				// isQuit_ is set at once and no reset runs.
				if (Map.gridMaxH_ != (int)(double)mapSizeArray[0] ||
					Map.gridMaxW_ != (int)(double)mapSizeArray[1]) {
					isQuit_ = false;

					// リサイズ
					politic_.resetMap(() => isQuit_ = true);
				} else {
					isQuit_ = true;
				}

                break;
			case FSMBase.Signal.Execute:
				if (isQuit_) {
					// Fades back in once the map is ready, then picks the next mode the same way
					// levelup does.
					ServiceLocator<Fader>.Instance.play(0f, 0.5f);

					if (Map.FSMUpdater.LastMode == PoliticFSMUpdater.Mode.Levelup) {
						Map.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.Product);
					} else {
						Map.FSMUpdater.changeMode(Map.FSMUpdater.LastMode);
					}
				}

				break;
			case FSMBase.Signal.Exit:
				operator_.unlockOperate();
				break;
        }

        return 0;
    }

	private void updateMapData(Callback callback)
    {
		int level = PoliticMap.Instance.UserInfo.Exp.level_;
		ArrayList mapSizeArray = Singleton<PlayerLevelTableAccessor>.Instance.getMapSize(level, mapId_);
        Map.resizeMap((int)(double)mapSizeArray[0], (int)(double)mapSizeArray[1]);

		callback();
    }

	private delegate void Callback();
}
