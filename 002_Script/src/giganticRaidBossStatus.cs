/*
 * Lays out the boss status panel once for the current layout type, then fills it from server data:
 * per-difficulty stamina costs go into the battle cache, a coloured HP bar is chosen by the
 * remaining HP ratio, and the remaining time is shown. bStart_ lets setBossStatus run the layout
 * itself when it is called before Start. setRestTime reads msgTable_, which is set only by
 * setBossStatus, so that call must come first.
 */
using UnityEngine;
using System.Collections;
using TimeSpan = System.TimeSpan;

public class giganticRaidBossStatus : MonoBehaviour {

	public SpriteText needPointText_;
	public SpriteText timeLeftText_; 				//残り時間表示
	public Transform hpRoot_;

	private MessageTableAccessor msgTable_ = null;

	private bool bStart_ = false;

	void Awake (){
		bStart_ = false;
	}

	void Start () {
		buildStartHierachy ();
	}

	void buildStartHierachy () {
		if( !bStart_ ) {
			Transform statusBackground;
			statusBackground = transform.FindChild ("bossStatusBG");

			Vector2 maskSize;
			bool hasSetCharaSize;
			Vector3 maskPos;
			Vector3 hpBarPos;
			Vector3 notePos;
			Vector3 timeLimitPos;
			
			Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;
			switch (layoutType) {
			case Configs.LayoutType.Low:
				maskSize = new Vector2 (356, 200);
				hasSetCharaSize = true;
				maskPos = new Vector3 (0, 45, 0);
				hpBarPos = new Vector3 (0, 74, 0);
				notePos = new Vector3 (0, 55, 0);
				timeLimitPos = new Vector3 (0, 100, 0);
				MakeMiscComponent.changeSpriteText( MakeMiscComponent.FontType.font18, needPointText_, 16);
				break;
			default:
				maskSize = new Vector2 (412, 256);
				hasSetCharaSize = false;
				maskPos = new Vector3 (0, 60, 0);
				hpBarPos = new Vector3 (0, 98, 0);
				notePos = new Vector3 (0, 78, 0);
				timeLimitPos = new Vector3 (0, 127, 0);
				MakeMiscComponent.changeSpriteTextTo18(needPointText_, true);
				break;
			}

			statusBackground.GetComponent<PackedSprite> ().SetSize (maskSize.x, maskSize.y);
			statusBackground.localPosition = maskPos;
			hpRoot_.localPosition = hpBarPos;
			needPointText_.transform.localPosition = notePos;
			timeLeftText_.transform.localPosition = timeLimitPos;
			MakeMiscComponent.changeSpriteTextTo18(timeLeftText_, hasSetCharaSize);

			bStart_ = true;
		}
	}

	public void setBossStatus ( Hashtable hash ) {
		buildStartHierachy ();

		HashAccessor info = new HashAccessor( hash );
		msgTable_ = Singleton<MessageTableAccessor>.Instance;

		HashAccessor needPoint = new HashAccessor( (Hashtable)hash ["needPoint"] );
		// Costs for difficulties 0 to 2 come from needPoint keys "0" to "2"; gotoBattle indexes
		// them by difficulty.
		int [] staminaCosts = new int [3];
		staminaCosts [0] = needPoint.getInt ("0");
		staminaCosts [1] = needPoint.getInt ("1");
		staminaCosts [2] = needPoint.getInt ("2");
		Singleton<BattleGiganticRaidBossCache>.Instance.battlePointDifficulty = staminaCosts;

		// A non-empty building type id replaces the cost text with the cannon message.
		if (ServiceLocator<WebApiClient>.Instance.BuildingTypeId.Length > 0) {
			needPointText_.Text = msgTable_.getMessage ("RAIDBOSS_MSG_GIGANTIC_DIFFICULTY_CANNON");
		}

		{
			string hpBarAsset = string.Empty;

			long totalHp = info.getLong ("hp");
			long currentHp = totalHp - info.getLong ("damage");
			
			if (currentHp < 0) {
				Debug.Log ("maxHp < damage");
				currentHp = 0;
			}
			
			// For hp 1000 and damage 400 the ratio is 0.6, which falls between 0.33 and 0.66 and
			// selects HpBar_02.
			float normalizeHp = (float)currentHp / (float)totalHp;

			if (normalizeHp > 0.66f) {
				hpBarAsset = "HpBar_01";
			} else if (normalizeHp > 0.33f) {
				hpBarAsset = "HpBar_02";
			} else {
				hpBarAsset = "HpBar_03";
			}

			// Every call instantiates another bar under hpRoot_.
			GameObject hpBar = (GameObject)GameObject.Instantiate ( SceneResources.load <GameObject>(hpBarAsset) );
			hpBar.transform.parent = hpRoot_;
			hpBar.transform.localPosition = Vector3.zero;
			hpBar.GetComponent<ExpObject>().enabled = false;
			hpBar.GetComponent<UIProgressBar> ().Value = normalizeHp;
		}

	}

	public void setRestTime ( long endRestTime ) {
		

		System.TimeSpan ts = TimeSpan.FromSeconds( endRestTime );

		// The extra minute makes the hours-and-minutes display round up: 90 seconds becomes 150
		// and shows 0 hours 2 minutes.
		ts = ts.Add( TimeSpan.FromMinutes( 1 ));
		timeLeftText_.Text = string.Format( msgTable_.getMessage("RAIDBOSS_MSG_GIGANTIC_TIMELEFT"), ts.Hours, ts.Minutes);
	
	}
}
