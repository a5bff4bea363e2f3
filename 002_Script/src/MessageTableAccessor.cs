/*
 * Maps message keys to localized strings across many JSON tables, choosing the table by key prefix
 * and the text by language column. The constructor loads every table through setup and then
 * registers a MessageTableAccessorCallback with the MessageTableProxy singleton, so code holding
 * only the proxy can reach this accessor's getMessage. setup pairs tableFileNames_g and
 * tablePrefixNames_g by index into tableCollection_. getMessage and the indexer pick a table with
 * getTable, and MssageTable.getMessage reads the row's column for the configured language, falling
 * back to the "tw" column. Failed lookups return an empty string rather than null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
///	メッセージテーブル
/// </summary>
public class MessageTableAccessor
{
    /// <summary>
    /// Adapter handed to MessageTableProxy; it holds one accessor and forwards each key to that
    /// accessor's getMessage.
    /// </summary>
    private class MessageTableAccessorCallback : MessageTableProxy.IMessageTableCallback
    {
        private MessageTableAccessor msgTbl_ = null;
        
        public MessageTableAccessorCallback( MessageTableAccessor msgTbl )
        {
            msgTbl_ = msgTbl;
        }

        public string getMessage( string key )
        {
            return msgTbl_.getMessage( key );
        }
    }

    //	メッセージテーブル
    private class MssageTable : TableAccessorCore
    {
        //	メッセージを国別で切り替えるためのKeyのprefix
        private string keyName_ = "jp";
        private string fallbackKeyName_ = "tw";

        //	初期化
        public MssageTable( string filename )
        {
            // The language column is set after reset, from Configs lowercased, so a setting of
            // "JP" selects the "jp" column and the "jp" initializer never survives construction.
            reset( filename, "message" );
            keyName_ = ServiceLocator< Configs>.Instance.Language.ToLower();
        }

        //	keyからメッセージを得る
        public string getMessage( string key )
        {
            // A null row ends the lookup with an empty string and no log; only a row lacking text
            // in both language columns is logged as an error.
            Hashtable messageHash = get( key );
            if ( messageHash == null )
            {
                return string.Empty;
            }
            // The Hashtable indexer yields null for a missing column and the cast keeps it null,
            // so null and "" both count as missing; with language "en" and a row holding only "jp"
            // and "tw", the "tw" text is returned.
            string msg = (string)messageHash[ keyName_ ];
            
            if ( string.IsNullOrEmpty( msg ) )
            {
                //	なぜか has が true を返すときがある( 参照しなくても)
                msg = (string)messageHash[ fallbackKeyName_ ];
                if ( string.IsNullOrEmpty( msg ) )
                {
                    Debug.LogError( "this Message no this Key  = " + key );
                    return string.Empty;
                }
            }
            return msg;
        }
    }
    
    //	リソースファイル名リスト
    private static readonly string[] tableFileNames_g = new [] {
        "spMessage.json",						//    0
        "systemMessage.json",                   //    1
        "errorMessage.json",					//    2
        "shopMessage.json",						//    3
        "inventoryMessage.json",				//    4
        "deckMessage.json",						//    5
        "politicMessage.json",					//    6
        "countryMessage.json",                  //    7            
        "countryMessage.json",                  //    8            
        "countryMessage.json",                  //    9            
        "countryMessage.json",                  //   10            
        "countryMessage.json",                  //   11            
        "chatCountryMessage.json",              //   12            
        "voiceActorMessage.json",               //   13           
        "mypageMessage.json",					//   14             
        "trophyMessage.json",					//   15             
        "normRewardMessage.json",				//   16             
        "monsterMessage.json",					//   17             
        "item01Message.json",					//   18             
        "item03Message.json",					//   19             
        "item04Message.json",					//   20             
        "item05Message.json",					//   21             
        "item07Message.json",					//   22             
        "item08Message.json",					//   23             
        "item09Message.json",					//   24             
        "item10Message.json",					//   25             
        "item11Message.json",					//   26             
        "item12Message.json",					//   27             
        "item13Message.json",					//   28             
        "item14Message.json",					//   29             
        "item15Message.json",					//   30             
        "item16Message.json",					//   31             
        "questSelectMessage.json",				//   32             
        "quest_1_indexMessage.json",			//   33             
        "quest_2_indexMessage.json",			//   34             
        "quest_3_indexMessage.json",			//   35             
        "quest_4_indexMessage.json",			//   36             
        "quest_5_indexMessage.json",			//   37             
        "quest_6_indexMessage.json",			//   38             
        "questMessage.json",					//   39             
        "skillMessage.json",					//   40             
        "equipSkillMessage.json",				//   41             
        "jewelSeriesMessage.json",				//   42             
        "artifactSeriesMessage.json",			//   43        
        "friendMessage.json",					//   44        
        "turfWarMessage.json",                  //   45        
        "vsSettingMessage.json",                //   46        
        "boardMessage.json",                    //   47        
        "botMessage.json",                      //   48        
        "onikujiMessage.json",                  //   49        
        "commonEffectMessage.json",             //   50        
        "rankingMessage.json",                  //   51        
        "characterMessage.json",                //   52        
        "characterMessage.json",                //   53        
        "strategyMessage.json",                 //   54        
        "battleViewerMessage.json",             //   55       
        "raidBossMessage.json",                 //   56       
        "mightOfNationMessage.json",            //   57       
        "booster_packs_message.json",			//   58       
        "shopItemMessage.json",		            //   59       
        "countryRankMessage.json",              //   60      
        "vsBattleRankBonusMessage.json",        //   61      
        "national_power_goalMessage.json",      //   62      
        "rankingMessage.json",                  //   63      
        "siegeBriefMessage.json",               //   64      
        "nationalShopItemMessage.json",         //   65      
        "enlargeCharacterLimitMessage.json",    //   66      
        "tipsMessage.json",                     //   67      
        "loginMessage.json",                    //   68      
        "loginNoticeMenuMessage.json",          //   69      
        "strategyLogMessage.json",              //   70      
        "navigatorChangeMessage.json",			//   71      
        "navigatorMessage.json",				//   72
        "potionMessage.json",                    //   73
        "lessonMessage.json",//	74
        "lessonMissionMessage.json",//	75

		"kokugiMessage.json",							// 76
		"kokugiEffectMessage.json",
		"reincarSkillMessage.json",
	};

    //	リソースファイル名Prefix
    private static readonly string[] tablePrefixNames_g = new [] {
        "SP_MSG_",				    //    0 
        "SYSTEM_",                  //    1
        "ERROR_",				    //    2
        "SHOP_MSG_",			    //    3
        "INVENTORY_",			    //    4
        "DECK_",				    //    5
        "POLITIC_",				    //    6
        "COUNTRY_",                 //    7            
        "OLDCOUNTRY_",              //    8            
        "NEWCOUNTRY_",              //    9            
        "DOUBLECOUNTRY_",           //   10            
        "SHORTCOUNTRY_",            //   11            
        "CHATROOM_",                //   12            
        "VOICE_ACTOR_",             //   13        
        "MYPAGE_",				    //   14        
        "PLAYRECORD_MSG_",		    //   15        
        "NORMREWARD_MSG_",		    //   16        
        "MONSTER_MSG_",			    //   17        
        "ITEM_MSG_01_",			    //   18        
        "ITEM_MSG_03_",			    //   19        
        "ITEM_MSG_04_",			    //   20        
        "ITEM_MSG_05_",			    //   21        
        "ITEM_MSG_07_",			    //   22        
        "ITEM_MSG_08_",			    //   23        
        "ITEM_MSG_09_",			    //   24        
        "ITEM_MSG_10_",			    //   25        
        "ITEM_MSG_11_",			    //   26        
        "ITEM_MSG_12_",			    //   27        
        "ITEM_MSG_13_",			    //   28        
        "ITEM_MSG_14_",			    //   29        
        "ITEM_MSG_15_",			    //   30        
        "ITEM_MSG_16_",			    //   31        
        "QUEST_SELECT_",		    //   32        
        "QUEST_1_",				    //   33        
        "QUEST_2_",				    //   34        
        "QUEST_3_",				    //   35        
        "QUEST_4_",				    //   36        
        "QUEST_5_",				    //   37        
        "QUEST_6_",				    //   38        
        "QUEST_MSG_",			    //   39        
        "SKILL_MSG_",			    //   40        
        "ESKILL_MSG_",			    //   41        
        "SERIES_MSG_08_",		    //   42        
        "SERIES_MSG_09_",		    //   43        
        "FRIEND_MSG_",			    //   44        
        "TURFWAR_MSG_",             //   45        
        "VS_MSG_",                  //   46        
        "BOARD_MSG_",               //   47        
        "BOT_MSG_",                 //   48        
        "ONIKUJI_MSG_",             //   49        
        "COMMON_EFFECT_MSG_",       //   50        
        "RANKING_MSG_",             //   51        
        "EXPANSION_MSG_",           //   52        
        "DOMINUS_MSG_",             //   53            
        "STRATEGY_MSG_",            //   54        
        "BATTLE_VIEWER_MSG_",       //   55       
        "RAIDBOSS_MSG_",            //   56       
        "MIGHTOFNATION_MSG_",       //   57       
        "BOOSTER_MSG_",				//   58       
        "SHOP_ITEM_MSG_",		    //   59       
        "COUNTRYRANK_MSG_",         //   60      
        "VSBATTLERANKBONUS_",       //   61      
        "NATIONAL_POWER_GOAL_MSG_", //   62      
        "RANKING_HTML_MSG_",        //   63      
        "SIEGE_MSG_",               //   64      
        "NATIONAL_ITEM_MSG_",       //   65      
        "ENLARGE_MSG_",             //   66      
        "TIPS_MSG_",                //   67      
        "LOGIN_MSG_",               //   68      
        "LOGIN_NOTICE_MENU_",       //   69      
        "STRATEGYLOG_MSG_",         //   70      
        "NAVIGATORCHANGE_MSG_",		//   71      
        "NAVI_MSG_",				//   72
        "POTION_MSG_",              //   73
        "LESSON_MSG_",//	74
        "LESSONMISSION_MSG_",//	75

		"KOKUGI_MSG_",							//	76
		"KOKUGI_EFFECT_MSG_", 
		"REINCARSKILL_MSG_",
		};

    //	全テーブル
    private Dictionary<string, MssageTable> tableCollection_ = new Dictionary<string, MssageTable>();

    //	コンストラクタ
    public MessageTableAccessor()
    {
        // Tables are loaded before the callback is registered, so a lookup arriving through the
        // proxy finds tableCollection_ already filled.
        setup();
        
        // The adapter is bound to this instance, so lookups through the proxy use this accessor's
        // tables.
        Singleton<MessageTableProxy>.Instance.setMessageTableCallback(
                new MessageTableAccessorCallback(this)
            );
    }
    
    //	全テーブル初期化
    //	ゲーム起動時に一回呼び出す
    public void setup()
    {
        // Clearing first lets setup run again without Dictionary.Add throwing on prefixes that are
        // already present.
        tableCollection_.Clear();
        // The loop runs over the file array and indexes the prefix array with the same idx, so the
        // prefix list must be at least as long and in the same order; index 0 pairs
        // "spMessage.json" with "SP_MSG_". A file may sit under several prefixes, as
        // "countryMessage.json" does for COUNTRY_, OLDCOUNTRY_, NEWCOUNTRY_, DOUBLECOUNTRY_ and
        // SHORTCOUNTRY_, and each gets its own MssageTable, loaded separately.
        for ( int idx = 0; idx < tableFileNames_g.Length; ++idx )
        {
            // Dictionary.Add throws on a repeated key, so every prefix must be unique.
            tableCollection_.Add( tablePrefixNames_g[ idx ], new MssageTable( tableFileNames_g[ idx ] ) );
        }
    }


    /// <summary>
    /// 	メッセージを得る
    ///		Keyに対応するメッセージを返す
    /// </summary>
    /// <returns>メッセージ文字列</returns>
    /// <param name="key">Key.</param>
    public string getMessage( string key )
    {
        // For "SHOP_MSG_ERROR_LACK_OF_COSTS" the SHOP_MSG_ prefix selects the shopMessage.json
        // table, which then returns the text for the configured language.
        MssageTable	msgTable = getTable( key );
        if( msgTable == null )
        {
            // Debug.Break pauses play mode in the editor so that an unmapped key gets noticed; the
            // caller still receives an empty string.
            Debug.Log( "key not found:" + key );
            Debug.Break();
            return string.Empty;
        }
        return msgTable.getMessage( key );
    }
    
    /// <summary>
    ///		Keyに対応するメッセージを返す
    /// </summary>
    /// <param name="key">Key.</param>
    /// <returns>メッセージ文字列.</returns>
    public string this[ string key ]
    {
        get
        {
            return getMessage( key ); 
        }
    }

	//	----------------------------------------------------------------
    /// <summary>
    ///		Keyに対応するテーブルを返す
    /// </summary>
    /// <param name="key">Key.</param>
    private MssageTable getTable( string key )
    {
        // The first match in array order wins, so a prefix that begins with another listed prefix
        // would have to come before it; with the current list "SHOP_ITEM_MSG_X" matches only
        // SHOP_ITEM_MSG_, since it does not start with "SHOP_MSG_".
        foreach ( string keyName in tablePrefixNames_g )
        {
            if ( key.StartsWith( keyName ) )
            {
                return tableCollection_[ keyName ];
            }
        }
        // No prefix matched; getMessage turns this into a log, a break and an empty string.
        return null;
    }

    /// <summary>
    ///		データを返す
    /// </summary>
    /// <param name="key">Key.</param>
    private Hashtable get( string key )
    {
        // Returns the raw row Hashtable for the key from the table its prefix selects, which holds
        // every language column rather than one text.
        MssageTable	msgTable = getTable( key );
        return msgTable.get( key );
    }    
}
