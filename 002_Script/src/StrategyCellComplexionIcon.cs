/*
 * Drives a cell's info icon: team squad counts, contribution gauges, ranker avatars, and strategy
 * or night-battle multiplier icons. Every team array is indexed with "a" as 0 and "b" as 1. setup
 * fills counts and gauges from a Hashtable whose numbers arrive boxed as double. The strategize
 * methods switch between the player's own icons and the team icons. Awake hides each ranker until
 * setRanker supplies data.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// セル情報表示アイコン
/// </summary>
public class StrategyCellComplexionIcon : MonoBehaviour {
	// 初期配置
	public StrategyCellContributionBar[] contributionBars_;
	public GameObject[] rankers_;
	public GameObject[] rankerIcons_;
	public StrategyCellSquadCount[] squads_;
	// 作戦
	public StrategyCellStrategize selfStrategize_;
	public StrategyCellTeamStrategize[] teamStrategizes_;
	// 夜戦
	public StrategyCellStrategize selfCounterAttack_;
	public StrategyCellTeamCounterAttack[] teamCounterAttack_;
	

	
	// どの拠点にいるのか
	public Strategy strategy_ = null;

	/// <summary>
	/// The order here fixes which array slot each team key uses; IndexOf gives -1 for any other
	/// key.
	/// </summary>
	private readonly System.Collections.Generic.List<string> teamIndices_
		= new System.Collections.Generic.List<string>{"a", "b"};
	
	private int getTeamIndex(string team) {
		return teamIndices_.IndexOf(team);
	}

	/// <summary>
	/// 表示更新初期化
	/// </summary>
	private void Awake() {
		foreach (GameObject ranker in rankers_) {
			// A null param takes setRanker's hide branch, so no ranker shows before data arrives.
			setRanker (ranker, null, -1);
		}
	}

	/// <summary>
	/// data更新
	/// </summary>
	public void setup(Hashtable param, Strategy strategy) {
		strategy_ = strategy;
		
		// 拠点の人数
		Hashtable forceSizes = (Hashtable)param["forceSizes"];
		foreach (System.Collections.DictionaryEntry data in forceSizes) {
			int index = getTeamIndex(data.Key.ToString());
			// Unboxing to double and then casting to int requires a boxed double; any other boxed
			// type throws InvalidCastException.
			squads_[index].Value = (int)(double)data.Value;
		}

		// ゲージ更新
		Hashtable contributions = (Hashtable)param["contributions"];
		foreach (System.Collections.DictionaryEntry data in contributions) {
			int index = getTeamIndex(data.Key.ToString());
			contributionBars_[index].Value = (int)(double)data.Value;
		}
	}

	/// <summary>
	/// 自分の作戦を表示する
	/// </summary>
	public void setSelfStrategize(Hashtable param, bool isCounterAttack) {
		float ratio = 0.0f;
		// Without a ratio key the ratio stays 0, and setting 0 hides both own icons.
		if (param.ContainsKey("ratio")) {
			ratio = (float)(double)param["ratio"];
		}
		if (isCounterAttack) {
			selfCounterAttack_.Value = ratio;
			selfStrategize_.Value = 0;
		} else {
			selfCounterAttack_.Value = 0;
			selfStrategize_.Value = ratio;
		}
		// Showing the player's own multiplier clears every team icon.
		foreach (StrategyCellTeamStrategize teamStrategize in teamStrategizes_) {
			teamStrategize.Value = 0.0f;
		}
		foreach (StrategyCellTeamCounterAttack counterAttack in teamCounterAttack_) {
			counterAttack.Value = 0.0f;
		}
	}
	
	/// <summary>
	/// チームの作戦を表示する
	/// </summary>
	public void setTeamStrategize(string team, float ratio, bool isCounterAttack) {
		// Team display hides both own icons but leaves the other team's icons and the other mode's
		// icons as they were.
		selfStrategize_.Value = 0.0f;
		selfCounterAttack_.Value = 0.0f;

		int index = getTeamIndex(team);
		if (isCounterAttack) {
			teamCounterAttack_[index].Value = ratio;
		} else {
			teamStrategizes_[index].Value = ratio;
		}
	}

	/// <summary>
	/// ランカー情報更新
	/// </summary>
	public void setRanker(string team, Hashtable param) {
		int index = getTeamIndex(team);
		// Unknown team keys are ignored here, unlike in setup and setTeamStrategize.
		if (index < 0) { return; }
		setRanker (rankers_[index], param, index);
	}

	/// <summary>
	/// ランカーアイコン情報設定
	/// </summary>
	private void setRanker(GameObject root, Hashtable param, int teamIndex) {
		if (null == param) {
			GameObjectUtil.SetActiveRecursively (root, false);
			return;
		}
		GameObjectUtil.SetActiveRecursively (root, true);

		// Without an "icon" child there is no loader to use, so the ranker is hidden again.
		Transform icon = root.transform.FindChild ("icon");
		if (null == icon) {
			GameObjectUtil.SetActiveRecursively (root, false);
			return;
		}
		AsyncLoadSprite loader = icon.transform.gameObject.GetComponent<AsyncLoadSprite> ();

		Hashtable avatar = (Hashtable)param ["avatar"];
		string baseId = (string)avatar ["baseId"];
		int grade = (int)(double)avatar ["grade"];
		// cell表示更新
		ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;
		// The avatar's baseId maps to an item id, and that item's icon name becomes the asset path
		// to load.
		string charaID = itemsTable.getChara2ItemId(baseId);
		string iconName = itemsTable.getIconName( charaID );
		// 読み込んでいる間は表示しないとかできそうですが、
		// 非表示にしてから読み込みに失敗すると表示されなくなるので
		// とりあえずrendererでoffにすることで
		// 前の画像は表示されるけど文字が上にのらない店にしました
		root.renderer.enabled = false;
		loader.load (AssetPathConverter.convertUnity3dUrl (iconName), grade, () => {
			root.renderer.enabled = true;
		});
	}
	
	/// <summary>
	/// ズームフェード情報を反映
	/// </summary>
	public void setZoomFadeAlpha(float newAlpha) {
		// 拠点の人数
		foreach(StrategyCellSquadCount squad in squads_) {
			// Only alpha changes; the material's RGB is kept.
			Color squadColor = squad.icon_.renderer.material.color;
			squadColor.a = newAlpha;
			squad.icon_.renderer.material.color = squadColor;
		}

		// ランキングアイコン
		foreach(GameObject rankerIcon in rankers_) {
			Color rankerIconColor = rankerIcon.renderer.material.color;
			rankerIconColor.a = newAlpha;
			rankerIcon.renderer.material.color = rankerIconColor;

		}
		foreach(GameObject rankerFrameIcon in rankerIcons_) {
			Color rankerFrameIconColor = rankerFrameIcon.renderer.material.color;
			rankerFrameIconColor.a = newAlpha;
			rankerFrameIcon.renderer.material.color = rankerFrameIconColor;
		}
	}
}
