/*
 * Drives one mission icon in the mission list. setupFile stores the progress status, starts an
 * asynchronous sprite load and parents the icon under "MissionIconBase". The load callback adds a
 * collider, sets the render camera and the number label, then sets isReady_. Update stays in init
 * until that load is done and the manager reports loaded. After that it shows or removes the NEW
 * and CLEAR badges each frame from the mission's current status. Clicking starts the mission, and
 * setIndex places or hides the icon by list position.
 */
using UnityEngine;

// Politicエクスプローラのアイコン
public class PoliticMissionIcon : PoliticMissionIconBase
{
	// アイコン初期座標
	private static readonly Vector3 iconPos_ = new Vector3(45.0f, -5.0f, -10.0f);
	private static readonly Vector3 commonIconPos_ = new Vector3(112.0f, -5.0f, -10.0f);
	
	// Awake関数
	private void Awake()
	{
		manager_ = GameObject.Find("MissionCamera").GetComponent<PoliticMissionManager>();
		base_ = null;
		newIcon_ = null;
		clearIcon_ = null;
		phase_ = Phase.init;
		isReady_ = false;
		SetupResolution();
	}
	
	// 破棄
	private void OnDestroy()
	{
		// Moves Update out of the main phase before the badges and loader are destroyed.
		phase_ = Phase.end;
		
		// 追加アイテムもでしちゃう
		if(null != newIcon_)
		{
			Destroy(newIcon_);
			newIcon_ = null;
		}
		
		if(null != clearIcon_)
		{
			Destroy(clearIcon_);
			clearIcon_ = null;
		}
		
		if(null != base_)
		{
			Destroy(base_.gameObject);
			base_ = null;
		}
	}
	
	// Update関数
	private void Update()
	{

		switch(phase_)
		{
		case Phase.init:
			// Both this icon's sprite load and the manager's loading must be finished.
			if(isReady_ && PoliticMissionManager.IsLoaded == true)
			{
				phase_ = Phase.main;
			}
			break;
		case Phase.main:
			updateNewIcon();
			updateClearIcon();
			updateCommonIcon();
			break;
		default:
			break;
		}
	}
	

	// クリック時
	protected override void OnMouseDown()
	{
		if(IsEnable == false)
		{
			return;
		}

		// Clicks are ignored while the icon is disabled or while PoliticOperator reports an
		// operation in progress.
		if(PoliticOperator.IsOperated == true)
		{
			return;
		}
		
		ServiceLocator<SoundPlayer>.Instance.sePlay(seStartScript_);
		manager_.requestStartMission(bch);
	}
	
	// MissionCodeの追加描画
	private void	addMissionCode(PoliticMissionProgressStatus status)
	{
		// Only the icon file "mission_000002" gets a text label, showing the table's IconIndex.
		if (status.conditionTable.IconFileName == "mission_000002")
		{
			// 複製
			GameObject	prefab = SceneResources.load<GameObject>("font18");
			GameObject	surfaceClone = (GameObject)Instantiate(prefab);
			SpriteText	spriteText = surfaceClone.GetComponent<SpriteText>();
			if (null != spriteText)
			{
				spriteText.Color = new Color(0x41 / 255.0f, 0x28 / 255.0f, 0x0A / 255.0f, 0xFF / 255.0f);
				spriteText.text = status.conditionTable.IconIndex.ToString();
				spriteText.Anchor = SpriteText.Anchor_Pos.Lower_Center;
				spriteText.RenderCamera = GameObject.Find("MissionCamera").camera;
				// The label starts inactive when this icon is inactive, so it is not shown ahead
				// of the icon.
				if (!gameObject.active)
				{
					spriteText.gameObject.active = false;
				}
			}
			surfaceClone.transform.parent = gameObject.transform;
			// The low layout puts the label 24 units below the icon's origin; other layouts use
			// 26.
			if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
			{
				surfaceClone.transform.localPosition = new Vector3(0f, -24f, 0f);
			}
			else
			{
				surfaceClone.transform.localPosition = new Vector3(0f, -26f, 0f);
			}
		}
	}

	// アイコンの読み込み
	public void setupFile(PoliticMissionProgressStatus status)
	{
		if(status == null)
		{
			return;
		}
		
		bch = status;
		string icon = status.conditionTable.IconFileName;;
		
		base_ = gameObject.AddComponent<AsyncLoadSprite>();
		base_.setSize(IconSize_.x, IconSize_.y);
		// The callback runs once loading completes; isReady_ is set last so Update cannot enter
		// main before the collider and camera exist.
		base_.load(AssetPathConverter.convertUnity3dUrl(icon), icon, delegate()
		{
			gameObject.AddComponent<BoxCollider>();
			MeshRenderer workRenderer = gameObject.GetComponent<MeshRenderer>();
			workRenderer.castShadows = false;
			workRenderer.receiveShadows = false;
			SimpleSprite simpleSprite = gameObject.GetComponent<SimpleSprite>();
			simpleSprite.RenderCamera = GameObject.Find("MissionCamera").camera;
			// MissionCodeを追加しておく
			addMissionCode(status);
			isReady_ = true;
		});

		// Parenting and placement happen at once, before the sprite has loaded.
		GameObject baseObj = GameObject.Find("MissionIconBase");
		if(null != baseObj)
		{
			transform.parent = baseObj.transform;
		}
		transform.localScale = Vector3.one;
		transform.localPosition = basePos_;
		transform.localRotation = Quaternion.identity;
	}
	
	// NEWアイコン削除
	private void destroyNewIcon()
	{
		if(null != newIcon_)
		{
			Destroy(newIcon_);
			newIcon_ = null;
		}
	}
	
	// NEWアイコンの更新
	private void updateNewIcon()
	{
		if(bch == null)
		{
			return;
		}
		
		// アイコン表示がONの時
		if (bch.NowStatus == PoMissionStatus.opened)
		{
			// 生成されていないとき
			if(null == newIcon_)
			{
				// 新規に作る
				GameObject	prefab = SceneResources.load<GameObject>("IconNew");
				newIcon_ = (GameObject)Instantiate(prefab, iconPos_, Quaternion.identity);
				if(null != newIcon_)
				{
					newIcon_.transform.parent = transform;
					// Instantiate took iconPos_ as a world position, so it is reapplied as a local
					// offset after parenting.
					newIcon_.transform.localPosition = iconPos_;
				}
			}
			else
			{
				// 色設定を丸ごと変更
				newIcon_.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, manager_.BringRate);
			}
		}
		// 非表示の時
		else
		{
			// Any status other than opened removes the NEW badge.
			destroyNewIcon();
		}
	}
	
	// クリアアイコン削除
	private void destroyClearIcon()
	{
		if(null != clearIcon_)
		{
			Destroy(clearIcon_);
			clearIcon_ = null;
		}
	}

	// クリアアイコンの更新
	private void updateClearIcon()
	{
		if(bch == null)
		{
			return;
		}
		
		// Only the finished status shows the CLEAR badge.
		if(bch.NowStatus == PoMissionStatus.finished)
		{
			if(null == clearIcon_)
			{
				// 新規に作る
				GameObject	prefab = SceneResources.load<GameObject>("IconClear");
				clearIcon_ = (GameObject)Instantiate(prefab, iconPos_, Quaternion.identity);
				if(null != clearIcon_)
				{
					clearIcon_.transform.parent = transform;
					clearIcon_.transform.localPosition = iconPos_;
				}
			}
			else
			{
				// 色設定を丸ごと変更
				clearIcon_.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, manager_.BringRate);
			}
		}
		else
		{
			destroyClearIcon();
		}
	}
	
	// 一般アイコンの更新
	private void updateCommonIcon()
	{
	}
	
	// 順番の指定
	public override void setIndex(int index, int startIndex, int total, bool status)
	{
		// 0以下になるときと、それより大きい時は負担の方が大きいのでずっと非表示に
		int workIndex = (index - offsetIndex_);

		// Visible only inside a window of displayMissionMax_ entries starting at startIndex. For
		// example, with offsetIndex_ 2 and index 5, workIndex is 3. That is visible for startIndex
		// 0 and a window of 5, and is placed 3 × IconOffset_ below basePos_. The position uses
		// workIndex itself, not its distance from startIndex.
		if((workIndex < startIndex) || (workIndex >= (displayMissionMax_ + startIndex)))
		{
			gameObject.SetActiveRecursively(false);
		}
		else
		{
			gameObject.SetActiveRecursively(status);
			if(total <= displayMissionMax_)
			{
				// 合計数が少ないとき
				transform.localPosition = new Vector3(basePos_.x, basePos_.y - IconOffset_ * workIndex, basePos_.z);
			}
			else
			{
				// 合計数が多いとき
				transform.localPosition = new Vector3(basePos_.x, basePos_.y - IconOffset_ * workIndex, basePos_.z);
			}
		}
	}
}
