/*
 * Drives the norm-reward button. It shows how many points remain to the next reward level, keeps a
 * completion icon on the button, and opens NormRewardWindow. setup must run first, because it
 * stores the type and points and creates the icon that the other methods use. The window opens by
 * itself only when the status is "complete", either after a successful raid battle or after a
 * skipped battle in vsSetting.
 */
using UnityEngine;
using System.Collections;

public class NormRewardButtons : MonoBehaviour
{
	public GameObject openNormWindowButton_;
	public SpriteText nextNormPoint_;
	
	private SoundPlayer soundPlayer_;
	
	private int normPoint_;
	private string normType_ = string.Empty;

	private GameObject completeIcon_;
	private readonly Vector3 completeIconPositio_ = new Vector3(30.0f, -2.0f, -0.1f);
	
	/// <summary>
	/// Negative points are stored as 0. If parentObj is given, it becomes the parent and the button
	/// is placed at its origin.
	/// </summary>
	public void setup(string normType, int normPoint, string trophyStatus="none", GameObject parentObj=null) {
		soundPlayer_ = ServiceLocator<SoundPlayer>.Instance;
		this.normType_ = normType;

		// 設定チェック
		if( 0 <= normPoint ) {
			this.normPoint_ = normPoint;
		}else {
			this.normPoint_ = 0;
		}
		
		this.nextNormPoint_.Text = calcNextNormMessage(normPoint_, normType_);

		if( null != parentObj ) {
			this.transform.parent = parentObj.transform;
			this.transform.localPosition = Vector3.zero;
		}

		// The icon is created before the window may open, because the window's close callback can
		// hide it.
		this.createCompleteIcon(trophyStatus);
		this.openCompleteNormWindow(trophyStatus);
	}
	
	public static string calcNextNormMessage(int normPoint, string normType){
		MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;
		TrophyCommonTableAccessor table = NormRewardWindow.getNormTypeTableAccessor(normType);
		
		long dif = 0;
		string nextNormName = string.Empty;
		int tableCount = table.Count;
		int keyNumber;
		
		// Levels are walked from 1 upward, and the loop stops at the first level whose clear
		// amount exceeds the points. With amounts 100, 300 and 500 and 250 points, level 1 gives
		// -150, level 2 gives 50, and the text is "50".
		for (keyNumber=1; keyNumber <= tableCount; ++keyNumber) {
			nextNormName = table.getKey(keyNumber);
			if( string.Empty == nextNormName ) {
				continue;
			}
			// Subtracting as long keeps the difference from overflowing an int.
			dif = (long)table.getClearAmount(nextNormName) - (long)normPoint;
			if (0 < dif) {
				break;
			}
		}
		
		// When no level lies above the points, the loop ends with keyNumber at tableCount + 1 and
		// dif negative, which gives the completion message. At exactly 500 points dif is 0, so "0"
		// is shown instead.
		if ( 0 > dif && keyNumber >= tableCount ) {
			return messageTable.getMessage("NORMREWARD_MSG_NORMCOMPLETE");
		}else {
			// N0 formats the number with group separators and no decimals.
			return dif.ToString("N0");
		}
	}

	/// <summary>
	/// 対応した画面で達成していたらウインドウを開く
	/// </summary>
	private void openCompleteNormWindow(string status) {
		if( "none" == status ) {
			return;
		}

		// 対応してるシーンによってウインドウを開く
		if(
			"vsBattle" == ServiceLocator<StreamingSceneChanger>.Instance.PrevSceneName &&
			Singleton<BattleGiganticRaidBossCache>.Instance.isSuccessBattle &&
			"complete" == status
		) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se068");
			this.openNormRewardWindow();
		}else if(
			"vsSetting" == ServiceLocator<StreamingSceneChanger>.Instance.SceneName &&
			Singleton<vsSettingCache>.Instance.IsUseSkipBattle &&
			"complete" == status
		) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se068");
			this.openNormRewardWindow();
		}
	}

	/// <summary>
	/// 達成表示アイコン生成
	/// </summary>
	private void createCompleteIcon(string status) {
		// The first call instantiates the icon under the open-window button and shows it only for
		// "complete". Later calls can only switch it on, and only for a skipped battle in
		// vsSetting.
		if(null == this.completeIcon_) {
			// 前のシーンで未生成の場合、生成
			string prefabName = "NormCompleteIcon";
			GameObject iconPrefab = SceneResources.load<GameObject>(prefabName);
			this.completeIcon_ = (GameObject)UnityEngine.Object.Instantiate(iconPrefab);
			this.completeIcon_.transform.parent = this.openNormWindowButton_.gameObject.transform;
			this.completeIcon_.transform.localPosition = this.completeIconPositio_;

			bool isActive = ("complete" == status)? true: false;
			this.activeCompleteIcon(isActive);
			
		}else if(
			"vsSetting" == ServiceLocator<StreamingSceneChanger>.Instance.SceneName &&
			Singleton<vsSettingCache>.Instance.IsUseSkipBattle &&
			"complete" == status
		) {
			// 前のシーンで生成済みの場合、表示
			this.activeCompleteIcon(true);
		}
	}

	/// <summary>
	/// 表示状態セッター
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	private void activeCompleteIcon(bool isActive) {
		this.completeIcon_.active = isActive;
	}

	public void openNormRewardWindow() {
		this.soundPlayer_.sePlay("se068");
		WindowController ctrl = ServiceLocator<WindowController>.Instance;
		
		ctrl.create("NormRewardWindow", "reward", new Hashtable() {
			{ "point", normPoint_ },
			{ "type", normType_ },
		}, true, false, false, (WindowController.WindowResult winResult) => {
			// The window reports normStatus back, and any value other than "complete" hides the
			// icon.
			string status = winResult.hash["normStatus"].ToString();
			if("complete" != status) {
				this.activeCompleteIcon(false);
			}
		});
	}

	public void onOpenNormRewardWindowButton() {
		// アイコンを表示してる状態でタップしたら決定SEに変える
		if( null != completeIcon_ && completeIcon_.active ) {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se068");
		}else {
			ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
		}
		this.openNormRewardWindow();
	}
}
