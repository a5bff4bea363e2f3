/*
 * Runs the purchase and reveal sequence for booster packs: excute asks the player to confirm a
 * credit or ticket purchase and sends it through the RPC queue. buyCallBack then turns the server
 * response into character statuses sorted by Id and an ordered prize list. The prizes are revealed
 * one at a time: the first with a long effect, the other regular prizes with short ones, then the
 * extra prizes with add-on effects. effectCount_ is the shared cursor: nextEffect advances it, the
 * wait coroutines call nextEffect when their timers end, and the tap delegate set in buyCallBack
 * either shortens the current reveal or skips ahead. Start must run first, because it loads the
 * effect prefabs and the ticket counts that excute checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// boosterPack_ is used by every flow here, so it must be assigned before excute or buyCallBack
/// runs.
/// </summary>
public class BoosterPack_Work : MonoBehaviour
{
	/// <summary>
	/// 長演出_キャラクターエフェクト
	/// </summary>
	private const string charaEffLong_g = "eff_BP_2D_if_Chara_01";

	/// <summary>
	/// 短演出_キャラクターエフェクト
	/// </summary>
	private const string charaEffShort_g = "eff_BP_2D_if_Chara_01_Short";

	/// <summary>
	/// 追加演出_キャラクターエフェクト
	/// </summary>
	private const string charaEffAdd_g = "eff_BP_2D_if_Chara_01_Short_Add";

	/// <summary>
	/// 長演出_アイテムエフェクト
	/// </summary>
	private const string itemEffLong_g = "eff_BP_2D_if_Card_01";

	/// <summary>
	/// 短演出_アイテムエフェクト
	/// </summary>
	private const string itemEffShort_g = "eff_BP_2D_if_Card_01_Short";

	/// <summary>
	/// 追加演出_アイテムエフェクト
	/// </summary>
	private const string itemEffAdd_g = "eff_BP_2D_if_Card_01_Short_Add";

	/// <summary>
	/// 長演出_Eventエフェクト
	/// </summary>
	private const string eventEffLong_g = "eff_BP_3D_Event_01";

	/// <summary>
	/// 短演出_Eventエフェクト
	/// </summary>
	private const string eventEffShort_g = "eff_BP_3D_Event_01_Short";

	/// <summary>
	/// 追加演出_Eventエフェクト
	/// </summary>
	private const string eventEffAdd_g = "eff_BP_3D_Event_01_Short_Add";

	/// <summary>
	/// 長演出_Rootエフェクト_N
	/// </summary>
	private const string rootEffLong_g = "eff_BP_2D_Root";

	/// <summary>
	/// 長演出_Rootエフェクト_R1
	/// </summary>
	private const string rootEffLongR1_g = "eff_BP_2D_Root_R1";

	/// <summary>
	/// 長演出_Rootエフェクト_R2
	/// </summary>
	private const string rootEffLongR2_g = "eff_BP_2D_Root_R2";

	/// <summary>
	/// 短演出_Rootエフェクト_N
	/// </summary>
	private const string rootEffShort_g = "eff_BP_2D_Root_Short";

	/// <summary>
	/// 短演出_Rootエフェクト_R1
	/// </summary>
	private const string rootEffShortR1_g = "eff_BP_2D_Root_Short_R1";

	/// <summary>
	/// 短演出_Rootエフェクト_R2
	/// </summary>
	private const string rootEffShortR2_g = "eff_BP_2D_Root_Short_R2";

	/// <summary>
	/// 追加演出_Rootエフェクト
	/// </summary>
	private const string rootEffAdd_g = "eff_BP_2D_Root_Short_Add";

	/// <summary>
	/// 追加演出_Rootエフェクト_Item用
	/// </summary>
	private const string rootEffItemAdd_g = "eff_BP_2D_Root_Short_Card_Add";

	/// <summary>
	/// パラメーターオブジェクト
	/// </summary>
	private const string paramaterObject_g = "eff_BP_Busho_Param";

	/// <summary>
	/// 入手アイテムパラメーターオブジェクト
	/// </summary>
	private const string itemParamObject_g = "eff_BP_CardParam";

	/// <summary>
	/// キャラクター数オブジェクト
	/// </summary>
	private const string characterCountObject_g = "eff_BP_CountNum_01";

	/// <summary>
	/// パラメーター装飾_レア度名
	/// </summary>
	private const string paramDecorateRare_g = "eff_BP_Busho_Rare_01";
	
	/// <summary>
	/// 抽選テーブルを取得したパックのID
	/// </summary>
	private string prizeTablePackId_ = string.Empty;
	
	//======================================================================
	// ★変数
	//======================================================================
	/// <summary>
	/// BoosterPackSceneから取得
	/// </summary>
	public BoosterPackScene		boosterPack_;

	/// <summary>
	/// アイテムリスト
	/// </summary>
	private List<ItemData>		itemsList_;

	/// <summary>
	/// 追加アイテムリスト
	/// </summary>
	private List<ItemData>		extraItemsList_;

	/// <summary>
	/// 押し出しリスト
	/// </summary>
	private List<ItemData>		inboxItemsList_;

	/// <summary>
	/// 消耗アイテムリスト
	/// </summary>
	private List<ItemData>		potionList_;

	/// <summary>
	/// 購入前のクレジット
	/// </summary>
	private int					prevCredit_;

	/// <summary>
	/// ガチャ前のキャラクター所持数
	/// </summary>
	private int					prevItemAmount_;

	/// <summary>
	/// 使用アイテムID
	/// </summary>
	private string				useItemId_;

	/// <summary>
	/// 使用アイテム数
	/// </summary>
	private int					useItemNum_;

	/// <summary>
	/// キャラクターステータスリスト
	/// </summary>
	private List<CharacterStatus>	statusList_;

	/// <summary>
	/// ルートエフェクト
	/// </summary>
	private GameObject				rootEffect_;

	/// <summary>
	/// イベントエフェクト
	/// </summary>
	private GameObject				eventEffect_;

	/// <summary>
	/// メインエフェクト
	/// </summary>
	private GameObject				mainEffect_;

	/// <summary>
	/// パラメーターオブジェクト
	/// </summary>
	private GameObject				paramObj_;

	/// <summary>
	/// 現在のキャラクターステータス
	/// </summary>
	private CharacterStatus			nowStatus_;

	/// <summary>
	/// 短演出モードフラグ
	/// </summary>
	private bool					isShort_;

	/// <summary>
	/// 見せるパラメータフラグ
	/// </summary>
	private bool					visibleParam_;

	/// <summary>
	/// マニュアル演出カウント
	/// </summary>
	private int						effectCount_;

	/// <summary>
	/// ガチポンの抽選テーブル
	/// </summary>
	private BoosterPackSheetTable	prizeTable_;

	public bool on_;

	/// <summary>
	/// キャラクター長演出
	/// </summary>
	private GameObject charaEffectLongObj_;

	/// <summary>
	/// キャラクター短演出
	/// </summary>
	private GameObject charaEffectShortObj_;

	/// <summary>
	/// キャラクター追加演出
	/// </summary>
	private GameObject charaEffectAddObj_;

	/// <summary>
	/// アイテム長演出
	/// </summary>
	private GameObject itemEffectLongObj_;

	/// <summary>
	/// アイテム短演出
	/// </summary>
	private GameObject itemEffectShortObj_;

	/// <summary>
	/// アイテム追加演出
	/// </summary>
	private GameObject itemEffectAddObj_;

	/// <summary>
	/// イベント長演出
	/// </summary>
	private GameObject eventEffectLongObj_;

	/// <summary>
	/// イベント短演出
	/// </summary>
	private GameObject eventEffectShortObj_;

	/// <summary>
	/// イベント追加演出
	/// </summary>
	private GameObject eventEffectAddObj_;

	/// <summary>
	/// 長演出用ルートエフェクト
	/// </summary>
	private GameObject[] rootEffectLongObj_;

	/// <summary>
	/// 短演出用ルートエフェクト
	/// </summary>
	private GameObject[] rootEffectShortObj_;

	/// <summary>
	/// 追加演出用ルートエフェクト
	/// </summary>
	private GameObject rootEffectAddObj_;

	/// <summary>
	/// 追加演出用アイテム演出ルートエフェクト
	/// </summary>
	private GameObject rootEffectItemAddObj_;

	/// <summary>
	/// パラメーター
	/// </summary>
	private GameObject parameterObj_;

	/// <summary>
	/// アイテムパラメーター
	/// </summary>
	private GameObject itemParameterObj_;

	/// <summary>
	/// キャラクター数
	/// </summary>
	private GameObject charcterCountObj_;

	/// <summary>
	/// パラメーター装飾(レア)
	/// </summary>
	private GameObject parameterDecorateRareObj_;

	/// <summary>
	/// ガチポンの結果一覧ウィンドウ
	/// </summary>
	private BoosterPackResultWindow resultWindow_;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		//------------------------------------------------------------
		// リソース
		//------------------------------------------------------------
		//キャラクター系エフェクト
		charaEffectLongObj_		= SceneResources.load<GameObject>(charaEffLong_g);
		charaEffectShortObj_	= SceneResources.load<GameObject>(charaEffShort_g);
		charaEffectAddObj_		= SceneResources.load<GameObject>(charaEffAdd_g);

		//アイテム系エフェクト
		itemEffectLongObj_		= SceneResources.load<GameObject>(itemEffLong_g);
		itemEffectShortObj_		= SceneResources.load<GameObject>(itemEffShort_g);
		itemEffectAddObj_		= SceneResources.load<GameObject>(itemEffAdd_g);

		//イベント系エフェクト
		eventEffectLongObj_		= SceneResources.load<GameObject>(eventEffLong_g);
		eventEffectShortObj_	= SceneResources.load<GameObject>(eventEffShort_g);
		eventEffectAddObj_		= SceneResources.load<GameObject>(eventEffAdd_g);

		//射出演出
		rootEffectLongObj_		= new GameObject[3];
		// Index 0 is the plain launch effect, and indices 1 and 2 are chosen by the prize table's
		// effect number, so each array needs exactly three entries.
		rootEffectLongObj_[0]	= SceneResources.load<GameObject>(rootEffLong_g);
		rootEffectLongObj_[1]	= SceneResources.load<GameObject>(rootEffLongR1_g);
		rootEffectLongObj_[2]	= SceneResources.load<GameObject>(rootEffLongR2_g);

		rootEffectShortObj_		= new GameObject[3];
		rootEffectShortObj_[0]	= SceneResources.load<GameObject>(rootEffShort_g);
		rootEffectShortObj_[1]	= SceneResources.load<GameObject>(rootEffShortR1_g);
		rootEffectShortObj_[2]	= SceneResources.load<GameObject>(rootEffShortR2_g);

		rootEffectAddObj_		= SceneResources.load<GameObject>(rootEffAdd_g);
		rootEffectItemAddObj_	= SceneResources.load<GameObject>(rootEffItemAdd_g);

		//パラメーター類
		parameterObj_			= SceneResources.load<GameObject>(paramaterObject_g);
		itemParameterObj_		= SceneResources.load<GameObject>(itemParamObject_g);
		charcterCountObj_		= SceneResources.load<GameObject>(characterCountObject_g);
		parameterDecorateRareObj_ = SceneResources.load<GameObject>(paramDecorateRare_g);

		// The list is created before the request is queued, so excute finds an empty list rather
		// than null until the response arrives.
		potionList_ = new List<ItemData>();
		
		// 消耗アイテムの所持数を取得
		ServiceLocator<RpcQueue>.Instance.reliable((sender) =>
		{
			WebApiClient client = (WebApiClient) sender;
			client.getPotions((result) =>
			{
				// Each key of the potions hash goes through PotionTableAccessor.getItemId to get
				// an item id. Each value is a hash whose amount is boxed as a double, so it is
				// unboxed as double before being truncated to int.
				Hashtable potions = (Hashtable) ((Hashtable) result)["potions"];
				PotionTableAccessor potionTA = Singleton<PotionTableAccessor>.Instance;
				
				foreach(DictionaryEntry entry in potions)
				{
					string	      itemInst = (string)	  entry.Key;
					Hashtable potion      = (Hashtable) entry.Value;
						
					string		itemId = potionTA.getItemId(itemInst);
					int			amount = (int)(double) potion["amount"];
						
					ItemData potionItem = new ItemData(itemId, amount);
					
					potionList_.Add(potionItem);
				}
				return;
			});
			return;
		});
	}

	/// <summary>
	/// 購入後のコールバック関数
	/// </summary>
	/// <param name="result"> 購入結果のハッシュ</param>
	public void	buyCallBack(object result)
	{
		//通信失敗
		if(null == result)
		{
			// A null result means the request failed. Only the tap collider is turned off here.
			boosterPack_.setEnableCollider(false);
			return;
		}
		
		HashAccessor Result = new HashAccessor((Hashtable)result);
		
		// An ErrorCode response still carries the current remaining counts. They are applied
		// before the price-update message is shown, and closing that message resets the pack
		// screen and re-enables its buttons.
		if(Result.hasKey("ErrorCode"))
		{
			MessageTableAccessor	messageTable = Singleton<MessageTableAccessor>.Instance;
			string					message		 = messageTable.getMessage("BOOSTER_MSG_UPDATE_PRICE");
			
			// 残数の更新
			int remainCount = Result.getInt("remains");
			Hashtable creditStep = Result.getHash("creditStepCount");
			Hashtable giftExtra = Result.getHash("receivedGiftExtra");
			boosterPack_.character_.setRemainCount(remainCount, creditStep, giftExtra);
			
			ServiceLocator<WindowController>.Instance.createMessageWindowCS(message,
			                                              true,
			                                              false,
			                                              true,
			                                              (winResult) => {
				boosterPack_.setEnableCollider(false);
				boosterPack_.setColliderDelegate(null);
				
				boosterPack_.character_.setUp();
				boosterPack_.EnableButtonAll(true);
			});
			return;
		}

		Hashtable		items					 = Result.getHash("items");
		Hashtable		characters				 = Result.getHash("characters");
		Hashtable		extraItems				 = Result.getHash("extraItems");
		Hashtable		toInbox					 = Result.getHash("toInbox");
		string			boosterPackId			 = Result.getString("boosterPackId");
		
		// ガチポンテーブルの取得
		if(null == prizeTable_ || prizeTablePackId_ != boosterPackId)
		{
			prizeTablePackId_ = boosterPackId;
			prizeTable_ = Singleton<BoosterPackSheetTableAccessor>.Instance.getNormalTable(boosterPackId);
		}
		
		int				remains					 = Result.getInt("remains");
		Hashtable		receivedGiftExtra		 = Result.getHash("receivedGiftExtra");
		
		UserStatus user = UserStatus.Instance;

		//ガチポンの時
		if(0 < useItemNum_)
		{
			foreach(ItemData itemData in potionList_)
			{
				if (itemData.itemId_ == useItemId_)
				{
					itemData.amount_ -= useItemNum_;
					break;
				}
			}
		}
		//ガチャの時
		else
		{
			Hashtable		creditStepCount			= Result.getHash("creditStepCount");
			// The server returns the balance after the purchase, and its difference from
			// prevCredit_ is applied as a delta. For example, 1000 before and 700 after adds -300.
			int				afterResource			= (int) (double) Result.getHash("credit")["amount"];
			
			user.addResourceValue(UserStatus.resourcesCreditKeyName_g, afterResource - prevCredit_);
			boosterPack_.character_.setRemainCount(remains, creditStepCount, receivedGiftExtra);
		}
		
		// 受け箱に送られた分を除いて所持キャラ数を増やす
		if(null != characters)
		{
			int inboxCount = 0;
			if(null != toInbox)
			{
				inboxCount = toInbox.Count;
			}
			user.addCharacterCount(characters.Count - inboxCount);
		}
		
		boosterPack_.setCreditAndCharacterNum();
		
		//データ作成------------------------------------
		//キャラクターステータス作成
		statusList_		= new List<CharacterStatus>();
		if (null != characters && 0 < characters.Count)
		{
			createCharacterStatus(characters);
		}

		//アイテム・キャラ別リストへ登録
		itemsList_		= new List<ItemData>();
		extraItemsList_	= new List<ItemData>();
		// createItemList enumerates both hashes directly, so a null items or extraItems hash would
		// throw in its foreach.
		createItemList(items, extraItems);
		//----------------------------------------------
		
		isShort_ = false;
		// Tap handler. During a long reveal (isShort_ false), a tap stops the timers, destroys the
		// effect and steps effectCount_ back by one, so nextEffect replays the same prize in short
		// form: tapping during prize 0 replays prize 0 short. Once isShort_ is true, a tap skips
		// to the next prize, but only while the parameter panel is visible.
		boosterPack_.setColliderDelegate(() =>
		{
			//スキップ
			if( isShort_ )
			{
				if( paramObj_ != null && paramObj_.active )
				{
					this.StopAllCoroutines();
					destroyEffect();
					nextEffect();
					new WaitForEndOfFrame();
				}
			}
			else
			{
				isShort_ = true;
				this.StopAllCoroutines();
				destroyEffect();
				effectCount_--;
				nextEffect();
				new WaitForEndOfFrame();
			}
		});

		// The state is reset just before the first reveal, so the tap handler and nextEffect start
		// from index 0 in long mode.
		visibleParam_	= false;
		isShort_		= false;
		effectCount_	= 0;
		startEffect();
	}
	
	//演出行---------------------------------------------------------
	/// <summary>
	/// 演出を開始させる
	/// </summary>
	/// <param name="amount"> 購入数 </param>
	/// <param name="credit"> 購入前クレジット </param>
	/// <param name="price"> 1箱単価 </param>
	public void	excute(string packId, int amount, int credit, int price, bool useItem = false)
	{
		MessageTableAccessor		messageTable	= Singleton<MessageTableAccessor>.Instance;
		BoosterPackTableAccessor	packTableAccessor	= Singleton<BoosterPackTableAccessor>.Instance;
		string				message			= string.Empty;
		
		//ガチポン
		if(useItem)
		{
			ItemsTableAccessor		itemTable		= Singleton<ItemsTableAccessor>.Instance;
			// Ticket purchases always use this fixed item id, so the shortage check, the
			// confirmation text and buyWithItem all refer to the same ticket.
			useItemId_			= "item07_0080011";
			string				useItemParamId	= itemTable.getParameterId(useItemId_);
			// The tickets needed are the price divided by 100, rounded up. For example, price 250
			// gives 2.5, so 3 tickets.
			useItemNum_			= Mathf.CeilToInt(price / 100f);
			int					currentAmount	= 0;

			// currentAmount stays 0 if the ticket is not in potionList_, for example before
			// Start's request has answered, and the check below then reports a shortage.
			foreach (ItemData itemData in potionList_)
			{
				if (itemData.itemId_ == useItemId_)
				{
					currentAmount = itemData.amount_;
					break;
				}
			}

			//ガチポン券が足りない
			if(currentAmount < useItemNum_)
			{
				message		= string.Format(
					messageTable.getMessage("BOOSTER_MSG_LACK_OF_TICKET"), 
					itemTable.getName(useItemId_),
					packTableAccessor.getPackName(packId), 
					itemTable.getName(useItemId_), useItemNum_);
				
				ServiceLocator<WindowController>.Instance.createMessageWindowCS(message,
				                                              true,
				                                              false,
				                                              true,
				(winResult) =>
				{
					// The buttons are re-enabled only when the player answers ok.
					if(WindowController.WindowResultId.ok == winResult.id)
					{
						boosterPack_.EnableButtonAll(true);
					}
				});
				return;
			}
			//確認メッセージ
			message		= string.Format(messageTable.getMessage("BOOSTER_MSG_CONFIMETION_TICKET"), 
			                    			itemTable.getName(useItemId_), 
			                                useItemNum_,
			                                packTableAccessor.getPackName(packId), 
			                                amount,
			                                itemTable.getName(useItemId_), 
			                                currentAmount,
			                                currentAmount - useItemNum_);
		}
		//ガチャ
		else
		{
			message		= string.Format(messageTable.getMessage("BOOSTER_MSG_CONFIMETION"), 
			                                 packTableAccessor.getPackName(packId), 
			                                 amount, credit, credit - price);
			// Zero marks a credit purchase for buyCallBack, which then updates credit instead of
			// ticket counts.
			useItemNum_	= 0;
		}
		
		//メッセージを流して、演出開始
		ServiceLocator<WindowController>.Instance.createMessageWindowBM(message,
		                                              true,
		                                              false,
		                                              true,
		(winResult) =>
		{
			//メッセージウィンドウ：いいえ
			if(WindowController.WindowResultId.ok != winResult.id)
			{
				boosterPack_.EnableButtonAll(true);
				return;
			}

			//メッセージウィンドウ：はい

			boosterPack_.EnableButtonAll(false);
			boosterPack_.setEnableCollider(true);
			boosterPack_.setColliderDelegate(null);
			// Kept so that buyCallBack can turn the server's post-purchase balance into a delta.
			prevCredit_			= credit;

			ServiceLocator<RpcQueue>.Instance.predicable(sender =>
			{
				WebApiClient client = (WebApiClient) sender;
				if(useItem)
				{
					// Either request's answer is delivered to buyCallBack, which tells the two
					// apart by useItemNum_.
					client.buyWithItem(packId, amount, useItemId_, buyCallBack);
				}
				else
				{
					client.buy(packId, amount, price, buyCallBack);
				}
			});
		});
	}
	
	/// <summary>
	/// キャラクターステータス作成
	/// </summary>
	/// <param name="table"> 購入時レスポンスのキャラクターのハッシュ</param>
	private void createCharacterStatus(Hashtable table)
	{
		SkillTableAccessor				skillTable		= Singleton<SkillTableAccessor>.Instance;
		SkillLevelTableAccessor			skillLvTable	= Singleton<SkillLevelTableAccessor>.Instance;
		CharacterTableAccessor			charaTable		= Singleton<CharacterTableAccessor>.Instance;
		CharacterLavelTableAccessor		charaLvTable	= Singleton<CharacterLavelTableAccessor>.Instance;
		CharacterGradeTableAccessor		charaGradeTable	= Singleton<CharacterGradeTableAccessor>.Instance;

		foreach (DictionaryEntry entry in table)
		{
			// The key string and the value hash are passed to CharacterStatus together with the
			// shared table accessors.
			CharacterStatus			status		= new CharacterStatus (entry.Key.ToString(), (Hashtable)entry.Value, 
			                                                               skillTable, skillLvTable, charaTable, 
			                                                               charaLvTable, charaGradeTable);
			statusList_.Add(status);
		}

		// Sorted by numeric Id in ascending order, so character prizes, numbered in response
		// order, map onto statuses in Id order. Each Id must parse as an int, or int.Parse throws.
		statusList_.Sort ((CharacterStatus x, CharacterStatus y) =>
		{
			return (int.Parse(x.Id) - int.Parse(y.Id));
		});
	}

	/// <summary>
	/// アイテムリスト作成
	/// </summary>
	/// <param name="item">    購入時レスポンスのアイテムのハッシュ</param>
	/// <param name="extra">  購入時レスポンスの追加アイテムのハッシュ</param>
	private void createItemList(Hashtable item, Hashtable extra)
	{
		// One counter is shared across both hashes, so character indices continue from regular
		// prizes into extra prizes. For example, two characters in items and one in extraItems get
		// indices 0, 1 and 2.
		int				charaCount		= 0;
		ItemsTableAccessor	itemTable		= Singleton<ItemsTableAccessor>.Instance;
		
		foreach (DictionaryEntry entry in item)
		{
			addItemData((Hashtable)entry.Value, itemsList_, ref charaCount);
		}
		
		foreach (DictionaryEntry entry in extra)
		{
			addItemData((Hashtable)entry.Value, extraItemsList_, ref charaCount);
		}
	}
	
	/// <summary>
	/// アイテムリストに登録
	/// </summary>
	/// <param name="datas">    アイテム類のハッシュ</param>
	/// <param name="addList">  登録するリスト</param>
	/// <param name="charaCount">  キャラクター数</param>
	private void addItemData(Hashtable datas, List<ItemData> addList, ref int charaCount)
	{
		ItemsTableAccessor itemTable = Singleton<ItemsTableAccessor>.Instance;
		// Only the first entry of each prize hash is read, because the loop breaks after one pass.
		// Its key is the item id and its value the amount, boxed as a double.
		foreach (DictionaryEntry entry in datas)
		{
			string			itemId			= entry.Key.ToString();
			// キャラクターの場合
			if(itemTable.getCategory(itemId) == "character")
			{
				addList.Add(new ItemData(
					itemId,
					(int)(double)entry.Value,
					charaCount));
				charaCount++;
			}
			// アイテムの場合
			else
			{
				addList.Add(new ItemData(
					itemId,
					(int)(double)entry.Value));
			}
			break;
		}
	}
	
	/// <summary>
	/// キャラクター数作成
	/// </summary>
	/// <param name="count"> キャラクター数</param>
	private void createCharacterCount(int count)
	{
		// The badge appears only when there is more than one regular prize. count is the 1-based
		// position passed in by the play methods.
		if(0 < count && 1 < itemsList_.Count)
		{
			GameObject countBadge = (GameObject) GameObject.Instantiate(charcterCountObj_);		//キャラクター数オブジェクト
			countBadge.GetComponentInChildren<BattleFixedString>().changeStr(count.ToString());
			// Parented to paramObj_ and hidden, so it appears together with the parameter panel
			// when waitParamEffect activates it recursively, and it is destroyed along with it.
			countBadge.transform.parent = paramObj_.transform;
			AdjustEffCountNum(countBadge);
			countBadge.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// エフェクト演出開始
	/// </summary>
	private void startEffect()
	{
		// The first regular prize always gets the long reveal. itemsList_ must not be empty, or
		// this index throws.
		ItemData itemData = itemsList_[0];
		if (itemData.characterIndex_ < 0)
		{
			playLongItemEffect(itemData);
		}
		else
		{
			playLongCharacterEffect(itemData);
		}

		// 結果一覧ウィンドウの作成
		if (1 < itemsList_.Count + extraItemsList_.Count)
		{
			createResultWindow();
		}
	}

	/// <summary>
	/// リストを進める
	/// </summary>
	private void nextEffect()
	{
		// effectCount_ indexes itemsList_ first and then extraItemsList_. With 3 regular prizes
		// and 1 extra, values 1 and 2 play short regular reveals, 3 plays extraItemsList_[0], and
		// 4 ends the sequence.
		++effectCount_;
		visibleParam_ = false;
		ServiceLocator<SoundPlayer>.Instance.seStopAll();
		
		if(itemsList_.Count <= effectCount_)
		{
			if((itemsList_.Count + extraItemsList_.Count) <= effectCount_)
			{
				// End of the sequence: the tap collider is disabled, cached assets are flushed,
				// the result window is closed if one was created, and the buttons are re-enabled.
				boosterPack_.setEnableCollider(false);
				ServiceLocator<AssetCache>.Instance.unloadFlush();
				if(resultWindow_ != null)
				{
					resultWindow_.closeWindow();
				}
				boosterPack_.EnableButtonAll(true);
			}
			else
			{
				ItemData itemData = extraItemsList_[effectCount_ - itemsList_.Count];
				if (itemData.characterIndex_ < 0)
				{
					playExtraItemEffect(itemData);
				}
				else
				{
					playExtraCharacterEffect(itemData);
				}
			}
			return;
		}
		
		ItemData item = itemsList_[effectCount_];
		
		if (item.characterIndex_ < 0)
		{
			playShortItemEffect(item);
		
		}
		else
		{
			playShortCharacterEffect(item);
		}
	}

	/// <summary>
	/// エフェクトオブジェクトを破棄
	/// </summary>
	private void destroyEffect()
	{
		//メインエフェクト
		if(null != mainEffect_)
		{
			// release runs before Destroy, so a pending portrait load is cancelled and its asset
			// unloaded right away. The guard in release keeps the later OnDestroy from repeating
			// this.
			boosterPackChara		cBoosterPack		= mainEffect_.GetComponent<boosterPackChara>();
			if(null != cBoosterPack)
			{
				cBoosterPack.release();
			}
			GameObject.Destroy(mainEffect_);
			mainEffect_		= null;
		}
		//上記以外
		if( null != rootEffect_) 
		{
			GameObject.Destroy(rootEffect_);
			rootEffect_		= null;
		}
		
		if( null != eventEffect_)
		{
			GameObject.Destroy(eventEffect_);
			eventEffect_		= null;
		}
		
		if( null != paramObj_)
		{
			GameObject.Destroy(paramObj_);
			paramObj_		= null;
		}
		
		mainEffect_		= null;
		rootEffect_		= null;
		eventEffect_		= null;
		paramObj_		= null;
 	}

	/// <summary>
	/// キャラクターエフェクト作成
	/// </summary>
	/// <param name="mainEffect">メインエフェクト</param>
	/// <param name="rootEffect">ルート(射出演出等)</param>
	/// <param name="eventEffect">イベント</param>
	/// <param name="itemData">ItemDataリストのデータ</param>
	private void createCharacterEffect(GameObject mainEffect, GameObject rootEffect, GameObject eventEffect, ItemData itemData)
	{
		//エフェクト作成
		mainEffect_		= (GameObject)GameObject.Instantiate(mainEffect);
		rootEffect_		= (GameObject)GameObject.Instantiate(rootEffect);
		eventEffect_	= (GameObject)GameObject.Instantiate(eventEffect);
		//キャラクター情報作成
		nowStatus_		= statusList_[itemData.characterIndex_];
		
		if (nowStatus_ == null)
		{
			Debug.LogError("Not Found Character.");
			return;
		}
		
		//パラメーター作成
		paramObj_			= (GameObject)GameObject.Instantiate(parameterObj_ );
		boosterPackChara		chara			= mainEffect_.GetComponent<boosterPackChara>();
		boosterPackParam		param			= paramObj_.GetComponent<boosterPackParam>();
		param.init(nowStatus_);
		// The portrait loads asynchronously. When it arrives, its texture is also applied to the
		// parameter panel's name object.
		chara.init(nowStatus_, () => 
			{
				param.name_g.renderer.material.mainTexture = chara.image_g.renderer.material.mainTexture;
			});
		// Effect number 2 adds the rare decoration under the parameter panel. The same number
		// chooses the root effect in playLongCharacterEffect and playShortCharacterEffect.
		if (prizeTable_.getEffectNumber(itemData.itemId_) == 2)
		{
			GameObject rareDecoration = (GameObject)GameObject.Instantiate(parameterDecorateRareObj_);
			//作成したパラメータ装飾に親オブジェクトを渡す
			rareDecoration.transform.parent = paramObj_.transform;
		}

		// The panel starts hidden, and waitParamEffect shows it once visibleParam_ is set.
		paramObj_.SetActiveRecursively(false);
		visibleParam_	= false;
	}

	/// <summary>
	/// 長演出キャラクター
	/// </summary>
	private void playLongCharacterEffect(ItemData itemData)
	{
		// getEffectNumber chooses the launch effect, so it must return 0, 1 or 2 to stay inside
		// the three-element array.
		createCharacterEffect(charaEffectLongObj_,
		                      rootEffectLongObj_[prizeTable_.getEffectNumber(itemData.itemId_)],
		                      eventEffectLongObj_,
		                      itemData);

		// The badge shows effectCount_ + 1, so the third regular prize shows 3.
		createCharacterCount(effectCount_ + 1);
		// Started by name so StopCoroutine and the StopAllCoroutines calls in the tap and skip
		// handlers can end it.
		StartCoroutine("waitLongCharacterEffect");
	}
	
	/// <summary>
	/// 短演出キャラクター
	/// </summary>
	private void playShortCharacterEffect(ItemData itemData)
	{
		createCharacterEffect(charaEffectShortObj_,
	                          rootEffectShortObj_[prizeTable_.getEffectNumber(itemData.itemId_)],
	                          eventEffectShortObj_,
		                      itemData);

		createCharacterCount(effectCount_ + 1);
		StartCoroutine ("waitShortCharacterEffect", 3f);
	}
	
	/// <summary>
	/// 追加演出キャラクター
	/// </summary>
	private void playExtraCharacterEffect(ItemData itemData)
	{
		createCharacterEffect (charaEffectAddObj_, rootEffectAddObj_, eventEffectAddObj_, itemData);
		// Extra characters use the single add-on root effect whatever their effect number, get no
		// count badge, and stay 5 seconds instead of 3.
		StartCoroutine ("waitShortCharacterEffect", 5f);
	}

	/// <summary>
	/// 長演出キャラクター用
	/// </summary>
	private IEnumerator waitLongCharacterEffect()
	{
		// Timeline: 4 s of long effect, then isShort_ flips so taps skip instead of shortening,
		// the panel appears 0.6 s later, and after 3 more seconds the next prize starts. That is
		// about 7 s in all without taps.
		yield return new WaitForSeconds (4f);

		isShort_ = true;
		visibleParam_ = true;
		StartCoroutine("waitParamEffect");
		
		yield return new WaitForSeconds (3f);

		// waitParamEffect is stopped in case it is still waiting, before destroyEffect removes its
		// paramObj_.
		StopCoroutine("waitParamEffect");
		destroyEffect ();
		nextEffect();
	}
	
	/// <summary>
	/// 短演出キャラクター用
	/// </summary>
	/// <param name="waitTime">待ち時間(追加演出時は待ち時間を増やす)</param>
	private IEnumerator waitShortCharacterEffect(float waitTime)
	{
		// visibleParam_ is set at once, so the panel appears 0.6 s into a short reveal.
		visibleParam_ = true;
		StartCoroutine("waitParamEffect");

		yield return new WaitForSeconds (waitTime);

		StopCoroutine("waitParamEffect");
		destroyEffect ();
		nextEffect();
	}

	/// <summary>
	/// パラメーター表示
	/// </summary>
	IEnumerator waitParamEffect()
	{
		// Checks every frame until a wait coroutine sets visibleParam_, then shows the panel after
		// 0.6 s. The callers stop this coroutine when they tear the effect down.
		while (!visibleParam_)
		{
			yield return null;
		}
		
		yield return new WaitForSeconds (0.6f);

		paramObj_.SetActiveRecursively (true);
	}

	//アイテム演出__________________________________________________
	/// <summary>
	/// エフェクト作成
	/// </summary>
	/// <param name="mainObj">メインエフェクト</param>
	/// <param name="rootObj">ルートエフェクト</param>
	/// <param name="eventObj">イベントエフェクト</param>
	/// <param name="itemdata">アイテムデータ</param>
	private void playItemEffect(GameObject mainObj, GameObject rootObj, GameObject eventObj, ItemData itemdata)
	{
		//エフェクト作成
		mainEffect_				= (GameObject)GameObject.Instantiate(mainObj);
		rootEffect_				= (GameObject)GameObject.Instantiate(rootObj);
		eventEffect_			= (GameObject)GameObject.Instantiate(eventObj);
		//エフェクト作成＆登録
		paramObj_				= (GameObject)GameObject.Instantiate(itemParameterObj_);

		// Item reveals use BoosterPackItem and BoosterPackItemParam instead of a character status,
		// so they never read statusList_.
		mainEffect_.GetComponent<BoosterPackItem>().setUp(itemdata.itemId_);
		paramObj_.GetComponent<BoosterPackItemParam>().setUp(itemdata.itemId_, itemdata.amount_);

		// The root effect's child camera is handed to FullScreenChanger; character reveals do not
		// do this.
		ServiceLocator<FullScreenChanger>.Instance.addFullScreenCamera(rootEffect_.GetComponentInChildren<Camera>());

		paramObj_.SetActiveRecursively(false);
	}

	/// <summary>
	/// 長演出アイテム
	/// </summary>
	/// <param name="itemdata">アイテムデータ</param>
	private void playLongItemEffect(ItemData itemdata)
	{
		// Items always use root effect 0 of each array; the prize table's effect number is only
		// read for characters.
		playItemEffect(
			itemEffectLongObj_,
			rootEffectLongObj_[0],
			eventEffectLongObj_,
			itemdata);

		createCharacterCount(effectCount_ + 1);
		StartCoroutine("waitLongItemEffect");
	}
	/// <summary>
	/// 短演出アイテム
	/// </summary>
	/// <param name="itemdata">アイテムデータ</param>
	private void playShortItemEffect(ItemData itemdata)
	{
		playItemEffect(
			itemEffectShortObj_,
			rootEffectShortObj_[0],
			eventEffectShortObj_,
			itemdata);
		
		createCharacterCount(effectCount_ + 1);
		StartCoroutine("waitShortItemEffect");
	}

	/// <summary>
	/// 追加演出アイテム
	/// </summary>
	/// <param name="itemdata">アイテムデータ</param>
	private void playExtraItemEffect(ItemData itemdata)
	{
		playItemEffect(
			itemEffectAddObj_,
			rootEffectItemAddObj_,
			eventEffectAddObj_,
			itemdata);
		// Extra items use the same 3-second short wait as regular short items, while extra
		// characters get 5.
		StartCoroutine("waitShortItemEffect");
	}

	/// <summary>
	/// 長演出アイテム用
	/// </summary>
	private	IEnumerator waitLongItemEffect()
	{
		// Same 4 s + 3 s timeline as waitLongCharacterEffect, including the switch of isShort_
		// that changes how taps behave.
		yield return new WaitForSeconds (4f);

		isShort_			= true;
		visibleParam_		= true;
		StartCoroutine("waitParamEffect");
		
		yield return new WaitForSeconds (3f);
		
		StopCoroutine("waitParamEffect");
		destroyEffect ();
		nextEffect ();
	}
	
	/// <summary>
	/// 短演出アイテム用
	/// </summary>
	private	IEnumerator waitShortItemEffect()
	{
		visibleParam_	= true;
		StartCoroutine("waitParamEffect");
		
		yield return new WaitForSeconds (3f);
		
		StopCoroutine("waitParamEffect");
		destroyEffect ();
		nextEffect ();
	}
	
	//_______________________________________________________________
	
	/// <summary>
	/// アイテムリストデータ
	/// </summary>
	public class ItemData
	{
		public string itemId_;
		public int    amount_;
		/// <summary>
		/// -1 for items, otherwise an index into statusList_ for characters.
		/// </summary>
		public int	  characterIndex_;
		
		/// <summary>
		/// キャラ登録
		/// </summary>
		public ItemData(string id, int amount, int characterIndex)
		{
			this.itemId_			= id;
			this.amount_ 			= amount;
			this.characterIndex_	= characterIndex;
		}
		
		/// <summary>
		/// アイテム登録
		/// </summary>
		public ItemData(string id, int amount)
		{
			this.itemId_			= id;
			this.amount_	= amount;
			this.characterIndex_	= -1;
		}
	}

	/// <summary>
	/// ガチポンの結果ウィンドウを作成
	/// </summary>
	public void createResultWindow()
	{

		var arg = new Hashtable();
		// Regular prizes come first and extras after, the same order nextEffect walks through.
		var itemAndchara = new List<ItemData>(itemsList_);
		itemAndchara.AddRange(extraItemsList_);
		arg.Add("prizes", itemAndchara);
		arg.Add("characters", statusList_);

		resultWindow_ = ServiceLocator<WindowController>.Instance.create(
			"BoosterResultItemWindow"
			, "prize"
			, arg
			, true
			, false
			, true
			, null
		).GetComponent<BoosterPackResultWindow>();

		GlobalCamera winCamera = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject;
		// The window camera's mask color and mask hit detection are switched off while the reveals
		// keep playing.
		winCamera.GetComponentInChildren<WindowMaskColor>().off();
		winCamera.GetComponentInChildren<WindowMaskPanel>().hitOff();

		// Skip ends the whole sequence at once: it stops the reveal timers, destroys the current
		// effect and does the same cleanup as the end of nextEffect, but without calling
		// closeWindow. resultWindow_ is cleared afterwards.
		resultWindow_.setSkipFunc(()=>{
			ServiceLocator<SoundPlayer>.Instance.seStopAll();
			ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
			this.StopAllCoroutines();
			destroyEffect();
			
			boosterPack_.setEnableCollider(false);
			boosterPack_.setColliderDelegate(null);
			ServiceLocator<AssetCache>.Instance.unloadFlush();
			boosterPack_.EnableButtonAll(true);

			resultWindow_ = null;
		});
	}


	/// <summary>
	/// キャラクター数位置調整
	/// </summary>
	private void AdjustEffCountNum(GameObject countObject)
	{
		// 1.7777778 is 16:9. Narrower screens move the badge left in proportion and pin its y at
		// -20: 1024x768 gives a gap of about 0.444 and moves x by about 102. At 16:9 or wider,
		// nothing changes.
		float aspectGap = 1.7777778f - (float)Screen.width / (float)Screen.height;
		if( 0 < aspectGap)
		{
			Vector3		position		= countObject.transform.localPosition;
			position.x				-= aspectGap * 230;
			position.y				= -20;
			countObject.transform.localPosition	= position;
		}
	}
}
