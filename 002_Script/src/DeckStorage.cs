/*
 * Runs the deck screen's storage mode, where the player moves character cards between the
 * character list and storage. Cards dropped on movePost_ are limited by postCallBack and listed in
 * up to eight name rows. moveCharacters applies a move locally right away and records each card id
 * in one of two pending lists. endCall sends only the net pending moves to the server after a
 * capacity check and a confirmation dialog. If the player backs out, returnMoveCharacters reverses
 * the local moves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeckStorage : DeckModeObject
{
	/// <summary>
	/// Caps both the number of cards the move post accepts and the number of name rows built in
	/// Start.
	/// </summary>
	private const int maxCount = 8;

	/// <summary>
	/// Animation names played on moveInfo_: toStorage while character cards are the source, toMake
	/// while storage cards are the source.
	/// </summary>
	private const string toMakeSpace_		= "toMake";
	private const string toStorageSpace_	= "toStorage";

	public CharacterConflatePost			movePost_;
	public Transform						nameRootPos_;
	public Color							moveMarkColor_;

	public SpriteText						vacancySpaceText_;
	public PackedSprite						moveInfo_;

	public UIButton							moveButton_;

	public SpriteText						loadingText_;
	public SpriteText						viewModeText_;

	public DeckConflateCommon				common_;
	public UIButton							cancelButton_;

	public SpriteText						vacancySpace0Text_;

	/// <summary>
	/// When false, startCall shows the view-mode text with the time storage next opens.
	/// </summary>
	public bool CanMove {get;set;}

	public int MaxCount{
		get{return maxCount;}
	}

	private DeckScene						deckScene_;
	/// <summary>
	/// One row per post slot, indexed the same as movePost_.PostCharacterList.
	/// </summary>
	private List<ConflateCharacterName>		characterName_;

	/// <summary>
	/// Either characterCards_ or storageCards_, compared by reference to decide which way a move
	/// goes.
	/// </summary>
	private DeckConflateCards				nowCards_;
	private DeckConflateCards				storageCards_;
	private DeckConflateCards				characterCards_;

	/// <summary>
	/// Free slots in the destination list, clamped at zero by setVacancySpace.
	/// </summary>
	private int								vacancySpace_;

	/// <summary>
	/// Ids still pending for the server: toStorageList_ holds characters moved into storage,
	/// toMakeList_ holds storage cards moved back out; addMoveList keeps only net moves in them.
	/// </summary>
	private List<string>					toMakeList_;
	private List<string>					toStorageList_;

	private Deck2Back						deckBack_;

	void Awake()
	{
		characterName_ = new List<ConflateCharacterName>();
		// Expects the DeckScene component two levels up the hierarchy; the card lists are taken
		// from it.
		deckScene_		= transform.parent.parent.GetComponent<DeckScene>();
		storageCards_	= deckScene_.cards_.storage_;
		characterCards_	= deckScene_.cards_.characters_;
	}

	// Use this for initialization
	void Start ()
	{
		// Every change to the post's cards goes through postCallBack.
		movePost_.setCallback(
			delegate(CharacterConflatePost changeingPost){postCallBack();}
		);
		GameObject settingObj= (GameObject)Instantiate(SceneResources.load<GameObject>("settingBase2"));
		settingObj.transform.parent		= transform;
		settingObj.transform.position	= Vector3.one * 1000;
		settingObj.GetComponent<postSettingObject>().initMove(moveMarkColor_);
		movePost_.settingObj_			= settingObj;

		GameObject prefab	= SceneResources.load<GameObject>("characterName");

		for(int count=0; count<maxCount; count++)
		{
			// Rows stack downward 20 units apart from nameRootPos_, shifted 3 units forward.
			GameObject	rowObject = (GameObject)Instantiate(
				prefab,
				nameRootPos_.position + (Vector3.up * -20 * count) + (Vector3.forward * 3),
				Quaternion.identity
			);
			ConflateCharacterName name	= rowObject.GetComponent<ConflateCharacterName>();
			name.setReturnButtonCallback(
				delegate(CharacterConflateFablic fablic){
					fablic.returnBase(false);
					deckScene_.ClickCardFablic(fablic);
				}
			);

			rowObject.transform.parent	= nameRootPos_;
			characterName_.Add(name);
			// Rows start hidden; postCallBack shows only as many as there are posted cards.
			rowObject.SetActiveRecursively(false);
		}

		if(deckBack_ == null)	deckBack_ = Deck2Back.Instance;
	}

	public override void startCall ()
	{
		common_.autoSetButton.gameObject.SetActiveRecursively(true);
		common_.AutoSetPostRestCount	= maxCount;
		common_.setAutoSetButtonPopup("DECK_MSG_AUTO_DROP_STORAGE_DESC");

		loadingText_.gameObject.active	= false;

		toMakeList_		= new List<string>();
		toStorageList_	= new List<string>();

		// Each session starts with character cards as the source, so the first moves go into
		// storage.
		nowCards_				= characterCards_;
		moveInfo_.PlayAnim(toStorageSpace_);
		movePost_.baseType		= BaseType.Character;

		deckScene_.setStorageVisible(true);

		foreach(ConflateCharacterName ccn in characterName_)
			ccn.gameObject.SetActiveRecursively(false);

		moveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		if(CanMove == false)
		{
			viewModeText_.gameObject.active	= true;
			System.DateTime dtime= new System.DateTime(1970,1,1,0,0,0,0);
			// The base time is the server's last-open time plus the interval, in seconds from
			// 1970.
			dtime = dtime.AddSeconds((double)deckScene_.StorageInfoHash["lastOpenDate"] + deckScene_.StorageInterval);
			dtime = dtime.AddHours(9d);
			viewModeText_.Text= string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_VIEWMODE"),dtime.ToString("M/d HH:mm"));
		}
		else
		{
			viewModeText_.gameObject.active = false;
		}

		// Must run after nowCards_ is set, since the free-slot count depends on the direction.
		setVacancySpace();

		cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		base.startCall ();
	}

	private void endSceneProcess()
	{
		deckScene_.changeCharacter();

		common_.autoSetButton.gameObject.SetActiveRecursively(false);
		deckScene_.storageButton_.Value = false;
		deckScene_.characterButton_.Value = true;
	}

	/// <summary>
	/// Returns any still-posted cards first, so that only moves already applied through
	/// moveCharacters are saved or reverted.
	/// </summary>
	public override void endCall(DeckModeObject.Callback callback)
	{
		// If you have already posted the card, return and end
		cancelMove();

		// When there is no destination 
		if(toMakeList_.Count == 0 && toStorageList_.Count == 0)
		{
			// No net change, so the mode closes without a server call.
			endSceneProcess();
			callback(true);
			deckBack_.CloseStorage();
			return;
		}

		// Read from the hash as it is before getStorageInfo refreshes it.
		bool isExtend = ((long)(double)deckScene_.StorageInfoHash[DeckScene.storageExtendLimitKey_g] == 0) ? false : true;

		// Fetch the current storage info to check whether the move goes over the upper limit
		deckScene_.getStorageInfo(delegate()
		{
			// Check up over storage limit 
			int storedCount	= (int)(double)deckScene_.StorageInfoHash[DeckScene.storageCountKey_g];		// Existing cards
			// The storage capacity is the extended slots plus the initial count.
			int storageCapacity	= (int)(double)deckScene_.StorageInfoHash[DeckScene.storageExtendSlotKey_g];	// Extended slots
			storageCapacity += Singleton<DefinesTableAccessor>.Instance.getStorageInitCount();				// Initial value of cards

			// Not enough free storage slots for the cards to store
			if(toStorageList_.Count != 0 && storageCapacity - storedCount < toStorageList_.Count - toMakeList_.Count)
			{	// Confirmation error    Can Buy more times?  
				// Reached when the free slots cannot take the net number of cards, e.g. capacity
				// 50, stored 48, 5 to store and 2 to make gives 2 < 3.
				if(isExtend)
				{
					ServiceLocator<WindowController>.Instance.createMessageWindowCM(
						Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_CONTINUE_EXTENDLIMIT"),
						true,
						false,
						false,
						delegate(WindowController.WindowResult winResult)
						{
							// In this branch the local moves are undone without any save.
							returnMoveCharacters();
							endSceneProcess();
							callback(true);
							deckBack_.CloseStorage();
						}
					);
					return;
				}

				// Not display if the upper limit extended implies storage value error
				Debug.LogError("why over storage max count ?");
			}

			// Display a confirmation dialog
			System.DateTime dtime= new System.DateTime(1970,1,1,0,0,0,0);
			// The shown time is the server's current time plus the storage interval, so it differs
			// from the view-mode time in startCall.
			dtime = dtime.AddSeconds((double)deckScene_.StorageInfoHash["now"] + deckScene_.StorageInterval);
			// Uses the same nine-hour shift as the view-mode text; the base time here is
			// the server's "now".
			dtime = dtime.AddHours(9d);
			string	message = string.Format(
				Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGEWAIT_ATTENTION_END"),
				dtime.ToString("M/d HH:mm")
			);

			// OK saves the moves; any other result opens the escape window.
			ServiceLocator<WindowController>.Instance.createMessageWindowBM(
				message,
				true,
				false,
				false,
				delegate(WindowController.WindowResult result)
				{
					if(result.id == WindowController.WindowResultId.ok)
					{
						loadingText_.gameObject.active = true;
						loadingText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_SAVING");

						deckScene_.maskObj_.active = true;
						// Input stays blocked until two seconds after the server replies.
						UIManager.instance.blockInput = true;

						ServiceLocator<RpcQueue>.Instance.reliable(
							delegate(System.Object sender){
								WebApiClient client = (WebApiClient)sender;
								client.moveStorageCharacter(
									toStorageList_,
									toMakeList_,
									delegate(System.Object  reply) {
										endSceneProcess();

										// The reply replaces the cached storage info used by later
										// capacity checks and time texts.
										deckScene_.StorageInfoHash = (System.Collections.Hashtable)reply;
										StartCoroutine(wait(2f,(bool tmp)=>{
											loadingText_.gameObject.active = false;
											deckScene_.maskObj_.active = false;
											UIManager.instance.blockInput = false;
											callback(true);
											deckBack_.CloseStorage();
										}));
									}
								);
							}
						);
					}
					else
					{	// standby cancel confirmation dialog
						ServiceLocator<WindowController>.Instance.create("storageEscapeWindow", "escape", null,
							true, false, false,
							delegate(WindowController.WindowResult winResult)
							{
								if(winResult.id == WindowController.WindowResultId.ok)
								{	// Continue
									ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
									// Passing false keeps storage mode open, so the player can go
									// on editing.
									callback(false);
								}
								else
								{	// Move on to the end
									// Closing without saving puts every locally moved card back.
									returnMoveCharacters();
									endSceneProcess();
									callback(true);
									deckBack_.CloseStorage();
								}
							}
						);
					}
				}
			);
		});
	}

	/// <summary>
	/// Waits the given seconds, then calls the callback with true.
	/// </summary>
	private IEnumerator wait(float seconds,DeckModeObject.Callback callback)
	{
		yield return new WaitForSeconds(seconds);
		callback(true);
	}
	// Refresh the vacancy
	public void setVacancySpace()
	{
		// The destination is the list that is not the current source: storage slots while moving
		// characters out, character slots otherwise. Example: a storage maximum of 50 holding 47
		// gives 3.
		if(nowCards_ == characterCards_)
			vacancySpace_	= storageCards_.ListMaxNum - storageCards_.StatusList.Count;
		else
			vacancySpace_	= characterCards_.ListMaxNum - characterCards_.StatusList.Count;

		if(vacancySpace_ < 0)	vacancySpace_ = 0;

		vacancySpaceText_.Text	=  string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_MOVECOUNT"),vacancySpace_);

		// The auto-set count is the smaller of the free slots and maxCount, so 3 free slots give
		// 3, and 20 free slots give 8.
		common_.AutoSetPostRestCount	= vacancySpace_ < maxCount ? vacancySpace_ : maxCount;
	
		if(vacancySpace_ != 0)
		{
			vacancySpaceText_.gameObject.active	= true;
			vacancySpace0Text_.gameObject.active	= false;
		}
		else
		{
			vacancySpaceText_.gameObject.active	= false;
			vacancySpace0Text_.gameObject.active	= true;
		}
	}

	// Called when cards on the move post change
	private void postCallBack()
	{
		// Rejects a post that goes past the smaller of maxCount and the free slots, sending back
		// only the first card beyond the limit.
		int		postCount	= movePost_.PostCharacterList.Count;

		if(postCount > maxCount || postCount > vacancySpace_)
		{
			string message = string.Empty;
			if(vacancySpace_ <= maxCount)	// cancel character to max value 
			{
				// With 3 free slots and 4 posted, the card at index 3 is returned and the message
				// shows 3.
				movePost_.PostCharacterList[vacancySpace_].returnBase(false);
				if(vacancySpace_ == 0)
					message = Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_MOVEZEROAMOUNT");
				else
					message = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_MOVELIMITAMOUNT"), vacancySpace_);
			}
			else					// cancel extended character to max value
			{
				// With more free slots than maxCount, the ninth card (index 8) is the one
				// returned.
				movePost_.PostCharacterList[maxCount].returnBase(false);
				message = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("DECK_MSG_STORAGE_MOVEMAXAMOUNT"), maxCount);
			}
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(message, true, false, true, null);
			return;
		}

		int limitCount	= vacancySpace_ < maxCount ? vacancySpace_ : maxCount;
		// Remaining auto-set room, e.g. a limit of 3 with 2 posted leaves 1.
		common_.AutoSetPostRestCount = limitCount - postCount;

		for(int count=0;count<maxCount;count++)
		{
			if(count < postCount)
			{
				CharacterStatus baseData = (CharacterStatus)movePost_.PostCharacterList[count].ParentBase.Status;
				characterName_[count].gameObject.SetActiveRecursively(true);
				characterName_[count].setText(count+1,movePost_.PostCharacterList[count]);
			}
			else
			{
				characterName_[count].gameObject.SetActiveRecursively(false);
			}
		}

		if(postCount == 0)
		{	// Move the POST if you do not have a card button deactivated
			moveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			cancelButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

			deckBack_.SetStoragePost(movePost_,true);
		}
		else
		{
			cancelButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			moveButton_.SetControlState(UIButton.CONTROL_STATE.NORMAL);

			// Only the card posted last is scaled down, and only if it still has unit scale.
			CharacterConflateFablic changeingPost = movePost_.PostCharacterList[postCount-1];

			if(changeingPost.transform.localScale == Vector3.one)
				changeingPost.onScaleDown();

			deckBack_.SetStoragePost(movePost_,true);
		}
	}

	// The card status has changed to 
	// And remove the stored list and the conversion list
	private void returnMoveCharacters()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Reverts the local effect of moveCharacters for every pending id, first storage back to
		// characters, then characters back to storage, and adjusts the user's character count by
		// the same amounts.
		List<CharacterConflateBase> list = new List<CharacterConflateBase>();

		// Storage list change
		foreach(string filename in toStorageList_)
		{
			CharacterConflateBase baseObj	= storageCards_.getCard(filename,true);
			baseObj.type	= BaseType.Character;
			list.Add(baseObj);
		}
		
		if(list.Count > 0)
		{
			int addCount = list.Count;
			characterCards_.addCardObject(list);
			storageCards_.deleteCards(list,true);
			// Cards coming back from storage raise the character count; those returned to storage
			// later in this method lower it.
			Singleton<UserStatus>.Instance.addCharacterCount(addCount);
		}
		
		// Character list change 
		list = new List<CharacterConflateBase>();
		foreach(string filename in toMakeList_)
		{
			CharacterConflateBase baseObj	= characterCards_.getCard(filename,true);
			baseObj.type	= BaseType.Storage;
			list.Add(baseObj);
		}
		
		if(list.Count > 0)
		{
			int addCount = list.Count;
			storageCards_.addCardObject(list);
			characterCards_.deleteCards(list,true);
			Singleton<UserStatus>.Instance.addCharacterCount(-1 * addCount);
		}

		deckScene_.cards_.renewView();
	}

	// Move the card to the card another 
	public void moveCharacters()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se079");
		moveButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);

		// Iterates over a snapshot of the posted cards; each card is returned to its own list
		// before its owner card is retyped and recorded.
		List<CharacterConflateFablic>	list_ = new List<CharacterConflateFablic>(movePost_.PostCharacterList);
		List<CharacterConflateBase>		delList = new List<CharacterConflateBase>();

		foreach(CharacterConflateFablic cfablic in list_)
		{
			cfablic.returnBase(true);
			delList.Add(cfablic.ParentBase);

			if(nowCards_ == characterCards_)
			{	// Now When you include character cards TO make Add character to storage list 
				cfablic.ParentBase.type = BaseType.Storage;
				// A card moved to storage and then moved back cancels its earlier entry instead of
				// adding a new one.
				addMoveList(toStorageList_,toMakeList_,cfablic.ParentBase.Status.Id);
			}
			else
			{	// It is currently storage of cards When you include
				cfablic.ParentBase.type = BaseType.Character;
				addMoveList(toMakeList_,toStorageList_,cfablic.ParentBase.Status.Id);
			}
		}

		UserStatus userStatus = Singleton<UserStatus>.Instance;

		// The whole batch changes lists at once, and the character count changes by the batch
		// size, for example by minus 3 when three characters go into storage.
		if(nowCards_ == characterCards_)
		{
			storageCards_.addCardObject(delList);
			characterCards_.deleteCards(delList, true);
			userStatus.addCharacterCount(-1 * delList.Count);
		}
		else
		{
			characterCards_.addCardObject(delList);
			storageCards_.deleteCards(delList, true);
			userStatus.addCharacterCount(delList.Count);
		}

		deckScene_.cards_.renewView();
		setVacancySpace();
	}

	// Move the character list information   
	private void addMoveList(List<string> addList,List<string> deleteList,string id)
	{
		// Keeps the pending lists as net moves: an id moved to storage and back is removed from
		// toStorageList_ and never added to toMakeList_.
		if(deleteList.Contains(id) == true)
			deleteList.Remove(id);
		else
			addList.Add(id);
	}

	public override void changeCharacter ()
	{
		// No work is done when the source is already the character list; otherwise posted cards
		// are returned before the direction changes.
		if(nowCards_ == characterCards_) return;
		base.changeCharacter ();

		moveInfo_.PlayAnim(toStorageSpace_);
		List<CharacterConflateFablic>	list_ = new List<CharacterConflateFablic>(movePost_.PostCharacterList);

		foreach(CharacterConflateFablic cfablic in list_)
		{
			cfablic.returnBase(true);
			cfablic.gameObject.SetActiveRecursively(true);
		}

		nowCards_		= characterCards_;
		setVacancySpace();
		movePost_.baseType = BaseType.Character;
	}

	public override void changeStorage ()
	{
		// Mirrors changeCharacter, with storage cards becoming the source.
		if(nowCards_ == storageCards_) return;
		base.changeStorage ();

		moveInfo_.PlayAnim(toMakeSpace_);
		List<CharacterConflateFablic>	list_ = new List<CharacterConflateFablic>(movePost_.PostCharacterList);

		if(list_.Count > 0)
		{
			foreach(CharacterConflateFablic cfablic in list_)
			{
				cfablic.returnBase(true);
				cfablic.gameObject.SetActiveRecursively(true);
			}
		}

		nowCards_		= storageCards_;
		setVacancySpace();
		movePost_.baseType = BaseType.Storage;
	}

	public override void doubleClick(CharacterConflateFablic fablicObj,bool se)
	{
		// A double click posts the card to the move post, the same as dropping it there.
		fablicObj.posting(movePost_,se);
		deckScene_.CardDragDroped(fablicObj);
	}

	public void cancel()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<SoundPlayer>.Instance.sePlay("se053");
		cancelMove();
	}

	private void cancelMove()
	{
		// Returns every posted card with false, as the return-button rows in Start also do.
		List<CharacterConflateFablic>	list_ = new List<CharacterConflateFablic>(movePost_.PostCharacterList);
		foreach(CharacterConflateFablic cfablic in list_)
		{
			cfablic.returnBase(false);
		}
	}
}
