/*
 * Loads a deck screen's data, then builds and drives its card lists. setUp sends four server
 * requests (decks, protected characters, protected equipment, storage information) and counts down
 * as each answer arrives. Only when all four have answered does it build the card lists, enter
 * Make mode and select the character tab. After that, each card click updates the shared
 * nowPreviewFablic, and each tab change is passed to the cards, the preview and the mode in that
 * order. The static checks sort cards into deck cards and material cards by their code range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The deck scene's root: it loads the decks, protected ids and storage information, builds the
/// card lists, starts deck making, and keeps the card shown in the preview and the list tabs in
/// step. Its static checks tell material cards (wild, power-up, skill inheritance) by their code.
/// </summary>
public class DeckScene : MonoBehaviour
{
	public const string storageExtendSlotKey_g = "extendSlot";
	public const string storageExtendLimitKey_g = "extendLimit";
	public const string storageCountKey_g = "storedCount";

	/// <summary>
	/// Material cards have the highest codes, counting down from 65536 by grade: wild cards
	/// first, then power-up, then skill-inheritance cards. Only codes below them go in a deck.
	/// </summary>
	private const int wildCardCodeMin_g = 65437;
	private const int powerUpCardCodeMin_g = 65337;
	private const int skillCardCodeMin_g = 65237;

	public delegate void Callback();

	/// <summary>
	/// The deck's avatar; IsChangeAvatar tells whether it differs from the one loaded.
	/// </summary>
	public class Avatar
	{
		private string loadedId_ = string.Empty;

		public string AvatarId { get; private set; }

		public bool IsChangeAvatar {
			get { return AvatarId != loadedId_; }
		}

		/// <summary>
		/// Sets both the loaded and the current id, so IsChangeAvatar is false right after loading;
		/// the id is also passed on to DeckMake.
		/// </summary>
		public void load(string id)
		{
			loadedId_ = id;
			AvatarId = id;
			DeckMake.AvatarId = id;
		}

		/// <summary>
		/// Only the current id changes, so IsChangeAvatar becomes true once this id differs from
		/// the loaded one.
		/// </summary>
		public void setAvatar(string id, CharacterConflateFablic fablic)
		{
			AvatarId = id;
			DeckMake.AvatarId = id;
		}
	}

	public DeckCards cards_;
	public DeckMode mode_;
	public DeckPreview preview_;
	public GameObject maskObj_;
	public DeckAddMaxCharacter addMaxCharacter_;
	public UIRadioBtn characterButton_;
	public UIRadioBtn tacticsButton_;
	public UIRadioBtn equipButton_;
	public UIRadioBtn storageButton_;
	public UIRadioBtn storageModeButton_;
	public UIRadioBtn viewButton_;
	public UIRadioBtn makeButton_;

	public Avatar avatar_ = new Avatar();
	public CharacterConflateFablic nowPreviewFablic = null;

	public Hashtable DeckData { get; private set; }
	public Hashtable StorageInfoHash { get; set; }
	public List<string> ProtectIds { get; private set; }
	public List<string> ProtectEquipIds { get; private set; }
	public Dictionary<string, Hashtable> DeckBonus { get; private set; }
	public int SkillAccessionPoint { get; set; }
	public bool IsAttackDeckMaking { get; set; }
	public bool IsStrategyDeckMaking { get; set; }

	private bool isTroopView_ = false;
	private bool isSkillRarity_ = false;

	public bool IsTroopView {
		get { return isTroopView_; }
		// The setter passes the value to cards_ every time, even when it has not changed.
		set {
			isTroopView_ = value;
			cards_.setTropView(value);
		}
	}

	public bool IsSkillRarity {
		get { return isSkillRarity_; }
		set {
			isSkillRarity_ = value;
			cards_.setSkillRarityView(value);
		}
	}

	/// <summary>
	/// Seconds the storage stays shut after it was opened, as the storage information gives it.
	/// </summary>
	public int StorageInterval {
		get {
			// Gives 0 when no storage information has arrived or it has no "interval" entry.
			if (StorageInfoHash == null || StorageInfoHash["interval"] == null) {
				return 0;
			}
			// The value goes through double before the cast, so a number or numeric string such as
			// 90.7 yields 90.
			return (int)System.Convert.ToDouble(StorageInfoHash["interval"]);
		}
	}

	/// <summary>
	/// The lists and tables exist before Start, so the server callbacks in setUp can add to them.
	/// DeckData is not created here and stays null until the deck answer arrives.
	/// </summary>
	private void Awake()
	{
		ProtectIds = new List<string>();
		ProtectEquipIds = new List<string>();
		DeckBonus = new Dictionary<string, Hashtable>();
		StorageInfoHash = new Hashtable();
	}

	private void Start()
	{
		StartCoroutine(setUp());
	}

	private IEnumerator setUp()
	{
		// One count for each of the four requests below; each callback lowers it once, so their
		// answers may arrive in any order.
		int waiting = 4;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			((WebApiClient)sender).getDecks(delegate(object result) {
				setDeckData(result as Hashtable);
				waiting--;
			});
		});
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			((WebApiClient)sender).getProtectCharacters(delegate(object result) {
				addIds(ProtectIds, result);
				waiting--;
			});
		});
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			((WebApiClient)sender).getProtectEquips(delegate(object result) {
				addIds(ProtectEquipIds, result);
				waiting--;
			});
		});
		getStorageInfo(delegate {
			waiting--;
		});
		while (waiting > 0) {
			yield return null;
		}
		// The card lists are built only after all four answers are in.
		yield return cards_.setUp(null);
		mode_.changeMode(DeckMode.Mode.Make);
		changeCharacter();
	}

	private void setDeckData(Hashtable data)
	{
		// A missing or non-table result becomes an empty table, so the lookups below give null
		// instead of failing.
		DeckData = data != null ? data : new Hashtable();
		Hashtable avatar = DeckData[WebApiClient.avatarKey_] as Hashtable;
		// With no avatar entry or id, the empty string is loaded as the avatar id.
		avatar_.load(avatar != null && avatar["id"] != null ? avatar["id"].ToString() : string.Empty);
		Hashtable bonus = DeckData["bonus"] as Hashtable;
		if (bonus != null) {
			foreach (DictionaryEntry entry in bonus) {
				// A bonus value that is not a Hashtable is stored as null.
				DeckBonus[entry.Key.ToString()] = entry.Value as Hashtable;
			}
		}
	}

	private static void addIds(List<string> ids, object result)
	{
		// Accepts either an ArrayList of ids or a Hashtable whose values are the ids; any other
		// result adds nothing. The list is appended to, so repeated ids are kept.
		IEnumerable list = result as ArrayList;
		if (result is Hashtable) {
			list = ((Hashtable)result).Values;
		}
		if (list == null) {
			return;
		}
		foreach (object id in list) {
			ids.Add(id.ToString());
		}
	}

	public void getStorageInfo(Callback callback)
	{
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			((WebApiClient)sender).getCharacterStorageInfo(delegate(object result) {
				// A non-table result leaves the previous storage information in place, but the
				// callback still runs, so setUp's count still goes down.
				if (result is Hashtable) {
					StorageInfoHash = (Hashtable)result;
				}
				callback();
			});
		});
	}

	/// <summary>
	/// Leaves the deck scene for the one it came from, once the current mode has ended.
	/// </summary>
	public void returnPrevScene()
	{
		// The scene change waits until the mode has ended and called back.
		mode_.sceneEnd(delegate {
			cards_.endScene();
			StreamingSceneChanger changer = ServiceLocator<StreamingSceneChanger>.Instance;
			changer.process(changer.PrevSceneName, 0.5f, null);
		});
	}

	public CharacterConflateBase getCharacter(string id, bool stopLoad)
	{
		return cards_.characters_.getCard(id, stopLoad);
	}

	public CharacterConflateBase getTactics(string id, bool stopLoad)
	{
		return cards_.tacticses_.getCard(id, stopLoad);
	}

	public CharacterConflateBase getEquip(string id, bool stopLoad)
	{
		// The equipment list may be absent, in which case no equipment card is returned.
		return cards_.equips_ != null ? cards_.equips_.getCard(id, stopLoad) : null;
	}

	public void ClickCardFablic(CharacterConflateFablic fablic)
	{
		if (fablic == null) {
			return;
		}
		// Remembered so that changeMode and goInfo can act on the card last clicked.
		nowPreviewFablic = fablic;
		preview_.setPreview(fablic, mode_.mode);
		cards_.ClickedCard(fablic.gameObject);
		cards_.selectingFrame_.gameObject.active = true;
	}

	public void ClickCardBase(CharacterConflateBase baseObj)
	{
		// For a base card, the preview is tied to that card's last fablic.
		nowPreviewFablic = baseObj.LastFablic;
		preview_.setPreview(baseObj, mode_.mode);
		cards_.ClickedCard(baseObj.gameObject);
	}

	public void CardDragDroped(CharacterConflateFablic fablic)
	{
		preview_.dragDropCard(fablic);
	}

	/// <summary>
	/// DeckMode has changed its panel: the preview follows the new mode.
	/// </summary>
	public void changeMode()
	{
		// With no card previewed, only the new mode is passed to the preview.
		if (nowPreviewFablic != null) {
			preview_.setPreview(nowPreviewFablic, mode_.mode);
		} else {
			preview_.NowDeckMode = mode_.mode;
		}
	}

	public void goInfo()
	{
		// Only character cards open the info panel. It uses the first DeckCharacterInfo among the
		// children, inactive ones included.
		if (nowPreviewFablic == null || nowPreviewFablic.ParentBase.type != BaseType.Character) {
			return;
		}
		DeckCharacterInfo[] infos = GetComponentsInChildren<DeckCharacterInfo>(true);
		if (infos.Length > 0) {
			infos[0].start(nowPreviewFablic.ParentBase);
		}
	}

	private void setTabs(bool character, bool tactics, bool equip)
	{
		characterButton_.gameObject.SetActiveRecursively(character);
		tacticsButton_.gameObject.SetActiveRecursively(tactics);
		// The equipment tab is optional, so it is checked for null here and in setTabValues.
		if (equipButton_ != null) {
			equipButton_.gameObject.SetActiveRecursively(equip);
		}
	}

	private void setTabValues(bool character, bool tactics, bool equip)
	{
		characterButton_.Value = character;
		tacticsButton_.Value = tactics;
		if (equipButton_ != null) {
			equipButton_.Value = equip;
		}
	}

	/// <summary>
	/// Only the character list can be picked; showTab tells whether its tab is shown at all.
	/// </summary>
	public void setOnlyCharacter(bool showTab)
	{
		// Even when its tab is hidden, the character list is still selected by changeCharacter.
		setTabs(showTab, false, false);
		changeCharacter();
	}

	public void setNotOnlyCharacter()
	{
		setTabs(true, true, true);
	}

	public void setButEquip()
	{
		setTabs(true, true, false);
		// If the equipment tab was the selected one when it is hidden, the view moves to the
		// character list.
		if (equipButton_ != null && equipButton_.Value) {
			changeCharacter();
		}
	}

	public void setOnlyEquip()
	{
		setTabs(false, false, true);
		// The radio values are set before switching, because changeEquipmentFromButton does not
		// touch them.
		setTabValues(false, false, true);
		changeEquipmentFromButton();
	}

	public void setStorageVisible(bool visible)
	{
		storageButton_.gameObject.SetActiveRecursively(visible);
	}

	public void changeCharacter()
	{
		// The FromButton methods leave the radio values alone; this one sets them first, for calls
		// that do not come from a tab button.
		setTabValues(true, false, false);
		changeCharacterFromButton();
	}

	public void changeCharacterFromButton()
	{
		cards_.changeCharacter();
		preview_.changeCharacter();
		mode_.changeCharacter();
	}

	public void changeTacticsFromButton()
	{
		cards_.changeTactics();
		preview_.changeTactics();
		mode_.changeTactics();
	}

	public void changeEquipmentFromButton()
	{
		cards_.changeEquip();
		preview_.changeEquip();
		mode_.changeEquip();
	}

	public void changeStorageFromButton()
	{
		cards_.changeStorage();
		// The storage list uses the character preview.
		preview_.changeCharacter();
		mode_.changeStorage();
	}

	/// <summary>
	/// True, with a warning, when the card is the avatar.
	/// </summary>
	public bool checkAvatorCard(CharacterConflateFablic fablic)
	{
		// Compares against the current avatar id, which may differ from the loaded one after
		// setAvatar.
		if (fablic.ParentBase.Status.Id != avatar_.AvatarId) {
			return false;
		}
		showWarning("DECK_MSG_WARNING_AVATAR");
		return true;
	}

	private static void showWarning(string messageId)
	{
		ServiceLocator<WindowController>.Instance.createMessageWindowCM(
			Singleton<MessageTableAccessor>.Instance.getMessage(messageId), true, false, true, null);
	}

	public static bool canInDeckCharacter(int code)
	{
		// Every code below the skill-inheritance range can go in a deck: 65236 can, 65237 cannot.
		return code < skillCardCodeMin_g;
	}

	public static bool checkWildCard(CharacterStatus status)
	{
		return status != null && status.CharacterCode >= wildCardCodeMin_g;
	}

	public static bool checkWildCard(EquipStatus status)
	{
		return status != null && status.equipCode >= wildCardCodeMin_g;
	}

	public static bool checkWildCard(CharacterConflateFablic fablic)
	{
		// A fablic's status is either a character or an equipment status. The cast that does not
		// match gives null, and that overload answers false.
		return checkWildCard(fablic.ParentBase.Status as CharacterStatus) || checkWildCard(fablic.ParentBase.Status as EquipStatus);
	}

	public static bool checkPowerUpCard(CharacterStatus status)
	{
		// Power-up codes are 65337 up to 65436. For example, 65300 falls below this range and
		// inside the skill-inheritance range.
		return status != null && isInRange(status.CharacterCode, powerUpCardCodeMin_g, wildCardCodeMin_g);
	}

	public static bool checkPowerUpCard(EquipStatus status)
	{
		return status != null && isInRange(status.equipCode, powerUpCardCodeMin_g, wildCardCodeMin_g);
	}

	public static bool checkSkilInheritancelCard(CharacterStatus status)
	{
		return status != null && isInRange(status.CharacterCode, skillCardCodeMin_g, powerUpCardCodeMin_g);
	}

	public static bool checkSkilInheritancelCard(EquipStatus status)
	{
		return status != null && isInRange(status.equipCode, skillCardCodeMin_g, powerUpCardCodeMin_g);
	}

	private static bool isInRange(int code, int min, int end)
	{
		// The range is half-open, so a code equal to end belongs to the next grade up.
		return min <= code && code < end;
	}

	/// <summary>
	/// The voice bought for the card, or an empty string.
	/// </summary>
	public static string checkVoiceChange(CharacterConflateFablic fablic)
	{
		CharacterStatus status = fablic.ParentBase.Status as CharacterStatus;
		// A missing voice gives an empty string, which is why callers test its Length.
		return status != null && status.PurchasedVoiceId != null ? status.PurchasedVoiceId : string.Empty;
	}

	/// <summary>
	/// True when items have raised the card's attack, defence or intelligence.
	/// </summary>
	public static bool isDoping(CharacterConflateFablic fablic)
	{
		CharacterStatus status = fablic.ParentBase.Status as CharacterStatus;
		return status != null && (status.AddAtk > 0 || status.AddDef > 0 || status.AddInt > 0);
	}

	/// <summary>
	/// Warns that a card about to be used up carries a bought voice or raised stats.
	/// </summary>
	public static void checkChangeVoiceAndDoping(CharacterConflateFablic fablic)
	{
		// At most one warning is shown; a bought voice takes precedence over raised stats.
		if (checkVoiceChange(fablic).Length != 0) {
			showWarning("DECK_MSG_WARNING_CHANGEVOICE");
		} else if (isDoping(fablic)) {
			showWarning("DECK_MSG_WARNING_DOPING");
		}
	}
}
