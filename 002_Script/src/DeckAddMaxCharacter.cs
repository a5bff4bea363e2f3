/*
 * Tracks the player's character, storage and equipment slot limits for the deck screen and sells
 * limit extensions. The setUp methods take limit tables from the server, store maxima and expiry
 * times, push them into the card lists, and show or hide the expiry labels.
 * createAddCharacterWindow snapshots the current counts into a Hashtable for
 * DeckAddMaxCharacterWindow and registers a buy callback. After the player confirms, that callback
 * sends the extend request through the RPC queue. On the reply it charges credit locally,
 * reapplies the new limits, closes the window and reports the result.
 */
using System.Collections;
using UnityEngine;

public class DeckAddMaxCharacter : MonoBehaviour {

	// オブジェクト参照
	public SpriteText addCharacterLimit_ = null;		                // 上限増加加限定数表示
	public SpriteText addStorageCharacterLimit_ = null;		        // 控え上限増加加限定数表示
	public readonly string maxCharacterKey_ = "max";					// キャラ最大数キー
	public readonly string nowCharacterKey_ = "now";	                // キャラ現在数キー

	public DeckScene deckScene_ = null;

   	public DeckCards cards_ = null;

	// ローカル変数
	private Vector3 tmpTextPosition_;
	private static readonly Vector3 limitTextOffset_g = new Vector3(88f, 0f, 0f);

	// キャラ情報
	private int characterMax_ = 0;
	private int equipMax_ = 0;
    private int characterCount_ = 0;
    private int characterStorageMax_ = 0;
    private int characterStorageCount_ = 0;
	/// <summary>
	/// Expiry of the current time-limited extensions, as seconds since the Unix epoch; zero or less
	/// means none is active. Both are handed to the window, whose rows refuse repurchase while they
	/// are positive.
	/// </summary>
	private long limitTime_ = 0;
	private long storageLimitTime_ = 0;

	/// <summary>
	/// Both expiry labels start hidden; setLimit and setLimitStorage turn them on only when an
	/// expiry is set.
	/// </summary>
	void Start () {
		addCharacterLimit_.gameObject.SetActiveRecursively(false);
		addStorageCharacterLimit_.gameObject.SetActiveRecursively(false);
		tmpTextPosition_ = addCharacterLimit_.transform.localPosition;
	}

	/// <summary>
	/// Applies a possessionLimits table: its character sub-table gives the new maximum (result) and
	/// expiry (creditExpireAt). A null table only clears the expiry label and keeps the previous
	/// maximum. The enlarge reply in createAddCharacterWindow feeds this same shape back in.
	/// </summary>
	public void setUpCharacter(Hashtable hash) {
		if(hash == null)
		{
			setLimit(0L);
			return;
		}
			
		var data = new HashAccessor((Hashtable)hash[ "character" ]);{
			characterMax_ = data.getInt("result");
			setLimit(data.getLong("creditExpireAt"));
		}
		var userStatus = Singleton< UserStatus >.Instance;

		// UserStatus and the card list are updated only when UserStatus already knows a nonzero
		// maximum and the new one differs. With a stored 100 and a new 110 both change; with 110
		// and 110, or a stored 0, nothing is pushed.
		var characterCurrentMaxCount = userStatus.MaxCharacterCount;
		characterCount_ = userStatus.NowCharacterCount;
		// 変更がない場合は更新しない
		if (characterCurrentMaxCount != 0 && characterCurrentMaxCount != characterMax_ )
		{
			Hashtable addChara = new Hashtable();
			// Rewrapped under possessionLimits so updateCharacterCount receives the same layout as
			// the server reply.
			addChara ["possessionLimits"] = hash;
			userStatus.updateCharacterCount(addChara);
			if (cards_ != null) {
				cards_.characters_.ListMaxNum = characterMax_;
				cards_.setSumText();
			}
		}
	}

	/// <summary>
	/// Sets the equipment list's maximum from equip.result; a null table or a missing equip entry
	/// leaves the current maximum.
	/// </summary>
	public void setUpEquip(Hashtable hash) {
		if (hash == null) {
			return;
		}
		object result = hash ["equip"];
		if(result != null)
		{
			var data = new HashAccessor(result as Hashtable);{
				equipMax_ = data.getInt("result");
				cards_.equips_.ListMaxNum = equipMax_;
			}
		}
	}

    /// <summary>
    /// Applies storage data: capacity, stored count and extension expiry. A null table only hides
    /// the storage expiry label.
    /// </summary>
    public void setUpStorage(Hashtable hash) {
        if(hash == null)
        {
            setLimitStorage(0L);
            return;
        }

        var data = new HashAccessor(hash);{
            // Capacity is the purchased extra slots plus the base count from the defines table,
            // e.g. 20 + 50 = 70. It must be assigned before setLimitStorage, which compares it
            // with the base count.
            characterStorageMax_ = data.getInt("extendSlot") + Singleton<DefinesTableAccessor>.Instance.getStorageInitCount();
            characterStorageCount_ = data.getInt("characterCount");
            setLimitStorage(data.getLong("extendLimit"));
            if (cards_ != null) {
                cards_.storage_.ListMaxNum = characterStorageMax_;
                cards_.setSumText();
            }
            // The storage view's free-slot display is refreshed only while the deck screen is in
            // storage mode.
            if(deckScene_.mode_.mode == DeckMode.Mode.Storage)
            {
                ((DeckStorage)deckScene_.mode_.storage_).setVacancySpace();
            }
        }
    }

	/// <summary>
	/// Opens the purchase window. Counts are first reread from the live card lists, since cards may
	/// have moved since the last server update; a null list keeps the cached count.
	/// </summary>
	public void createAddCharacterWindow() {
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");

	    if (deckScene_.cards_.storage_.StatusList != null)
	    {
	        characterStorageCount_ = deckScene_.cards_.storage_.StatusList.Count;
	    }
	    if (deckScene_.cards_.characters_.StatusList != null)
	    {
	        characterCount_ = deckScene_.cards_.characters_.StatusList.Count;
	    }
		// Keys and value types must match what DeckAddMaxCharacterWindow.setup unboxes: ints for
		// counts and maxima, longs for the times. Any other type makes those casts throw.
		var window_param = new Hashtable()
		{
			{"characterMax", characterMax_},
			{"characterCount", characterCount_},
			{"characterStorageCount", characterStorageCount_},
			{"characterStorageMax", characterStorageMax_},
			{"characterTime", limitTime_},
			{"characterStorageTime", storageLimitTime_},
		};

		var windowObject = ServiceLocator<WindowController>.Instance.create("DeckAddCharacterWindow2", " add max Character",
			window_param, true, false, false, null);
		var window = windowObject.GetComponent<DeckAddMaxCharacterWindow>();
		window.setScreenPlacementCamera();
		// The window invokes this with the table id after the player confirms. Input stays blocked
		// until the reply handler re-enables it.
		window.setBuyCallback((string id) => {
			// ボタン類操作禁止
			UIManager.instance.enabled = false;

			// The request goes through the reliable queue. The table category picks the endpoint,
			// and any category other than character is sent as a storage extension.
			ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
				var api = (WebApiClient)sender;
				// 操作を行う
				if (Singleton<EnlargeCharacterLimitTableAccessor>.Instance.getCategory(id) == "character"){
					api.enlargeCharacterLimit(id,(object result) => {
						// Credit is deducted locally by the table price instead of being reread
						// from the reply, e.g. 500 credit minus a price of 100 leaves 400.
						Singleton< UserStatus >.Instance.addResourceValue(
							UserStatus.resourcesCreditKeyName_g,
							( Singleton< EnlargeCharacterLimitTableAccessor >.Instance.getCredit(id) ) * -1 );

						Hashtable data = (Hashtable)result;
						Hashtable infoHash = (Hashtable)data["possessionLimits"];
						// The new limits go to setUpCharacter, which updates the maximum, the
						// expiry label and the card list. The result dialog then shows the credit
						// value from the character sub-table.
						setUpCharacter(infoHash);

						ServiceLocator<WindowController>.Instance.Remove(window);
						Deck2Back back = null;
						back = Deck2Back.Instance;
						if(back != null){
						back.deckSelect_g.ResetSelectMode();}
						UIManager.instance.enabled = true;
						// ダイアログ表示
						var characterData = new HashAccessor((Hashtable)infoHash["character"]);
						ServiceLocator<WindowController>.Instance.createInstantWindowDirect(
							string.Format( Singleton< MessageTableAccessor>.Instance.getMessage("DECK_MSG_ADDCHARACTER_RESULT"),
							characterData.getInt("credit") ), null);
                        if(deckScene_.mode_.mode == DeckMode.Mode.Storage)
                        {
                            ((DeckStorage)deckScene_.mode_.storage_).setVacancySpace();
                        }
					});
				}else{
					// Storage extension: the whole reply replaces the deck scene's storage info.
					api.enlargeStorageLimit(id,(object result) => {
						Singleton< UserStatus >.Instance.addResourceValue(
							UserStatus.resourcesCreditKeyName_g,
							(Singleton< EnlargeCharacterLimitTableAccessor >.Instance.getCredit(id)) * -1);

						Hashtable data = (Hashtable)result;
						// The result dialog reads the extend-slot entry from that info. The entry
						// must hold a boxed double, which is unboxed and then truncated to an int.
						deckScene_.StorageInfoHash = data;

						ServiceLocator<WindowController>.Instance.Remove(window);
						Deck2Back back = null;
						back = Deck2Back.Instance;
						if(back != null){
						back.deckSelect_g.ResetSelectMode();}
						UIManager.instance.enabled = true;
						// ダイアログ表示
						ServiceLocator<WindowController>.Instance.createInstantWindowDirect(
							string.Format( Singleton< MessageTableAccessor>.Instance.getMessage("DECK_MSG_ADDCHARACTER_RESULT"),
							(int)((double)(deckScene_.StorageInfoHash[DeckScene.storageExtendSlotKey_g]))), null);

                        if(deckScene_.mode_.mode == DeckMode.Mode.Storage)
                        {
                            ((DeckStorage)deckScene_.mode_.storage_).setVacancySpace();
                        }
					});
				}
			});
		} );
	}

	/// <summary>
	/// Records the character extension expiry and shows it; zero or less hides the label.
	/// </summary>
	private void setLimit(long time)
	{
		limitTime_ = time;
		if(time <= 0)
		{
			addCharacterLimit_.gameObject.active = false;
		}else{
			addCharacterLimit_.gameObject.active = true;
			var limitTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
			// The value counts seconds after the Unix epoch; nine hours are added before it is
			// formatted as yyyy/MM/dd HH:mm.
			limitTime = limitTime.AddSeconds(time).AddHours(9);
			addCharacterLimit_.Text = string.Format( Singleton< MessageTableAccessor>.Instance.getMessage("DECK_MSG_ADDCHARACTER_LIMIT"), limitTime.ToString("yyyy/MM/dd HH:mm"));
			// Newlines in the message template become spaces so the label stays on one line.
			addCharacterLimit_.Text = addCharacterLimit_.Text.Replace("\n", " ");
		}
		moveLimitText ();
	}

    /// <summary>
    /// Works like setLimit for storage, but the label also stays hidden while capacity is at or
    /// below the base count (no extension in place), even when an expiry is set.
    /// </summary>
    private void setLimitStorage(long storageLimit)
    {
        storageLimitTime_ = storageLimit;
        if(storageLimit <= 0 || characterStorageMax_ <= Singleton<DefinesTableAccessor>.Instance.getStorageInitCount())
        {
            addStorageCharacterLimit_.gameObject.active = false;
        }else{
            addStorageCharacterLimit_.gameObject.active = true;
            var limitTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
            limitTime = limitTime.AddSeconds(storageLimit).AddHours(9);
            addStorageCharacterLimit_.Text = string.Format( Singleton< MessageTableAccessor>.Instance.getMessage("DECK_MSG_ADDSTORAGECHARACTER_LIMIT"), limitTime.ToString("yyyy/MM/dd HH:mm"));
            addStorageCharacterLimit_.Text = addStorageCharacterLimit_.Text.Replace("\n", " ");
        }
        moveLimitText ();
    }

	private void moveLimitText()
	{
	}
}
