/*
 * Runs a booster-pack selection panel. setUpBooster builds four status icons and keeps only the
 * character or item packs whose start and end periods cover the current time. It preloads one
 * image per kept pack and then shows the first pack. setUp draws the pack at nowIdIndex_: title,
 * description, status icons, buy buttons and URL button. nextPack and prevPack park the current
 * image off-screen, move the index with wraparound and call setUp again. Update drops packs whose
 * end time has passed. setRemainCount must store the count and the price and gift tables before
 * setUp, because setButton reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;

/// <summary>
/// ブースターパック選択のGUI
/// </summary>
public class BoosterPackObject : MonoBehaviour
{
	#region Enum

	/// <summary>
	/// The numeric value of each member is passed straight to titleImage_.PlayAnim, so Character
	/// (0) and Item (1) select the title animation by index.
	/// </summary>
	public enum BoosterType
	{
		Character,
		Item,
	}

	#endregion

	#region SpriteParam

	public SpriteText title_;
	public SpriteText desc_;
	public SpriteText remainCountText_;
	public UIButton prevPackButton_;
	public UIButton nextPackButton_;

	public BoosterPack_BuyButton buttonOne_;
	public BoosterPack_BuyButton buttonGift_;
	public BoosterPack_BuyButton buttonTicket_;

	public PackedSprite titleImage_;
	public UIButton toWebList_;
	public Transform firstSpriteRoot_;

	public BoosterPack_Work worker_;

	public PackedSprite extrDecorate_;
	public SpriteText giftCount_;
	public UIButton jumpURLButton_;

	#endregion

	#region 定数

	/// <summary>
	/// Status icon animation names, picked by index in setSpecIcon: 0 new, 1 extra gift, 2
	/// discount, 3 limited time, 4 renewal. They are appended in the order new, renewal, extra,
	/// discount, limited time.
	/// </summary>
	private static readonly string[] specAnimName_g =
				new string[]
				{"newItem", "extra", "priceDown", "limitTime", "renewal"};

	/// <summary>
	/// A price range equal to defaultKey_g means the default credit is used. Any other value has
	/// rankKey_g's length cut from its front, so "range2" becomes "2" before it goes to getCredit.
	/// </summary>
	private static readonly string defaultKey_g = "default";
	private static readonly string rankKey_g = "range";

	#endregion

	private BoosterPackTableAccessor boosterTable_;
	
	/// <summary>
	/// Stays empty when no pack passes the period filter in setUpBooster.
	/// </summary>
	string nowBoosterPackId_ = string.Empty;

	DateTime nowTime_;

	/// <summary>
	/// id => boosterInfo
	/// </summary>
	Dictionary<string, boosterInfo> boosters_;
	/// <summary>
	/// Index into ids_ of the pack on screen. ids_ holds the visible ids in display order, and
	/// boosters_ has an entry for each of them.
	/// </summary>
	int nowIdIndex_;
	List<string> ids_;
	/// <summary>
	/// A negative value hides the remaining-count text. The string overload of setRemainCount turns
	/// unparsable input into -1.
	/// </summary>
	int remainCount_;

	BoosterType boosterType_;

	/// <summary>
	/// Four icon sprites are created once in setUpBooster. specName_ is rebuilt on each setUp to
	/// choose which icons show.
	/// </summary>
	private List<PackedSprite> specIcon_;
	private List<string> specName_;

	/// <summary>
	/// Maps pack id to the number of gifts already received. Values are read as double and then
	/// cast to int.
	/// </summary>
	private Hashtable recievedGift_;
	/// <summary>
	/// Must contain "singleRange" and "giftRange", which setButton reads.
	/// </summary>
	private Hashtable spPriceTable_;

	public string BoosterPackId
	{
		get
		{
			return nowBoosterPackId_;
		}
	}

	#region public関数

	/// <summary>
	/// Each call instantiates four more icons, so it is meant to run once per panel. setRemainCount
	/// runs here before setUp, so the tables setButton needs are already stored.
	/// </summary>
	public void setUpBooster(BoosterType type, string remainCount, Hashtable spPriceTable, Hashtable recivedgiftCountTable, BoosterPack_Work worker)
	{
		worker_ = worker;

		specIcon_ = new List<PackedSprite>(4);
		GameObject specIconInstance = SceneResources.load<GameObject>("specIcon");
		// Icons are laid out 96 units apart (x = 0, 96, 192, 288) at z -1, in front of the pack
		// image.
		for( int i = 0; i < 4; ++i )
		{
			GameObject icon = UnityEngine.Object.Instantiate(specIconInstance) as GameObject;
			icon.transform.parent = firstSpriteRoot_;
			icon.transform.localPosition = new Vector3(96f * i, 0f, -1f);

			specIcon_.Add(icon.GetComponent<PackedSprite>());
		}

		titleImage_.PlayAnim((int)type);
		setRemainCount(remainCount, spPriceTable, recivedgiftCountTable);

		// The clock date is shifted forward nine hours and converted to Unix seconds. setIds
		// compares this value against each pack's start and end periods.
		long nowTime = ClockTimer.getUnixTime( ServiceLocator<ClockTimer>.Instance.Date.AddHours( 9 ) );

		// インスタンスの取得
		boosterTable_ = Singleton<BoosterPackTableAccessor>.Instance;
		boosterType_ = type;
		// IDの取得
		if( (int)BoosterType.Character == (int)type )
		{
			setIds( boosterTable_.CharacterPackIds, nowTime );
		} else
		{
			setIds( boosterTable_.ItemPackIds, nowTime );
		}

		// With zero or one pack there is nothing to page to, so both arrows are disabled.
		if( ids_.Count <= 1 )
		{
			prevPackButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
			nextPackButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}

		// Hides the buy and web-list buttons and shows a bare pack image. It returns before
		// nowBoosterPackId_ is set, so the id stays empty.
		if( 0 == ids_.Count )
		{
			// フレームを非表示にしておくと押せないのでboolもつける
			buttonOne_.gameObject.SetActiveRecursively( false );
			buttonGift_.gameObject.SetActiveRecursively( false );
			buttonTicket_.gameObject.SetActiveRecursively( false );
			toWebList_.gameObject.SetActiveRecursively( false );

			GameObject packImage = UnityEngine.Object.Instantiate( SceneResources.load<GameObject>( "boosterPackImage" ) ) as GameObject;
			packImage.transform.parent = firstSpriteRoot_;
			packImage.transform.localPosition = Vector3.zero;
			if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
			{
				packImage.transform.localScale = new Vector3( 1.1f, 1.1f, 1.0f );
			}

			return;
		}

		// After the sort in setIds, index 0 is the pack with the highest sort number.
		nowBoosterPackId_ = ids_[0];
		nowIdIndex_ = 0;
		SetupSp();
		setUp();
	}

	private void SetupSp()
	{
	}

	/// <summary>
	/// Toggles only the navigation and link buttons; the buy buttons are left unchanged. viewHTML
	/// turns these off while HTML is shown and turns them back on in its callback.
	/// </summary>
	public void EnableButtonAll(bool enable)
	{
		toWebList_.controlIsEnabled = enable;
		prevPackButton_.controlIsEnabled = enable;
		nextPackButton_.controlIsEnabled = enable;
		jumpURLButton_.controlIsEnabled = enable;
	}

	/// <summary>
	/// A negative count hides the text, zero shows the empty message, and a positive count is
	/// formatted into the count message. For example, 3 fills the message's placeholder with 3.
	/// </summary>
	public void setRemainCount(int remainCount, Hashtable spPriceTable, Hashtable recievedGiftHash)
	{
		spPriceTable_ = spPriceTable;
		remainCount_ = remainCount;
		recievedGift_ = recievedGiftHash;

		if (remainCount_ < 0)
		{
			remainCountText_.Text = string.Empty;
			remainCountText_.gameObject.active = false;
		} else if (0 == remainCount_)
		{
			remainCountText_.gameObject.active = true;
			remainCountText_.Text = Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_REMAINCOUONT_EMPTY");
		} else
		{
			remainCountText_.gameObject.active = true;
			remainCountText_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_REMAINCOUONT"), remainCount_);
		}
	}

	/// <summary>
	/// Input that fails to parse, such as an empty string, becomes -1 and hides the counter; "3"
	/// becomes 3.
	/// </summary>
	public void setRemainCount(string remainCount, Hashtable spPriceTable, Hashtable recievedGiftHash)
	{
		int val = -1;
		bool isOk = int.TryParse(remainCount, out val);
		if (false == isOk)
		{
			val = -1;
		}
		setRemainCount(val, spPriceTable, recievedGiftHash);
	}


	/// <summary>
	/// Per-pack record: the end time in Unix seconds (-1 when there is no end period) and the
	/// preloaded sprite. Update calls delete on expiry to destroy the sprite's GameObject.
	/// </summary>
	private class boosterInfo
	{
		public boosterInfo() { }
		public boosterInfo(string id, long endTime, AsyncLoadSprite image) { id_ = id; endTime_ = endTime; sprite_ = image; }
		public string id_;
		public long endTime_;
		public AsyncLoadSprite sprite_;

		public void delete()
		{
			UnityEngine.Object.Destroy(sprite_.gameObject);
		}
	}

	#endregion


	#region private関数

	/// <summary>
	/// Sorts the passed table list in place, then rebuilds ids_ and boosters_ from scratch. A
	/// period of -1 ("none") skips that check. Otherwise a pack is dropped when its start is later
	/// than nowTime or its end is earlier.
	/// </summary>
	void setIds(List<string> ids, long nowTime)
	{
		// 時間は降順に並んでる
		ids.Sort(( x, y ) => {
			// Subtracting y from x's counterpart gives descending order, so sort numbers 3 and 7
			// are ordered 7 first.
			return boosterTable_.getSortNo(y) - boosterTable_.getSortNo(x);
		});

		ids_ = new List<string>();
		boosters_ = new Dictionary<string, boosterInfo>();

		GameObject inst = SceneResources.load<GameObject>("boosterPackImage");
		PackedSprite psBand = transform.FindChild( "band" ).GetComponent<PackedSprite>();

		foreach( string id in ids )
		{
			// 登場日をチェック
			long st = getLongTime( boosterTable_.getStartPeriod( id ) );
			if( st > 0 )
			{
				if( st > nowTime ){
					continue;
				}
			}

			// 終了日をチェック
			long ed = getLongTime( boosterTable_.getEndPeriod( id ) );
			if( ed > 0 )
			{
				if( ed < nowTime ){
					continue;
				}
			}

			// ここまで来たら表示しよか
			ids_.Add(id);

			// Spawned at z -1000, out of view, until setUp reparents it under firstSpriteRoot_.
			AsyncLoadSprite image = (UnityEngine.Object.Instantiate(inst, Vector3.back * 1000f, Quaternion.identity) as GameObject).GetComponent<AsyncLoadSprite>();

			// 画像名に「＿」入ってるぽてっと名があるので分割する。
			string fileName = boosterTable_.getFileName( id );
			string[] nameInfo = fileName.Split( '_' );
			// The first segment before '_' names the bundle, and the full name names the sprite.
			// For example, "packA_01" loads sprite "packA_01" from bundle "packA".
			image.load( AssetPathConverter.convertUnity3dUrl( nameInfo[ 0 ] ), fileName, delegate
				{
					// Each finished load unhides the "band" sprite.
					psBand.Hide( false );
				} );

			// Dictionary.Add throws if the table list holds the same id twice.
			boosters_.Add(id, new boosterInfo(id, ed, image));
		}
	}

	/// <summary>
	/// Requires a non-empty ids_ and an in-range nowIdIndex_. specName_ is reset before setSpecIcon
	/// appends to it. The gift flag setSpecIcon returns decides the gift quantity in setButton.
	/// nowBoosterPackId_ is assigned before setJumpURLButton, which reads it.
	/// </summary>
	public void setUp()
	{
		string id = ids_[nowIdIndex_];

		boosters_[id].sprite_.transform.parent = firstSpriteRoot_;
		boosters_[id].sprite_.transform.localPosition = Vector3.zero;
		if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
		{
			// Every layout except Low draws the pack at 1.1 times scale.
			boosters_[id].sprite_.transform.localScale = new Vector3( 1.1f, 1.1f, 1.0f );
		}

		title_.Text = boosterTable_.getPackName(id);
		desc_.Text = boosterTable_.getPackDesc(id);

		specName_ = new List<string>();
		bool addGift = setSpecIcon(id);

		setButton(addGift);

		nowBoosterPackId_ = id;

		setJumpURLButton();
	}

	/// <summary>
	/// jumpURLボタンのon/offを行う
	/// </summary>
	private void setJumpURLButton()
	{
		if( null == jumpURLButton_ )
		{
			return;
		}

		string url = boosterTable_.getURL( nowBoosterPackId_ );

		// The button is enabled only when the table holds a non-empty URL for the pack.
		bool state = string.Empty != url ? true : false;
		jumpURLButton_.controlIsEnabled = state;
	}

	/// <summary>
	/// 特殊ブースターを入ってるならアイコンをセットし、ビタミン貰ったかどうかを返す
	/// </summary>
	/// <param name="nowId"></param>
	/// <returns></returns>
	bool setSpecIcon(string nowId)
	{
		bool addGift = false;

		if( boosterTable_.isNew( nowId ) )
		{
			specName_.Add(specAnimName_g[0]);
		}

		if( boosterTable_.isRenewal( nowId ) )
		{
			specName_.Add(specAnimName_g[4]);
		}

		// "none" means the pack has no extra gift, so the counter and decoration are hidden.
		if( "none" != boosterTable_.getGiftExtraPack( nowId ) )
		{
			int limitCount = boosterTable_.getGiftCountLimit(nowId);

			int nowCount = 0; 
			if (null != recievedGift_ && recievedGift_.Contains(nowId))
			{
				nowCount = (int)((double)(recievedGift_[nowId]));
			}

			giftCount_.gameObject.active = true;
			Debug.Log("gift count = " + nowCount + " : rest count = " + (limitCount - nowCount));

			// 残りの受け取り回数を0にしない
			if (limitCount > 0)
			{
				giftCount_.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BOOSTER_MSG_GIFTCOUNT"), (limitCount - nowCount));
			} else
			{
				giftCount_.Text = string.Empty;
			}

			// A limit of 0 means unlimited. With limit 3 and 2 received, the text shows 1
			// remaining, the extra icon is added and the method returns true. With 3 received, the
			// decoration is hidden and it returns false. With limit 0, the text is empty but the
			// gift is still offered.
			if (0 == limitCount || nowCount < limitCount)
			{
				specName_.Add(specAnimName_g[1]);
				extrDecorate_.gameObject.active = true;
				addGift = true;
			} else
			{
				extrDecorate_.gameObject.active = false;
			}
		} else
		{
			giftCount_.gameObject.active = false;
			extrDecorate_.gameObject.active = false;
		}

		if( boosterTable_.isDisCount( nowId ) )
		{
			specName_.Add(specAnimName_g[2]);
		}
	
		if( boosterTable_.isLimitTime( nowId ) )
		{
			specName_.Add(specAnimName_g[3]);
		}

		// Names fill the four icons in order. Names past the fourth are not shown, and unused
		// icons are hidden.
		for( int i=0; i < specIcon_.Count; ++i )
		{
			if( specName_.Count > i )
			{
				specIcon_[i].gameObject.active = true;
				specIcon_[i].PlayAnim( specName_[ i ] );
			} else
			{
				specIcon_[i].gameObject.active = false;
			}
		}

		return addGift;
	}

	/// <summary>
	/// ボタンのセットアップ
	/// </summary>
	void setButton(bool addGift)
	{
		if (null == ids_)
		{
			return;
		}

		if (ids_.Count == 0)
		{
			return;
		}

		string id = ids_[nowIdIndex_];

		// Hashtable returns null for a missing key, so both keys must be present or ToString
		// throws.
		string singleRange = spPriceTable_["singleRange"].ToString();
		string giftRange = spPriceTable_["giftRange"].ToString();
		// シングルボタンは指定が無ければデフォルトの値を引っ張る
		if (singleRange != defaultKey_g)
		{
			// The sixth argument is true only when a non-default range was given; the count 1
			// marks a single purchase.
			buttonOne_.setButton(1, boosterTable_.getCredit(id, singleRange.Remove(0, rankKey_g.Length)), id, worker_, remainCount_, true, boosterType_, false);
		} else
		{
			buttonOne_.setButton(1, boosterTable_.getCredit(id), id, worker_, remainCount_, false, boosterType_, false);
		}
		// ギフトボタンも指定が無ければデフォルトの値を引っ張る
		int nowCount = addGift ? (int)((double)boosterTable_.getGiftContentAmount(id)[0]) : boosterTable_.getGiftQuantity(id);
		if (giftRange != defaultKey_g)
		{
			this.buttonGift_.setButton(nowCount, boosterTable_.getGiftCredit(id, giftRange.Remove(0, rankKey_g.Length)), id, worker_, remainCount_, true, boosterType_, false);
		} else
		{
			this.buttonGift_.setButton(nowCount, boosterTable_.getGiftCredit(id), id, worker_, remainCount_, false, boosterType_, false);
		}
		// チケットボタンはスペシャルを適応しない。親はGiftBooster
		this.buttonTicket_.setButton( 1, boosterTable_.getCredit( id ), id, worker_, remainCount_, false, boosterType_, true );
	}

	// 期間はUTCで入ってるのでそのまま保持しておく！
	long getLongTime(string timeString)
	{
		if (timeString == "none")
		{
			return -1;
		}

		string format = "yyyy-MM-dd HH:mm";
		DateTime dateTime = DateTime.ParseExact(timeString, format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);

		return ClockTimer.getUnixTime(dateTime);
	}

	/// <summary>
	/// Moves the current sprite to z -10000 and detaches it. It stays loaded and can be reattached
	/// by a later setUp.
	/// </summary>
	void awayImage()
	{
		string id = ids_[nowIdIndex_];
		boosters_[id].sprite_.transform.localPosition = Vector3.back * 10000.0f;

		// 親切る
		boosters_[id].sprite_.transform.parent = null;
	}

	#endregion


	#region ボタン系

	/// <summary>
	/// ボタン 次のブースターパック表示
	/// </summary>
	public void nextPack()
	{
		// awayImage reads the current index, so it must run before the index moves. Stepping past
		// the last pack wraps to 0.
		awayImage();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		nowIdIndex_++;
		if (nowIdIndex_ >= ids_.Count)
		{
			nowIdIndex_ = 0;
		}
		setUp();
	}

	/// <summary>
	/// ボタン 前のブースターパック表示
	/// </summary>
	public void prevPack()
	{
		awayImage();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// Stepping back from 0 wraps to the last pack.
		nowIdIndex_--;
		if (nowIdIndex_ < 0)
		{
			nowIdIndex_ = ids_.Count - 1;
		}
		setUp();
	}

	#endregion

	/// <summary>
	/// Expired keys are gathered first because removing from the dictionary while enumerating it
	/// would throw. Destroyed images cannot be shown again, so their ids leave ids_ too.
	/// </summary>
	private void Update()
	{
		if (null == ids_)
		{
			return;
		}

		long now = ServiceLocator<ClockTimer>.Instance.Sec;
		List<string> delete = new List<string>();

		foreach(KeyValuePair<string, boosterInfo> pair in boosters_)
		{
			// A negative end time means the pack never expires.
			if (pair.Value.endTime_ < 0)
			{
				continue;
			}

			if (pair.Value.endTime_ - now < 0)
			{
				delete.Add(pair.Key);
			}
		}

		if (delete.Count == 0)
		{
			return;
		}

		string shownId = nowBoosterPackId_;
		foreach(string key in delete)
		{
			boosters_[key].delete();
			boosters_.Remove(key);
			ids_.Remove(key);
		}

		if (ids_.Count <= 1)
		{
			prevPackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			nextPackButton_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}

		if (ids_.Count == 0)
		{
			// フレームを非表示にしておくと押せないのでboolもつける
			buttonOne_.gameObject.SetActiveRecursively(false);
			buttonGift_.gameObject.SetActiveRecursively(false);
			buttonTicket_.gameObject.SetActiveRecursively(false);
			toWebList_.gameObject.SetActiveRecursively(false);

			GameObject packImage = UnityEngine.Object.Instantiate( SceneResources.load<GameObject>( "boosterPackImage" ) ) as GameObject;
			packImage.transform.parent = firstSpriteRoot_;
			packImage.transform.localPosition = Vector3.zero;
			if( ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low )
			{
				packImage.transform.localScale = new Vector3( 1.1f, 1.1f, 1.0f );
			}
			return;
		}

		// If the shown pack survived, only the index is re-synced, because removals shift
		// positions. For example, with [a,b,c] showing c at 2, b expiring moves c to 1. Otherwise
		// the index is kept if still in range, else reset to 0, and the new pack is drawn.
		int shownIndex = ids_.IndexOf(shownId);
		if (shownIndex >= 0)
		{
			nowIdIndex_ = shownIndex;
		} else
		{
			if (nowIdIndex_ > ids_.Count - 1)
			{
				nowIdIndex_ = 0;
			}
			setUp();
		}
	}

	/// <summary>
	/// HTMLを表示する
	/// </summary>
	public void viewHTML()
	{
		// Does nothing while worker_.on_ is set. The scene collider blocks input until the HTML
		// callback runs, and the callback restores input whether or not isError is set.
		if (worker_.on_)
		{
			return;
		}
		worker_.boosterPack_.EnableButtonAll(false);

		Debug.Log(nowBoosterPackId_);
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		BoosterPackScene parentObj = transform.parent.GetComponent<BoosterPackScene>();
		parentObj.setColliderDelegate(null);
		parentObj.setEnableCollider(true);
		HTMLBooster.callHTML(nowBoosterPackId_, delegate(bool isError)
		{
			parentObj.setEnableCollider(false);
			worker_.boosterPack_.EnableButtonAll(true);
		});
	}

	/// <summary>
	/// ジャンプ先のURLを表示する
	/// </summary>
	public void jumpURL()
	{
		// Opens whatever URL the table holds for the shown pack.
		ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );

		string url = boosterTable_.getURL( nowBoosterPackId_ );
		Configs.openURL( url );
	}
}
