/*
 * Loads the data for one battle and answers the battle scene's questions about it.
 * tellBattleProccess picks a source: a feed cached for skip-replay, a local debug file, or a
 * server request chosen by the current BattleCategory or by a debug mode. Server requests run
 * through the RpcQueue with callbacks. Each path ends in setParametersFromHash, which stores the
 * raw feed and fills the shared log, information, process, result and giganticResult objects, and
 * then calls trigger.callback. The getters below only read those objects, so they are meaningful
 * only after the callback has fired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class BattleLogManager
{
	/// <summary>
	/// Always returns true. The parsed data arrives later through trigger.callback, which may fire
	/// after this method returns. The skip-replay flag is cleared right after its cached feed is
	/// used, so the next call goes back to the file or server source. Replay mode is switched on
	/// only on that path.
	/// </summary>
	public virtual bool tellBattleProccess( BattleTrigger trigger )
	{
		BattleEnvironment battleEnv = ObjFinder<BattleEnvironment>.FindComponent( "BattleEnvironment" );
		vsSettingCache cache = Singleton<vsSettingCache>.Instance;
		if ( cache.IsSkipBattleReplay ) {
			getParametersFromVsCache( trigger );
			cache.IsSkipBattleReplay = false;
			Singleton<BattleReplayData>.Instance.setReplayMode( this );
		} else if( battleEnv.dataFromFile ) {
			getParametersFromFile( trigger );
		} else {
			getParametersFromServer( trigger );
		}
		return true;
	}

	/// <summary>
	/// Returns the category copied into log by setParametersFromHash, not the live BattleCategory
	/// singleton that nowHPBattle reads.
	/// </summary>
	public BattleCategory.Category getBattleCategory()
	{
		return log.category;
	}

	public int getGrade( int target, int order )
	{
		return information.getGrade( target, order );
	}

	public string getMonsterId()
	{
		return information.getMonsterId();
	}

	public string getAttributeInitial( int target, int order )
	{
		return information.getAttributeInitial( target, order );
	}

	public string getMonsterAttributeInitial()
	{
		return information.getMonsterAttributeInitial();
	}

	/// <summary>
	/// A target of 0 selects information.attacker, and any other value selects the defender. An
	/// order past the end of the list returns false instead of indexing.
	/// </summary>
	public bool isValidateCharacter( int target, int order )
	{
		if ( target == 0 ) {
			if ( order >= information.attacker.characters.Count ) {
				return false;
			}
			return information.attacker.characters[order].isValidate();
		} else {
			if ( order >= information.defender.characters.Count ) {
				return false; 
			}
			return information.defender.characters[order].isValidate();
		}
	}

	/// <summary>
	/// Both the range check and the validity check come first through isValidateCharacter. The
	/// result is true only when grade is above 10: a grade of 11 returns true and a grade of 10
	/// returns false.
	/// </summary>
	public bool isReincarnationCharacter( int target, int order )
	{
		bool ret = false;
		if ( isValidateCharacter( target, order ) ) {
			if ( target == 0 ) {
				ret = ( information.attacker.characters[ order ].grade > 10 ) ? true : false;
			} else {
				ret = ( information.defender.characters[ order ].grade > 10 ) ? true : false;
			}
		}
		return ret;
	}

	/// <summary>
	/// A missing friend, which getFriend returns as null when order is out of range, gives false.
	/// </summary>
	public bool isReincarnationFriend( int order )
	{
		Information.Friend friend = getFriend( order );
		bool ret = false;
		if ( friend != null ) {
			ret = ( friend.grade > 10 ) ? true : false;
		}
		return ret;
	}

	public string getTroop( int target, int order )
	{
		if ( target == 0 ) {
			return information.attacker.getTroopClass( order );
		} else {
			return information.defender.getTroopClass( order );
		}
	}

	/// <summary>
	/// For the non-zero side of a bot battle, defenderName is used as a key into
	/// MessageTableAccessor. Otherwise the stored name is returned as is.
	/// </summary>
	public string getPlayerName( int target )
	{
		if ( target == 0 ) {
			return log.attackerName;
		} else {
			if ( log.isBot ) {
				return Singleton<MessageTableAccessor>.Instance.getMessage( log.defenderName );
			} else {
				return log.defenderName;
			}
		} 
	}

	public string getPlayerCountry( int target )
	{
		if ( target == 0 ) {
			return information.attacker.country;
		} else {
			return information.defender.country;
		} 
	} 

	public int getPlayerLevel( int target )
	{
		if ( target == 0 ) {
			return information.attacker.level;
		} else {
			return information.defender.level;
		}
	}

	public string getPlayerAttribute( int target )
	{
		if ( target == 0 ) {
			return information.attacker.attribute;
		} else {
			return information.defender.attribute;
		}
	}

	/// <summary>
	/// Returns "none" when the character index is out of range, the skill index is out of range, or
	/// the skill is not visible. Otherwise it returns the skill id. Side 0 and the other side
	/// follow the same three checks.
	/// </summary>
	public string getInitSkillName( int target, int order, int skillOrder )
	{
		if ( target == 0 ) {
			if ( order >= information.attacker.characters.Count ) {
				return "none";
			}
			if ( skillOrder >= information.attacker.characters[ order ].skills.Count ) {
				return "none";
			}
			if ( information.attacker.characters[ order ].skills[ skillOrder ].visible == false ) {
				return "none";
			}
			return information.attacker.characters[ order ].skills[ skillOrder ].id;
		} else {
			if ( order >= information.defender.characters.Count ) {
				return "none";
			}
			if ( skillOrder >= information.defender.characters[ order ].skills.Count ) {
				return "none";
			}
			if ( information.defender.characters[ order ].skills[ skillOrder ].visible == false ) {
				return "none";
			}
			return information.defender.characters[ order ].skills[ skillOrder ].id;
		}
	}

	public int getSkillAndTacticsVoiceNum( BattleLogManager.Target target, int order )
	{
		return process.getSkillAndTacticsVoiceNum( target, order );
	}

	public bool isSeparateRound( int roundId )
	{
		return process.isSeparateRound( roundId );
	}

	/// <summary>
	/// Walks defender.monster.monster.coefDef and returns 1.0f as soon as any link in that chain is
	/// null. Only when the whole chain exists is the coefficient for attribName looked up.
	/// </summary>
	public float getAttributeBonusValue( string attribName )
	{
		if ( information.defender.monster == null ) {
			return 1.0f;
		}
		if ( information.defender.monster.monster == null ) {
			return 1.0f;
		}
		if ( information.defender.monster.monster.coefDef == null ) {
			return 1.0f;
		}
		return information.defender.monster.monster.coefDef.getCoef( attribName );
	}

	public Information.Friend getFriend( int order )
	{
		if ( order >= information.friends.Count ) {
			return null;
		}
		return information.friends[ order ];
	}

	/// <summary>
	/// Unlike the int-based getters, this one takes the Target enum. An out-of-range order returns
	/// a new default Bonus, so callers never receive null from here.
	/// </summary>
	public Information.Base.Bonus getBonus( Target target, int order )
	{
		if ( target == Target.Attacker ) {
			if ( order >= information.attacker.characters.Count ) {
				return new Information.Base.Bonus();
			}
			return information.attacker.characters[ order ].bonus;
		} else {
			if ( order >= information.defender.characters.Count ) {
				return new Information.Base.Bonus();
			}
			return information.defender.characters[ order ].bonus;
		}
	}

	/// <summary>
	/// Checks Valid before reading Instance, so it returns false without touching the quest cache
	/// when that singleton is not valid.
	/// </summary>
	public bool nowQuest()
	{
		if ( Singleton<QuestDataCache>.Valid && Singleton<QuestDataCache>.Instance.IsPlaying ) return true; else return false;
	}

	/// <summary>
	/// Every category except VS, Tenkawakeme and Replay counts as an HP battle. A category added
	/// later is therefore treated as an HP battle unless it is listed here.
	/// </summary>
	public bool nowHPBattle()
	{
		BattleCategory.Category category = Singleton<BattleCategory>.Instance.category;
		if ( category == BattleCategory.Category.VS || category == BattleCategory.Category.Tenkawakeme || category == BattleCategory.Category.Replay ) {
			return false;
		} else {
			return true;
		}
	}

	public bool isWarning()
	{
		return bWarning;
	}

	public HPResult getHPResult()
	{
		return process.getHPResult();
	}

	public int getCurSiegeId()
	{
		return information.battle.getCurSiegeId();
	}

	/// <summary>
	/// In the Strategy category, target is ignored and the commandResult built by
	/// setParametersFromHash is returned for both sides.
	/// </summary>
	public ConsumptionResources getConsumptionResources( Target target )
	{
		if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Strategy ) {
			return result.commandResult;
		} else {
			if ( target == Target.Attacker ) {
				return information.attacker.resources;
			} else {
				return information.defender.resources;
			}
		}
	}

	public int getGiganticChainNum()
	{
		return giganticResult.chain;
	}

	/// <summary>
	/// Only the first chainId entry is checked. Any value other than "none" counts as a chain
	/// bonus.
	/// </summary>
	public bool isChainBonus()
	{
		if ( result.addition.chainId[ 0 ] != "none" ) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads executeBattleData.txt relative to the working directory. The first line names the data
	/// kind, and the rest of the file is a JSON feed. Only "gigantic" is recognised. For any other
	/// first line the method returns without parsing and without calling the trigger. The category
	/// and bBossBattle are set before parsing because setParametersFromHash reads both.
	/// </summary>
	protected void getParametersFromFile( BattleTrigger trigger )
	{
		Dictionary<string, DebugPF> commands = new Dictionary<string, DebugPF>{{ "gigantic", new DebugPF( BattleCategory.Category.Gigantic, true ) }};

		StreamReader sr = new StreamReader( "executeBattleData.txt" );
		string dataKind = sr.ReadLine();
		if ( commands.ContainsKey( dataKind ) == false ) {
			return;
		}

		DebugPF debugParam = commands[ dataKind ];
		Singleton<BattleCategory>.Instance.category = debugParam.category;
		bBossBattle = debugParam.isBoss;

		string feedStr = sr.ReadToEnd();
		Hashtable feed = ( Hashtable )MiniJSON.JsonDecode( feedStr );
		setParametersFromHash( feed );
		trigger.callback();
		sr.Close();
	}

	/// <summary>
	/// Turns BattleEnvironment.debugBattleMode into a category plus one of two flags. Boss-type
	/// modes take the quest-encounter route and VS-type modes take the executeBattle route. Both
	/// routes use deck index 0 for each side.
	/// </summary>
	protected void getParameterFromServerForDebug( BattleTrigger trigger )
	{
		Hashtable deckIndex = new Hashtable{{ "attacker", 0 }, { "defender", 0 }};
		bool isBoss = false;
		bool isVsBattle = false;
		BattleEnvironment battleEnv = ObjFinder<BattleEnvironment>.FindComponent( "BattleEnvironment" );

		if ( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.OutBreak ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.OutBreak;
			isBoss = true;
		} else if( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.Gigantic ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Gigantic;
			isBoss = true;
		} else if ( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.Boss ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Boss;
			isBoss = true;
		} else if ( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.Siege ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Siege;
			isVsBattle = true;
		} else if ( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.VS ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.VS;
			isVsBattle = true;
		} else if ( battleEnv.debugBattleMode == BattleEnvironment.DebugBattleMode.Strategy ) {
			Singleton<BattleCategory>.Instance.category = BattleCategory.Category.Strategy;
			isVsBattle = true;
		}

		// With useFullDebug, a locally built feed from BattleFullTest is parsed synchronously.
		// Gigantic is the exception and still goes through the real Gigantic request path.
		if ( battleEnv.useFullDebug ) {
			Hashtable feed;
			UnityEngine.Debug.Log("__FULL DEBUG__");
			if ( Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic ) {
				setParameter_as_Gigantic( trigger, deckIndex );
				return;	
			}
			feed = new BattleFullTest().createFeed( false );
			bBossBattle = isBoss;
			setParametersFromHash( feed );
			trigger.callback();
			return;
		}
		// For a mode that sets neither flag, neither request below is sent and the trigger is not
		// called.
		if ( isVsBattle ) {
			BattleDebug.Log("------OX Battle Test Mode-------");
			// Sends executeBattle against the bot id from the BattleDebugBotInfo scene object. A
			// null result is passed through to setParametersFromHash unchanged.
			ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
				BattleApiClient client = new BattleApiClient();
				BattleDebugBotInfo debugBotInfo = ObjFinder<BattleDebugBotInfo>.FindComponent( "BattleDebugBotInfo" );
				string botId = debugBotInfo.botId.ToString();
				client.executeBattle( sender as WebApiClient, deckIndex, botId, "none", false, true, delegate( object result ) {
					Hashtable feed;
					if ( result == null ) {
						feed = null;
					} else {
						feed = (Hashtable)result;
					}
					setParametersFromHash( feed );
					trigger.callback();
				});
			});
		} else if ( isBoss ) {	//デバッグ実バトル
			BattleDebug.Log("------HP Battle Mode-------");
			Hashtable info = new Hashtable();
			Hashtable debug = new Hashtable();

			//デバッグ用クエスト設定
			GameObject debugInfo = GameObject.Find( "BattleDebugBossInfo" );
			if ( debugInfo != null ) {
				BattleDebugBossInfo bossInfo = debugInfo.GetComponent<BattleDebugBossInfo>();
				debug = bossInfo.create();
				info["monsterId"] = bossInfo.getMonsterId();
			}
			info["debug"] = debug;

			//★テスト用クエストバトルに★
			ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
				BattleApiClient client = new BattleApiClient();
				client.debugCreateQuestEncount( sender as WebApiClient, info,
					delegate( object result ) {
						Hashtable qr = result as Hashtable;
						client.executeBattleQuest( sender as WebApiClient, deckIndex, "story", HashAccessFuncs.getInt( qr, "encountId" ),
							delegate( object QResult ) {
								Hashtable feed;
								if ( QResult == null ) {
									feed = null;
								} else {
									feed = (Hashtable)QResult;
								}
								BattleDebug.Log("Quest Data Well done !");
								bBossBattle = true;
								setParametersFromHash( feed );
								trigger.callback();
							});
				});
			});
		}
	}

	/// <summary>
	/// Any debugBattleMode other than WebServer goes to the debug path. Otherwise the side-0 deck
	/// comes from vsSettingCache.UseDeckNumber, and a handler is chosen by the current category.
	/// Tenkawakeme shares the VS handler. Categories not in the table fall back to the quest
	/// handler while a quest is playing. If no quest is playing, only a warning is logged and the
	/// trigger is not called.
	/// </summary>
	protected void getParametersFromServer( BattleTrigger trigger )
	{
		BattleEnvironment battleEnv = ObjFinder<BattleEnvironment>.FindComponent( "BattleEnvironment" );
		if ( battleEnv.debugBattleMode != BattleEnvironment.DebugBattleMode.WebServer) {
			getParameterFromServerForDebug( trigger );
			return;
		}

		Hashtable deckIndex = new Hashtable{{ "attacker", Singleton<vsSettingCache>.Instance.UseDeckNumber }, { "defender", 0 }};
		Dictionary<BattleCategory.Category, BattleParameterSettingFunc> funcs = new Dictionary<BattleCategory.Category, BattleParameterSettingFunc>() {
			{ BattleCategory.Category.Akirasetsu, new BattleParameterSettingFunc( setParameter_as_Akirasetsu ) },
			{ BattleCategory.Category.Gigantic, new BattleParameterSettingFunc( setParameter_as_Gigantic ) },
			{ BattleCategory.Category.Replay, new BattleParameterSettingFunc( setParameter_as_Replay ) },
			{ BattleCategory.Category.OutBreak, new BattleParameterSettingFunc( setParameter_as_OutBreak ) },
			{ BattleCategory.Category.VS, new BattleParameterSettingFunc( setParameter_as_VS ) },
			{ BattleCategory.Category.Tenkawakeme, new BattleParameterSettingFunc( setParameter_as_VS ) },
			{ BattleCategory.Category.Siege, new BattleParameterSettingFunc( setParameter_as_Siege ) },
			{ BattleCategory.Category.Strategy, new BattleParameterSettingFunc( setParameter_as_Strategy ) }
		};

		if ( funcs.ContainsKey( Singleton<BattleCategory>.Instance.category ) ) {
			BattleParameterSettingFunc func = funcs[ Singleton<BattleCategory>.Instance.category ];
			func( trigger, deckIndex );
			return;
		}
		if ( nowQuest() ) {
			setParameter_as_Quest( trigger, deckIndex );
		} else {
			UnityEngine.Debug.LogWarning( "No battle mode setting..." );
		}
	}

	/// <summary>
	/// Parses the feed kept in vsSettingCache.SkipBattleFeed with no network request. The caller
	/// clears the skip flag after this returns.
	/// </summary>
	protected void getParametersFromVsCache( BattleTrigger trigger )
	{
		UnityEngine.Debug.Log("------Replay Mode-------");

		vsSettingCache cache = Singleton<vsSettingCache>.Instance;
		setParametersFromHash( cache.SkipBattleFeed );
		trigger.callback();
	}

	/// <summary>
	/// Calls executeBattleRaidBoss with the entry from BattleRaidBossCache.
	/// </summary>
	void setParameter_as_Akirasetsu( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Battle Akirasetu Mode-------");
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.executeBattleRaidBoss( sender as WebApiClient, deckIndex, BattleRaidBossCache.getEntry(), delegate( object result ) {
				Hashtable feed;
				if ( result == null ) {
					feed = null;
				} else {
					feed = (Hashtable)result;
				}
				// A "warning" key in the response means the battle did not run. In that case
				// points are not spent and the feed is not parsed, but the trigger still fires.
				// A null response is handled the same way as a warning.
				bWarning = ( feed == null || feed.ContainsKey( "warning" ) ) ? true : false;
				if ( bWarning == false ) {
					// Action points are deducted only outside inner replay mode, so replaying the
					// battle does not charge the player again.
					if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
						Singleton<UserStatus>.Instance.addActionPoint( UserStatus.battleActionPointkeyName_g, -1 * BattleRaidBossCache.getBattlePoint() );
					}
					// bBossBattle must be set before setParametersFromHash, because texture and
					// voice analysis inside it read the flag.
					bBossBattle = true;
					setParametersFromHash( feed );
				}
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// requestPhase is read when this method runs, while buildingId is read inside the queued
	/// delegate and then reset to "none". A building id is therefore used by only one request. On
	/// success, a second request fetches the result data, and the feed is parsed only after that
	/// response arrives.
	/// </summary>
	void setParameter_as_Gigantic( BattleTrigger trigger, Hashtable deckIndex )
	{
		int requestPhase = Singleton<BattleGiganticRaidBossCache>.Instance.requestPhase;
		UnityEngine.Debug.Log("------Battle Gigantic Akirasetu Mode-------");
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			WebApiClient webClient = sender as WebApiClient;
			string buildingId = Singleton<BattleGiganticRaidBossCache>.Instance.buildingId;
			Singleton<BattleGiganticRaidBossCache>.Instance.buildingId = "none";
			client.executeBattleGiganticRaidBoss( webClient, requestPhase, buildingId, delegate( object result ) {
				Hashtable feed;
				if ( result == null ) {
					feed = null;
				} else {
					feed = (Hashtable)result;
				}
				// A null or "warning" response marks the battle as unsuccessful and fires the
				// trigger without spending points or parsing anything.
				bWarning = ( feed == null || feed.ContainsKey( "warning" ) ) ? true : false;
				if ( bWarning == true ) {
					Singleton<BattleGiganticRaidBossCache>.Instance.isSuccessBattle = false;
					trigger.callback();
					return;
				}
				Singleton<BattleGiganticRaidBossCache>.Instance.isSuccessBattle = true;
				if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
					Singleton<UserStatus>.Instance.addActionPoint( UserStatus.battleActionPointkeyName_g, -1 * Singleton<BattleGiganticRaidBossCache>.Instance.battlePoint );
				}
				bBossBattle = true;

				ServiceLocator<RpcQueue>.Instance.reliable( delegate( object resultSender ) {
					//エクストリームクエスト専用APIをここで呼び出す（ VS Battle API for Gigantic Raidboss ）
					BattleApiClient resultClient = new BattleApiClient();
					WebApiClient resultWebClient = resultSender as WebApiClient;
					resultClient.getGiganticRaidBossBattleResult( resultWebClient,
						delegate( object resultResponse ) {
							Hashtable additionalFeed = resultResponse as Hashtable;
							if ( additionalFeed != null && additionalFeed.Count > 0 ) {
								feed["additionalResult"] = additionalFeed;
							}
							setParametersFromHash( feed );
							trigger.callback();
						});
				});

			});
		});
	}

	/// <summary>
	/// bHighClassBossBattle is true only for the Boss category. Both branches turn on skip mode
	/// only outside inner replay mode. When the feed is null, both branches skip parsing and
	/// setting the quest result but still call the trigger.
	/// </summary>
	void setParameter_as_Quest( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Battle Quest Mode-------");
		bHighClassBossBattle = Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Boss;	
		QuestDataCache dataCache = Singleton<QuestDataCache>.Instance;
		string type = dataCache.QuestParameter.getType();
		int evtId = dataCache.lastEventId_;
		// An event id of 11 takes the player-battle request against friendId_. Every other id runs
		// executeBattleQuest with the cached EncountId and quest type.
		if ( evtId == 11 ) {
			string playerid = dataCache.friendId_;
			UnityEngine.Debug.Log(" type = " + type + ", playerbattle = " + playerid );
			if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
				BattleEnvironment.skipModeEnable( Script.Layouter.isAutoSkip_ || Script.Layouter.isFullAutoSkip_ );
			}
			ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
				BattleApiClient client = new BattleApiClient();
				UnityEngine.Debug.Log("Call 'executeBattlePlayer' API");
				client.executeBattlePlayer( sender as WebApiClient, deckIndex, playerid, 5, delegate( object result ) {
					BattleDebug.Log("Callback 'executeBattlePlayer' API");
					Hashtable feed;
					if ( result == null ) {
						feed = null;
					} else {
						feed = (Hashtable)result;
					}
					if ( feed == null ) {
						BattleDebug.Log("map is null...");
					} else {
						BattleDebug.Log("Quest Data Well done !");
						setParametersFromHash( feed );
						Singleton<BattleQuestResult>.Instance.setResult( isAttackerBattleWinner() );
					}
					trigger.callback();
				});
			});
		} else {
			int encountId = dataCache.EncountId;
			UnityEngine.Debug.Log(" type = " + type + ", encountId = " + encountId.ToString() );
			if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
				BattleEnvironment.skipModeEnable( Script.Layouter.isAutoSkip_ || Script.Layouter.isFullAutoSkip_ );
			}
			ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
				BattleApiClient client = new BattleApiClient();
				UnityEngine.Debug.Log("Call 'executeBattleQuest' API");
				client.executeBattleQuest( sender as WebApiClient, deckIndex, type, encountId, delegate( object result ) {
					BattleDebug.Log("Callback 'executeBattleQuest' API");
					Hashtable feed;
					if ( result == null ) {
						feed = null;
					} else {
						feed = (Hashtable)result;
					}
					if ( feed == null ) {
						BattleDebug.Log("map is null...");
					} else {
						BattleDebug.Log("Quest Data Well done !");
						// bBossBattle is set only on this encounter branch, not on the
						// player-battle branch above.
						bBossBattle = true;
						setParametersFromHash( feed );
						Singleton<BattleQuestResult>.Instance.setResult( isAttackerBattleWinner() );
					}
					trigger.callback();
				} );
			} );
		}
	}

	/// <summary>
	/// Maps the replay type to the API type string. The two turf-war types map to "turfWar" and
	/// strategyDefense maps to "strategy". Every other type, including the two vs types, keeps the
	/// default "vs".
	/// </summary>
	void setParameter_as_Replay( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Replay Mode-------");

		BattleReplaySettingCache brs = Singleton<BattleReplaySettingCache>.Instance;
		string type = "vs";
		if ( brs.type == BattleReplaySettingCache.Type.vsAttack || brs.type == BattleReplaySettingCache.Type.vsDefense ) {
			type = "vs";
		} else if ( brs.type == BattleReplaySettingCache.Type.turfwarAttack || brs.type == BattleReplaySettingCache.Type.turfwarDefense ) {
			type = "turfWar";
		} else if ( brs.type == BattleReplaySettingCache.Type.strategyDefense ) {
			type = "strategy";
		}
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.getVsReplayData( sender as WebApiClient, brs.id, type, delegate( object result ) {
				Hashtable feed;
				if ( result == null ) {
					feed = null;
				} else {
					feed = (Hashtable)result;
				}
				setParametersFromHash( feed );
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// buildingId is read from BattleOutBreakCache before the request is queued. The winner is
	/// stored only after setParametersFromHash, because it is computed from the parsed result.
	/// </summary>
	void setParameter_as_OutBreak( BattleTrigger trigger, Hashtable deckIndex )
	{
		BattleDebug.Log("------Out Break Mode-------");
		string buildingId = BattleOutBreakCache.getbuildingId();
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.executeBattleOutBreak( sender as WebApiClient, deckIndex, buildingId, delegate( object result ) {
				Hashtable feed;
				if ( result == null ) {
					feed = null;
				} else {
					feed = (Hashtable)result;
				}
				bBossBattle = true;
				setParametersFromHash( feed );
				BattleOutBreakCache.setWinner( isAttackerBattleWinner() );
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// Rival token, artifact name, decisive-battle flag and bot flag are copied from vsSettingCache
	/// before the request is queued. Battle points are consumed once the response arrives, even
	/// when it is null, but not in inner replay mode.
	/// </summary>
	void setParameter_as_VS( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Battle VS/Tenkawakeme/Siege Mode-------");
		vsSettingCache cache = Singleton<vsSettingCache>.Instance;
		string raivalId = cache.EnemyToken;
		string itemId = cache.ArtifactName;
		bool isTenkawakeme = Singleton<vsSettingCache>.Instance.IsDecisiveBattle;
		bool isBot = cache.IsBot;
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.executeBattle( sender as WebApiClient, deckIndex, raivalId, itemId, isTenkawakeme, isBot, delegate( object results ) {
				Hashtable feed;
				if ( results == null ) {
					feed = null;
				} else {
					feed = (Hashtable)results;
				}
				UnityEngine.Debug.Log("Well done !");
				if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
					cache.battlePointConsumption();
				}
				setParametersFromHash( feed );
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// Same pattern as setParameter_as_VS, but it sends only the rival token. deckIndex is not
	/// sent.
	/// </summary>
	void setParameter_as_Siege( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Battle Siege Mode-------");
		vsSettingCache cache = Singleton<vsSettingCache>.Instance;
		string raivalId = cache.EnemyToken;
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.executeBattleSiege( sender as WebApiClient, raivalId, delegate( object result ) {
				Hashtable feed;
				if ( result == null ) {
					feed = null;
				} else {
					feed = (Hashtable)result;
				}
				if ( Singleton<BattleReplayData>.Instance.isInnerReplayMode() == false ) {
					Singleton<vsSettingCache>.Instance.battlePointConsumption();
				}
				setParametersFromHash( feed );
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// Sends the cached matching id and command. No points are deducted here.
	/// </summary>
	void setParameter_as_Strategy( BattleTrigger trigger, Hashtable deckIndex )
	{
		UnityEngine.Debug.Log("------Battle Strategy Mode-------");
		BattleStrategyDataCache cache = Singleton<BattleStrategyDataCache>.Instance;
		string matchingId = cache.matchingId;
		string command = cache.Command;
		ServiceLocator<RpcQueue>.Instance.reliable( delegate( object sender ) {
			BattleApiClient client = new BattleApiClient();
			client.executeBattleStrategy( sender as WebApiClient, matchingId, command, delegate( object results ) {
				Hashtable feed;
				if ( results == null ) {
					feed = null;
				} else {
					feed = (Hashtable)results;
				}
				setParametersFromHash( feed );
				trigger.callback();
			});
		});
	}

	/// <summary>
	/// Splits the JSON-encoded feed into 10000-character pieces. For example, a 25000-character
	/// string gives 3 pieces of 10000, 10000 and 5000 characters. A length that is an exact
	/// multiple, such as 20000, gives 3 pieces, and the last one is empty. With no feed stored, the
	/// result is a one-element array holding null.
	/// </summary>
	public string[] getBattleLogs()
	{
		if ( logFromServer == null ) return new string[1];
		string encodedLog = MiniJSON.JsonEncode( logFromServer );
		const int rowEachElement = 10000;
		int elementNum = ( encodedLog.Length / rowEachElement ) + 1;
		string[] logs = new string[ elementNum ];

		for ( int i=0; i<elementNum; i++ ) {
			if ( i+1 < elementNum ) {
				logs[ i ] = encodedLog.Substring( i * rowEachElement, rowEachElement );
			} else {
				logs[ i ] = encodedLog.Substring( i * rowEachElement );
			}
		}
		return logs;
	}

	public Hashtable getBattleLogHash()
	{
		return logFromServer;
	}

	/// <summary>
	/// Keeps the raw feed for getBattleLogs and getBattleLogHash. The order matters: information is
	/// set up before process and result, because both of those receive it.
	/// </summary>
	void setParametersFromHash( Hashtable feed )
	{
		//★バトル結果、ログを保持しておく★
		logFromServer = feed;

		log.setup(				HashAccessFuncs.getHash( feed, "log" ) );
		information.setup(		HashAccessFuncs.getHash( feed, "information" ) );
		Hashtable process =		HashAccessFuncs.getHash( feed, "process" );
		this.process.setup(		isBossBattle(), this, information, process );
		Hashtable result =		HashAccessFuncs.getHash( feed, "result" );
		// additionalResult and commandResult sit at the top level of the feed but are copied into
		// the result table before result.setup, so the result object sees them as its own keys.
		if ( feed != null && feed.ContainsKey( "additionalResult" ) ) {
			result[ "additional" ] = HashAccessFuncs.getHash( feed, "additionalResult" );
		}
		if ( feed != null && feed.ContainsKey( "commandResult" ) ) {
			result[ "commandResult" ] = HashAccessFuncs.getHash( feed, "commandResult" );
		}
		this.result.setup(		result, information );
		// giganticResult is updated only when the key is present, so otherwise it keeps whatever
		// values it already had.
		if ( feed != null && feed.ContainsKey( "giganticResult" ) ) {
			giganticResult.setup(	HashAccessFuncs.getHash( feed, "giganticResult" ) );
		}

		// The category is taken from the live BattleCategory singleton and overwrites whatever
		// log.setup left in place.
		log.category = Singleton<BattleCategory>.Instance.category;

		analizeLoadingTextures( bBossBattle );
		if ( BattleEnvironment.isUseVoice() ) {
			analizeLoadingVoices( bBossBattle );
		}

		BattleDebug.drawLog("Finished log analization.");
	}


	/// <summary>
	/// Fields start with defaults, including winner = "defender", and keep them when setup receives
	/// an empty table.
	/// </summary>
	public class Log
	{
		public bool isBot;
		public string attackerId = String.Empty;
		public string defenderId = String.Empty;
		public BattleCategory.Category category;
		public string time = String.Empty;
		public string attackerName = String.Empty;
		public string defenderName = String.Empty;
		public string attackerCountryId = String.Empty;
		public string defenderCountryId = String.Empty;
		public string winner = "defender";

		public Log()
		{
		}

		public void setup( Hashtable hash )
		{
			if ( hash.Count == 0 ) return;

			attackerId =		HashAccessFuncs.getStr( hash, "attackerId" );
			defenderId =		HashAccessFuncs.getStr( hash, "defenderId" );
			time =				HashAccessFuncs.getStr( hash, "time" );
			isBot =				HashAccessFuncs.getBool( hash, "isBot" );
			attackerName =		HashAccessFuncs.getStr( hash, "attackerName" );
			defenderName =		HashAccessFuncs.getStr( hash, "defenderName" );
			attackerCountryId =	HashAccessFuncs.getStr( hash, "attackerCountryId" );
			defenderCountryId =	HashAccessFuncs.getStr( hash, "defenderCountryId" );
			winner =			HashAccessFuncs.getStr( hash, "winner" );
		}
	} //class Log

	/// <summary>
	/// winner keeps its default only until setup runs. After that, every field is taken from the
	/// table.
	/// </summary>
	public class GiganticResult
	{
		public int chain;
		public long damage;
		public int phase;
		public string winner = "attacker";

		public GiganticResult()
		{
		}

		public void setup( Hashtable hash )
		{
			chain = HashAccessFuncs.getInt( hash, "chain" );
			damage = HashAccessFuncs.getLong( hash, "damage" );
			phase = HashAccessFuncs.getInt( hash, "phase" );
			winner = HashAccessFuncs.getStr( hash, "winner" );
		}
	} //class GiganticResult

	/// <summary>
	/// bValidate becomes true for any non-empty table, even if none of the four resource keys is
	/// present.
	/// </summary>
	public class ConsumptionResources
	{
		public class Amount
		{
			public int amount;
			public int maxAmount;

			public Amount()
			{
			}
		}

		public bool bValidate;
		public Dictionary<string, Amount> amounts = new Dictionary<string, Amount>();

		public ConsumptionResources()
		{
		}

		public void setup( Hashtable hash )
		{
			if ( hash == null || hash.Count == 0 ) return;
			bValidate = true;

			// Only these four keys are read. A key whose table is missing or empty is simply not
			// added to amounts.
			string[] keyNames = new string[ 4 ] { "gold", "food", "iron", "wood" };
			foreach ( string name in keyNames ) {
				Hashtable resourceHash = HashAccessFuncs.getHash( hash, name );
				if ( resourceHash != null && resourceHash.Count > 0 ) {
					Amount amount = new Amount();
					amount.amount = HashAccessFuncs.getInt( resourceHash, "amount" );
					amount.maxAmount = HashAccessFuncs.getInt( resourceHash, "maxAmount" );
					amounts.Add( name, amount );
				}
			}
		}
	} //class ConsumptionResources

	public partial class Information
	{
		public class Attacker : Base
		{
		}
		
		public class Defender : Base
		{
		}
		
		public partial class Base
		{
			public int level;
			public int winCount;
			public long maxHp;
			public long hp;
			public long initHp;
			public long maxDamage;
			public long totalDamage;
			public int skillCount;
			public int comboCount;

			static Dictionary<string, int> bpc = null;
		}

		public Attacker attacker = new Attacker();
		public Defender defender = new Defender();
		public List<Friend> friends = new List<Friend>();
		public Battle battle = new Battle();

		public Information()
		{
		}

		/// <summary>
		/// Returns String.Empty when either monster link is null.
		/// </summary>
		public string getMonsterId()
		{
			if ( defender.monster == null || defender.monster.monster == null ) return String.Empty;
			return defender.monster.monster.id;
		}

		/// <summary>
		/// Falls back to "H" when either monster link is null.
		/// </summary>
		public string getMonsterAttributeInitial()
		{
			if ( defender.monster == null || defender.monster.monster == null ) return "H";
			return defender.monster.monster.getAttributeInitial();
		}

		public string getAttributeInitial( int target, int order )
		{
			if ( target == 0 ) {
				return attacker.getAttributeInitial( order );
			} else {
				return defender.getAttributeInitial( order );
			}
		}

		public int getGrade( int target, int order ) 
		{
			if ( target == 0 ) {
				return attacker.getGrade( order );
			} else {
				return defender.getGrade( order );
			}
		}

		/// <summary>
		/// Logs every top-level key first. It then sets up attacker, defender and battle from their
		/// sub-tables, in that order.
		/// </summary>
		public void setup( Hashtable hash )
		{
			foreach ( DictionaryEntry v in hash ) {
				string key = v.Key.ToString();
				BattleDebug.Log( "Information: key " + key );
			}
			BattleDebug.Log("start analize log 'information::attacker'");
			attacker.setup( HashAccessFuncs.getHash( hash, "attacker" ) );
			BattleDebug.Log("start analize log 'information::defender'");
			defender.setup( HashAccessFuncs.getHash( hash, "defender" ) );
			BattleDebug.Log("start analize log 'information::battle'");
			battle.setup( HashAccessFuncs.getHash( hash, "battle" ) );
		}
	} //class Information
}
