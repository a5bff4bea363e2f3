/*
 * Switches the deck screen between modes, each backed by one DeckModeObject, and keeps the scene's
 * mode toggle buttons in line with the result. A switch asks the current object to end; only when
 * its callback reports true is the new object activated, positioned and started, otherwise the old
 * mode and toggle states come back. Entering Storage adds a storage info request and a
 * confirmation dialog before the switch, and leaving the scene goes through an optional warning
 * dialog. The forwarding methods act through nowModeObj_, so they do nothing until a first mode
 * has started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckMode : MonoBehaviour
{
	public enum Mode
	{
		None,
		Make,
		Conflate,
		Conflate_Accession,
		Conflate_Evolution,
		Conflate_Reincarnation,
		Conflate_Skill,
		Conflate_item,
		Conflate_Tactics,
		Sale,
		Voice,
		Storage,
		EquipConflate,
		EquipConflate_Evolution
	}

	public delegate void Callback();

	/// <summary>
	/// Set as soon as a change is requested, before the old object agrees, so while endCall runs it
	/// already holds the target mode.
	/// </summary>
	private DeckMode.Mode mode_;

	/// <summary>
	/// Dialog code shown before leaving the scene; an empty string skips the dialog and proceeds
	/// straight away.
	/// </summary>
	public string deckWarning = string.Empty;

	public UIButton returnButton_;

	public DeckModeObject deckMake_;

	public DeckModeObject deckConflate_;

	public DeckModeObject deckEvo_;

	public DeckModeObject deckReincar_;

	public DeckModeObject deckSkill_;

	public DeckModeObject deckItem_;

	public DeckModeObject sale_;

	public DeckModeObject voice_;

	public DeckModeObject storage_;

	public DeckModeObject equipConflate_;

	public DeckModeObject equipEvo_;

	/// <summary>
	/// Object of the mode now running; null until the first mode starts, which makes changeMode
	/// skip endCall.
	/// </summary>
	private DeckModeObject nowModeObj_;

	/// <summary>
	/// Local position given to a non-window mode object when it becomes active.
	/// </summary>
	public Vector3 activeDeckModeObjPos;

	public DeckScene deckScene_;

	public Deck2Back deckBack_;

	/// <summary>
	/// True from a storage request until the user answers the storage confirmation dialog.
	/// </summary>
	private bool isConfirmingStorage_;

	public DeckMode.Mode mode
	{
		get
		{
			return this.mode_;
		}
	}

	public DeckModeObject ModeObj
	{
		get
		{
			return this.nowModeObj_;
		}
	}

	public bool IsConfirmingStorage
	{
		get
		{
			return this.isConfirmingStorage_;
		}
	}

	/// <summary>
	/// A request for the current mode is ignored. Otherwise the old object's endCall decides: true
	/// starts the new mode, false puts mode_ back to prev and resets the Storage, Sale or Make
	/// toggle to match it, hiding the storage button outside Storage.
	/// </summary>
	public void changeMode(DeckMode.Mode mode)
	{
		if (this.mode_ == mode)
		{
			return;
		}
		DeckMode.Mode prev = this.mode_;
		this.mode_ = mode;
		if (this.nowModeObj_ == null)
		{
			this.startNewMode(mode);
		}
		else
		{
			this.nowModeObj_.endCall(delegate(bool change)
			{
				if (change)
				{
					this.startNewMode(mode);
				}
				else
				{
					this.mode_ = prev;
					if (this.mode_ == DeckMode.Mode.Storage)
					{
						this.deckScene_.storageModeButton_.Value = true;
						this.deckScene_.viewButton_.Value = false;
						this.deckScene_.makeButton_.Value = false;
					}
					else if (this.mode_ == DeckMode.Mode.Sale)
					{
						this.deckScene_.storageModeButton_.Value = false;
						this.deckScene_.viewButton_.Value = true;
						this.deckScene_.makeButton_.Value = false;
						this.deckScene_.storageButton_.gameObject.SetActiveRecursively(false);
					}
					else
					{
						this.deckScene_.storageModeButton_.Value = false;
						this.deckScene_.viewButton_.Value = false;
						this.deckScene_.makeButton_.Value = true;
						this.deckScene_.storageButton_.gameObject.SetActiveRecursively(false);
					}
				}
			});
		}
	}

	/// <summary>
	/// Modes with no object here (None, Conflate_Accession, Conflate_Tactics) return at the default
	/// case, leaving nowModeObj_ unchanged while mode_ already holds the new value.
	/// </summary>
	private void startNewMode(DeckMode.Mode mode)
	{
		// Kept so the outgoing object can be hidden once the new one is running.
		DeckModeObject deckModeObject = this.nowModeObj_;
		switch (mode)
		{
		case DeckMode.Mode.Make:
			this.nowModeObj_ = this.deckMake_;
			break;
		case DeckMode.Mode.Conflate:
			this.nowModeObj_ = this.deckConflate_;
			break;
		case DeckMode.Mode.Conflate_Evolution:
			this.nowModeObj_ = this.deckEvo_;
			break;
		case DeckMode.Mode.Conflate_Reincarnation:
			this.nowModeObj_ = this.deckReincar_;
			break;
		case DeckMode.Mode.Conflate_Skill:
			this.nowModeObj_ = this.deckSkill_;
			break;
		case DeckMode.Mode.Conflate_item:
			this.nowModeObj_ = this.deckItem_;
			break;
		case DeckMode.Mode.Sale:
			this.nowModeObj_ = this.sale_;
			break;
		case DeckMode.Mode.Voice:
			this.nowModeObj_ = this.voice_;
			break;
		case DeckMode.Mode.Storage:
			this.nowModeObj_ = this.storage_;
			break;
		case DeckMode.Mode.EquipConflate:
			this.nowModeObj_ = this.equipConflate_;
			break;
		case DeckMode.Mode.EquipConflate_Evolution:
			this.nowModeObj_ = this.equipEvo_;
			break;
		default:
			return;
		}
		// Activated first so the object is live when it receives the previewed character and
		// starts.
		this.nowModeObj_.gameObject.SetActiveRecursively(true);
		this.nowModeObj_.setConflateCharacter(this.deckScene_.nowPreviewFablic);
		this.nowModeObj_.startCall();
		// A window-type object opens over the current mode: the previous object stays where it is
		// and the scene layout is left untouched.
		if (!this.nowModeObj_.isWindow)
		{
			if (deckModeObject != null)
			{
				deckModeObject.gameObject.SetActiveRecursively(false);
				if (deckModeObject.isWindow)
				{
					deckModeObject.gameObject.SetActiveRecursively(false);
				}
				else
				{
					// A previous non-window object is also pushed far back along z after being
					// deactivated.
					deckModeObject.transform.localPosition = Vector3.back * 10000f;
				}
			}
			this.nowModeObj_.transform.localPosition = this.activeDeckModeObjPos;
			this.deckScene_.changeMode();
			// Picks which lists the scene shows: tactics with equipment, tactics without
			// equipment, equipment only for the two equipment modes, or characters only; Make
			// passes false to setOnlyCharacter when IsPolNotNavy is true.
			if (this.nowModeObj_.ViewTactics)
			{
				if (this.nowModeObj_.ViewEquip)
				{
					this.deckScene_.setNotOnlyCharacter();
				}
				else
				{
					this.deckScene_.setButEquip();
				}
			}
			else if (this.nowModeObj_ == this.equipConflate_ || this.nowModeObj_ == this.equipEvo_)
			{
				this.deckScene_.setOnlyEquip();
			}
			else if (this.nowModeObj_ == this.deckMake_)
			{
				if ((this.nowModeObj_ as DeckMake).IsPolNotNavy())
				{
					this.deckScene_.setOnlyCharacter(false);
				}
				else
				{
					this.deckScene_.setOnlyCharacter(true);
				}
			}
			else
			{
				this.deckScene_.setOnlyCharacter(true);
			}
			// Only the Storage mode shows the storage button.
			if (this.nowModeObj_ == this.storage_)
			{
				this.deckScene_.storageButton_.gameObject.SetActiveRecursively(true);
			}
			else
			{
				this.deckScene_.storageButton_.gameObject.SetActiveRecursively(false);
			}
		}
	}

	/// <summary>
	/// In Make, the object ends first and the warning follows; in other modes the warning comes
	/// first and the object ends after Yes. The callback runs only when ending is approved and the
	/// warning is accepted or empty; with no mode started it runs at once.
	/// </summary>
	public void sceneEnd(DeckMake.endCallback callback)
	{
		this.returnButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		if (this.nowModeObj_ != null)
		{
			if (this.mode_ == DeckMode.Mode.Make)
			{
				this.nowModeObj_.endCall(delegate(bool change)
				{
					this.returnButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
					if (change)
					{
						this.createDeckWarningWindow(delegate
						{
							callback();
						});
					}
				});
			}
			else
			{
				this.returnButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
				this.createDeckWarningWindow(delegate
				{
					this.nowModeObj_.endCall(delegate(bool change)
					{
						if (change)
						{
							callback();
						}
					});
				});
			}
		}
		else
		{
			this.returnButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			callback();
		}
	}

	public void changeCharacter()
	{
		if (this.nowModeObj_ != null)
		{
			this.nowModeObj_.changeCharacter();
		}
	}

	public void changeTactics()
	{
		if (this.nowModeObj_ != null)
		{
			this.nowModeObj_.changeTactics();
		}
	}

	public void changeStorage()
	{
		if (this.nowModeObj_ != null)
		{
			this.nowModeObj_.changeStorage();
		}
	}

	public void changeEquip()
	{
		if (this.nowModeObj_ != null)
		{
			this.nowModeObj_.changeEquip();
		}
	}

	/// <summary>
	/// Unlike the other switches it plays no sound; changeDeckMakeFromCancelButton and
	/// changeDeckMakeFromSale add their own.
	/// </summary>
	public void changeDeckMake()
	{
		this.changeMode(DeckMode.Mode.Make);
	}

	public void changeDeckConflate()
	{
		this.changeMode(DeckMode.Mode.Conflate);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeDeckConflateEvo()
	{
		this.changeMode(DeckMode.Mode.Conflate_Evolution);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	/// <summary>
	/// Opens only when the previewed card's status is a CharacterStatus with AddAtk, AddDef and
	/// AddInt all at or above their maxima and deckBack_.SetReincarnation returns true. A null or
	/// non-character status, or any stat below its maximum, shows the max-parameter error dialog; a
	/// false SetReincarnation returns without a dialog.
	/// </summary>
	public void changeDeckReincar()
	{
		CharacterStatus characterStatus = this.deckScene_.nowPreviewFablic.ParentBase.Status as CharacterStatus;
		if (characterStatus != null && characterStatus.AddAtk >= characterStatus.AddAtkMax && characterStatus.AddDef >= characterStatus.AddDefMax && characterStatus.AddInt >= characterStatus.AddIntMax)
		{
			if (!this.deckBack_.SetReincarnation())
			{
				return;
			}
			this.changeMode(DeckMode.Mode.Conflate_Reincarnation);
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			return;
		}
		else
		{
			Hashtable codeDictionary = new Hashtable
			{
				{
					"DialogCode",
					"DECK_MSG_ERROR_REINCARMAXPARAM"
				}
			};
			ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, codeDictionary, true, false, true, null);
			return;
		}
	}

	public void changeDeckConflateSkill()
	{
		this.changeMode(DeckMode.Mode.Conflate_Skill);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeDeckConflateItem()
	{
		this.changeMode(DeckMode.Mode.Conflate_item);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeSale()
	{
		this.changeMode(DeckMode.Mode.Sale);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeVoice()
	{
		this.changeMode(DeckMode.Mode.Voice);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	/// <summary>
	/// The sound plays even when Storage is already open.
	/// </summary>
	public void changeDeckStorage()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if (this.mode_ == DeckMode.Mode.Storage)
		{
			return;
		}
		// Stays true while the storage info request and the confirmation dialog are pending;
		// confimationStorageOpen clears it.
		this.isConfirmingStorage_ = true;
		this.deckScene_.getStorageInfo(delegate
		{
			HashAccessor hashAccessor = new HashAccessor(this.deckScene_.StorageInfoHash);
			// Strictly greater: when exactly StorageInterval seconds have passed, the waiting
			// branch is taken.
			if (hashAccessor.getLong("now") - hashAccessor.getLong("lastOpenDate") > (long)this.deckScene_.StorageInterval)
			{
				(this.storage_ as DeckStorage).CanMove = true;
				// With StorageInterval 5400 the span is 1 h 30 min, so intervalText becomes "1" +
				// hours text + "30" + minutes text; a zero hours or minutes part is left out.
				TimeSpan timeSpan = TimeSpan.FromSeconds((double)this.deckScene_.StorageInterval);
				MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;
				string intervalText = string.Empty;
				if (timeSpan.Hours > 0)
				{
					intervalText = intervalText + timeSpan.Hours + msgTable.getMessage("SYSTEM_MSG_HOURS");
				}
				if (timeSpan.Minutes > 0)
				{
					intervalText = intervalText + timeSpan.Minutes + msgTable.getMessage("SYSTEM_MSG_MINUTES");
				}
				string message = string.Format(msgTable.getMessage("DECK_MSG_STORAGEWAIT_ATTENTION_START"), intervalText);
				this.confimationStorageOpen(message);
			}
			else
			{
				(this.storage_ as DeckStorage).CanMove = false;
				// Unlock time is lastOpenDate plus StorageInterval seconds counted from
				// 1970-01-01, then nine hours are added before formatting as MM/dd HH:mm;
				// lastOpenDate 0 and interval 3600 give 01/01 10:00.
				DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
				dateTime = dateTime.AddSeconds((double)hashAccessor.getLong("lastOpenDate") + (double)this.deckScene_.StorageInterval).AddHours(9.0);
				this.confimationStorageOpen(string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_EMPTYTIME"), dateTime.ToString("MM/dd HH:mm")));
			}
		});
	}

	public void changeDeckEquipConflate()
	{
		this.changeMode(DeckMode.Mode.EquipConflate);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeDeckEquipEvo()
	{
		this.changeMode(DeckMode.Mode.EquipConflate_Evolution);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	public void changeDeckEquipConflateSkill()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
	}

	/// <summary>
	/// OK blocks input and shows the mask and loading text while a coroutine builds the storage
	/// list, then switches to Storage and lifts the blocking. Any other answer clears the storage
	/// toggle and reselects Sale or Make by the mode still in effect, since mode_ has not changed
	/// yet.
	/// </summary>
	private void confimationStorageOpen(string msg)
	{
		ServiceLocator<WindowController>.Instance.createMessageWindowBM(msg, true, false, true, delegate(WindowController.WindowResult result)
		{
			if (result.id == WindowController.WindowResultId.ok)
			{
				UIManager.instance.blockInput = true;
				this.deckScene_.maskObj_.active = true;
				(this.storage_ as DeckStorage).loadingText_.gameObject.active = true;
				(this.storage_ as DeckStorage).loadingText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_LOADING");
				base.StartCoroutine(this.deckScene_.cards_.storageListCreate(delegate
				{
					(this.storage_ as DeckStorage).loadingText_.gameObject.active = false;
					this.changeMode(DeckMode.Mode.Storage);
					this.deckScene_.maskObj_.active = false;
					UIManager.instance.blockInput = false;
					this.deckBack_.SetStorage();
				}));
			}
			else
			{
				this.deckScene_.storageButton_.Value = false;
				if (this.mode_ == DeckMode.Mode.Sale)
				{
					this.deckScene_.viewButton_.Value = true;
					this.deckScene_.makeButton_.Value = false;
				}
				else
				{
					this.deckScene_.viewButton_.Value = false;
					this.deckScene_.makeButton_.Value = true;
				}
			}
			// Cleared for both answers as soon as the dialog closes, before the list finishes
			// loading.
			this.isConfirmingStorage_ = false;
		});
	}

	public void changeDeckMakeFromCancelButton()
	{
		this.changeDeckMake();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
	}

	/// <summary>
	/// Returns to Make only from Sale or Storage; in other modes only the sound plays.
	/// </summary>
	public void changeDeckMakeFromSale()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		if (this.mode_ == DeckMode.Mode.Sale || this.mode_ == DeckMode.Mode.Storage)
		{
			this.changeDeckMake();
		}
	}

	/// <summary>
	/// Yes runs the callback after a 0.3 second delay; No turns off the launcher's OnSub flag and
	/// never calls it, so the pending action is dropped.
	/// </summary>
	public void createDeckWarningWindow(MessageWindow.MessageWindowCallback callback)
	{
		if (this.deckWarning.Length == 0)
		{
			if (callback != null)
			{
				callback();
			}
			return;
		}
		Hashtable codeDictionary = new Hashtable
		{
			{
				"DialogCode",
				this.deckWarning
			}
		};
		GameObject windowObject = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.a, codeDictionary, true, false, true, null);
		windowObject.GetComponent<MessageWindow>().YesButtonCallback = delegate
		{
			base.StartCoroutine(this.wait(0.3f, callback));
		};
		windowObject.GetComponent<MessageWindow>().NoButtonCallback = delegate
		{
			ServiceLocator<LauncherManager>.Instance.Launcher.OnSub = false;
		};
	}

	/// <summary>
	/// Waits the given seconds, then invokes the callback if it is not null.
	/// </summary>
	private IEnumerator wait(float time, MessageWindow.MessageWindowCallback callback)
	{
		yield return new WaitForSeconds(time);
		if (callback != null)
		{
			callback();
		}
		yield break;
	}

	/// <summary>
	/// Static, so it needs no DeckMode instance; after OK the sound plays and the callback runs,
	/// but only when one was given.
	/// </summary>
	public static void createClientError(string error, DeckMode.Callback callback)
	{
		Hashtable codeDictionary = new Hashtable
		{
			{
				"DialogCode",
				error
			}
		};
		GameObject windowObject = ServiceLocator<WindowController>.Instance.createMessageWindow(MessageWindow.MessageWindowSize.s, MessageWindow.MessageWindowType.c, codeDictionary, true, false, true, null);
		Debug.Log("error : " + error);
		windowObject.GetComponent<MessageWindow>().OkButtonCallback = delegate
		{
			if (callback != null)
			{
				ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
				new WaitForEndOfFrame();
				callback();
			}
		};
	}
}
