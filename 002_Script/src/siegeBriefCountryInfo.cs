/*
 * Lays out one country's siege panel: the commander bust-up, the country banner and, when a
 * remaining country is named, a "lastTeam" label. setup picks positions and banner scale from the
 * configured layout, with Low using smaller values, before the plates are set up.
 */
using UnityEngine;

/// <summary>
/// 攻城戦国家情報表示
/// </summary>
public class siegeBriefCountryInfo : MonoBehaviour {

	public GameObject			goLastTeam_;			// 残国表示
	public siegeBriefPlateBustUp	plateBustUp_;			// 総大将
	public siegeBriefPlateCountry	plateCountry_;			// 国家バナー

	public string				countryId_ =  "country01";
	public string				subContryId_ = string.Empty;

	/// <summary>
	/// セットアップ
	/// </summary>
	void Start () {
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	/// <param name="countryId">国ID</param>
	/// <param name="subCountryId">残っている国ID</param>
	public bool setup(string countryId, string subCountryId)
	{
		// If any inspector reference is missing, setup returns false before anything is moved or
		// changed.
		if (null == goLastTeam_ || null == plateBustUp_ || null == plateCountry_) {
			Debug.Log("Error : setup()");
			return false;
		}

		// 国IDを設定
		Vector3 pos;
		Configs config = ServiceLocator<Configs>.Instance;
		Configs.LayoutType layout = config.Layout;
		plateBustUp_.setup(countryId);
		int bustUpY;
		int platePositionY;
		float scale;
		int lastY;
		int lastX;
		// Only Low has its own values, and every other layout uses the default branch.
		switch (layout ) {
		case Configs.LayoutType.Low:
			bustUpY = -17;
			platePositionY = -164;
			scale = 0.5f;
			lastY = -223;
			lastX = 42;
			break;
		default:
			bustUpY = 0;
			platePositionY = -186;
			scale = 0.75f;
			lastY = -300;
			lastX = 80;
			break;
		}
		pos = plateBustUp_.transform.localPosition;
		pos.x = 0;
		pos.y = bustUpY;
		pos.z = 100;		// 座標をちょっと手前にずらす
		plateBustUp_.transform.localPosition = pos;

		pos = plateCountry_.transform.localPosition;
		pos.x = 0;
		pos.y = platePositionY;
		pos.z = 0;
		plateCountry_.transform.localPosition = pos;
		plateCountry_.transform.localScale = new Vector3(scale, scale, 1);
		plateCountry_.setup(countryId);

		// 目標がある場合
		if (null != subCountryId && string.Empty != subCountryId) {
			Transform last = transform.FindChild("lastTeam");
			if (null != last) {
				SpriteText lastTeamText = last.GetComponentInChildren<SpriteText>();
				lastTeamText.Text = Singleton<CountrySettingAccessor>.Instance.getShortCountryNameMessage(subCountryId);	// 攻城戦出陣国テキスト
				lastTeamText.renderer.enabled = true;
				last.renderer.enabled = true;
				// The label mirrors to the side facing the centre. Example: in the Low layout, a
				// panel at local x 50 puts it at x -42, and one at x 0 or less puts it at 42.
				last.localPosition = new Vector3((transform.localPosition.x > 0) ? -lastX : lastX, lastY, last.localPosition.z);
			}
		}

		return true;
	}

	/// <summary>
	/// セットアップ済か?
	/// </summary>
	public bool IsSetup {
		get
		{
			// This returns true whether or not setup has run or succeeded.
			return true;
		}
	}
}
