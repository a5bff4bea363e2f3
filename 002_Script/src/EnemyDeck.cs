/*
 * Controls the panel that shows the chosen opponent's status and five-card deck, along with the
 * battle, list-update, politic and title objects that are shown or hidden with it. Awake looks up
 * the scene objects by absolute path and hides the panel by moving it to an off-screen position.
 * OnEnable and OnDisable route through IsEnable, which moves the panel and toggles those objects
 * together. setStartEnemy waits until the card set holds five cards before setEnemy fills the
 * status and deck.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemyDeck : MonoBehaviour
{
	private StatusSprites status_;

	public CardSet characters_;

	private AdversaryData data_;

	public GameObject deckBg_;

	public GameObject btnGotoBattle_;

	public GameObject btnListUpdate_;

	public GameObject btnToPolitic_;

	public GameObject recordpoint_;

	public GameObject type_;

	public GameObject characterDeck_;

	public GameObject title_;

	private GameObject vsSetting_;

	/// <summary>
	/// Position used when the panel is visible; non-Low layouts then lift it by 50 through
	/// setOffsetY.
	/// </summary>
	private readonly Vector3 visiblePos_ = new Vector3(-144f, 19f, 0f);

	public AdversaryData EnemyData
	{
		get
		{
			return this.data_;
		}
	}

	/// <summary>
	/// Showing sets the visible position; hiding moves the panel to the shared off-screen position.
	/// Each related object is toggled only when it exists.
	/// </summary>
	private void IsEnable(bool bEnable)
	{
		if (bEnable)
		{
			base.transform.localPosition = this.visiblePos_;
			Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
			if (layout != Configs.LayoutType.Low)
			{
				this.setOffsetY(50f);
			}
		}
		else
		{
			base.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
		}
		if (this.deckBg_ != null)
		{
			this.deckBg_.active = bEnable;
		}
		if (this.btnGotoBattle_ != null)
		{
			this.btnGotoBattle_.active = bEnable;
		}
		if (this.btnListUpdate_ != null)
		{
			this.btnListUpdate_.active = bEnable;
		}
		if (this.btnToPolitic_ != null)
		{
			this.btnToPolitic_.SetActiveRecursively(bEnable);
		}
		if (this.vsSetting_ != null && this.vsSetting_.GetComponent<vsSetting>().goSimpleVsButton_ != null)
		{
			this.vsSetting_.GetComponent<vsSetting>().goSimpleVsButton_.gameObject.SetActiveRecursively(bEnable);
		}
		if (this.title_ != null)
		{
			this.title_.active = bEnable;
		}
	}

	private void OnDisable()
	{
		this.IsEnable(false);
	}

	private void OnEnable()
	{
		this.IsEnable(true);
	}

	private void builderHierarchy()
	{
		// Runs IsEnable first, then overrides the background and battle button positions and sizes
		// for this screen.
		this.IsEnable(true);
		this.deckBg_.transform.localPosition = new Vector3(-158f, 19f, -0.1f);
		AutoSpriteBase autoSprite = this.deckBg_.GetComponent<AutoSpriteBase>();
		autoSprite.Setup(482f, 247f);
		base.transform.localPosition = this.visiblePos_;
		this.title_.transform.localPosition = new Vector3(-108f, 85f, 0f);
		this.btnGotoBattle_.transform.localPosition = new Vector3(-156f, -171f, 0f);
		autoSprite = this.btnGotoBattle_.GetComponent<AutoSpriteBase>();
		autoSprite.Setup(486f, 134f);
		// Deactivates the list-update button found in Awake and replaces it with a fresh instance
		// whose press is routed to the vsSetting component.
		if (this.btnListUpdate_ != null)
		{
			this.btnListUpdate_.active = false;
		}
		this.btnListUpdate_ = (GameObject)UnityEngine.Object.Instantiate(SceneResources.load<GameObject>("listUpdate"));
		this.btnListUpdate_.transform.parent = base.transform;
		this.btnListUpdate_.GetComponent<UIButton>().scriptWithMethodToInvoke = this.vsSetting_.GetComponent<vsSetting>();
		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
		if (layout == Configs.LayoutType.Low)
		{
			this.btnListUpdate_.transform.localPosition = new Vector3(379f, 102f, 0f);
		}
		else
		{
			this.btnListUpdate_.transform.localPosition = new Vector3(379f, 94f, 0f);
			this.setOffsetY(50f);
		}
	}

	private void Awake()
	{
		this.deckBg_ = GameObject.Find("/root/bg/enemyDeckBg");
		this.btnGotoBattle_ = GameObject.Find("/root/vsSetting/goToBattle");
		this.btnListUpdate_ = GameObject.Find("/root/vsSetting/listUpdate");
		this.btnToPolitic_ = GameObject.Find("/root/toPolitic");
		this.recordpoint_ = base.transform.FindChild("recordpoint").gameObject;
		this.type_ = base.transform.FindChild("type").gameObject;
		this.characterDeck_ = base.transform.FindChild("characterDeck").gameObject;
		this.vsSetting_ = GameObject.Find("/root/vsSetting");
		// Reparents the scene's /root/bg/GameObject under this panel, so it moves and hides
		// together with the panel as the title.
		Transform titleTransform = GameObject.Find("/root/bg/GameObject").transform;
		titleTransform.parent = base.transform;
		this.title_ = titleTransform.gameObject;
		base.transform.localPosition = MakeMiscComponent.invisibleScreenPos_;
		this.status_ = base.GetComponent<StatusSprites>();
		GameObject nameObject = base.transform.FindChild("name").gameObject;
		this.status_.name_ = MakeMiscComponent.changeTextMeshToSysFontText(nameObject, 20, SysFontText.PivotAlignment.Left, SysFont.Alignment.Left, 1, 11);
	}

	/// <summary>
	/// Sets absolute y values rather than adding to them, so repeated calls do not stack. An offset
	/// of 50 puts the background and panel at 69 and the battle button at -121.
	/// </summary>
	private void setOffsetY(float yoffset)
	{
		Transform target = this.deckBg_.transform;
		target.localPosition = new Vector3(target.localPosition.x, 19f + yoffset, target.localPosition.z);
		target = base.transform;
		target.localPosition = new Vector3(target.localPosition.x, 19f + yoffset, target.localPosition.z);
		target = this.btnGotoBattle_.transform;
		target.localPosition = new Vector3(target.localPosition.x, -171f + yoffset, target.localPosition.z);
	}

	private void Start()
	{
		this.builderHierarchy();
	}

	public IEnumerator setStartEnemy(AdversaryData data, CountrySettingAccessor accessor)
	{
		if (data == null)
		{
			this.status_.setActiveStatusSprite(false);
			yield break;
		}
		// Keeps the status sprites hidden each frame until the card set reports exactly 5 cards.
		while (this.characters_.cardsCount != 5)
		{
			this.status_.setActiveStatusSprite(false);
			yield return null;
		}
		this.status_.setActiveStatusSprite(true);
		this.setEnemy(data, accessor);
	}

	public void setEnemy(AdversaryData data, CountrySettingAccessor accessor)
	{
		// Returns at once when the same data reference is set again, so the status and deck are
		// not rebuilt.
		if (this.data_ == data)
		{
			return;
		}
		this.data_ = data;
		this.status_.setUp(data, accessor);
		this.characters_.setAdversaryCard(data.DeckData);
	}
}
