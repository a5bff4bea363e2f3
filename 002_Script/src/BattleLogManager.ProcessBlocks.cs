/*
 * Converts a battle log, read through a ProcessEnumerator cursor, into ProcMessage entries for
 * passive, skill, tactics and round-lasting effect blocks. A block's analize checks that the
 * current entry opens the expected kind of action and picks the acting side: attacker, or defender
 * if the owner hash lacks attacker. It then builds one Turn after another, and each Turn's analize
 * consumes entries up to its closing marker while forwarding parameter changes into the shared
 * HPManager. A Turn that meets an entry it cannot accept calls enm.pre() and returns false, which
 * ends the block's loop. The block then packs its turns, and usually the HPManager diff since a
 * revision taken before the loop, into one ProcMessage appended to the caller's list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*=============================================================================
 * クラス BattleLogManager のソース
=============================================================================*/
public partial class BattleLogManager
{
	
	public partial class Process
	{
		//-------------------------------------------------------------------------
		// パッシブアビリティの処理
		//-------------------------------------------------------------------------
		public partial class PreAttribBonusBlock
		{
			public partial class Turn
			{
				//-------------------------------------------------------------------------
				// 解析処理
				//-------------------------------------------------------------------------
				public bool analize( Process.ProcessEnumerator enm, HPManager hpMng )
				{
					// Parses one execCommonEffect run for the side named by target. It returns
					// true with the cursor on the entry that closed the run. For any other opening
					// entry, or an owner without this side, it calls enm.pre() and returns false.
					// It also returns false, without stepping back, if the log runs out before a
					// closing entry.
					if( enm.cur().name == "execCommonEffect" )
					{
						Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
						Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
						
						if( owner.ContainsKey( target ) )
						{
							Hashtable ownerSide = HashAccessFuncs.getHash( owner, target );
							// The owner side's hash is read under key 0, and that text is
							// converted to a numeric order slot by convOrderStrToNumber.
							string orderStr = HashAccessFuncs.getStr( ownerSide, 0 );
							this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
							this.attribBonusName = HashAccessFuncs.getStr( value, "id" );
							
							// Set once any changeParam or updateTotalParam entry has been applied
							// to hpMng during this run.
							bool isValidParam = false;
							
							// Moves past the opening entry so the loop starts at its first child
							// entry.
							enm.next();
							while( enm.cur() != null )
							{
								switch( enm.cur().name )
								{
								case "endExecCommonEffect":
									// No parameter entry arrived, so one updateTotalParam entry is
									// built from the side's current totals. It goes through
									// addTotalParam via a one-entry enumerator, so the effect
									// still gets a totals record like one that reported changes.
									if( isValidParam == false )
									{
										// The side is inferred from value.target.target1.attacker.
										// A non-empty hash means attacker, index 0 for getCurADI,
										// and an empty one means defender, index 1. For example,
										// target1 with an empty attacker hash gives TKey defender
										// and reads getCurADI(1, -1).
										Hashtable target = HashAccessFuncs.getHash( value, "target" );
										Hashtable attackerHash = HashAccessFuncs.getHash( HashAccessFuncs.getHash( target, "target1" ), "attacker" );
										string TKey = "attacker";
										
										if( attackerHash.Count == 0 )
										{
											TKey = "defender";
										}
										HPManager.Ev ev = hpMng.getCurADI( TKey == "attacker" ? 0:1, -1 );
										ProcInfo pi = new Process.ProcInfo();
										pi.name = "updateTotalParam";
										// The built hash mirrors a logged updateTotalParam:
										// value.type holds the side key and value.param holds atk,
										// def and int taken from the Ev totals.
										pi.hash = new Hashtable() { 
											{ "value", new Hashtable() {
												   { "type", TKey },
												   { "param", new Hashtable() {
														{ "atk", ev.total_atk },
														{ "def", ev.total_def },
														{ "int", ev.total_intel }
													} }
												} }
										};
										List<ProcInfo> procInfoArr = new List<ProcInfo>();
										procInfoArr.Add( pi );
										ProcessEnumerator totalParamEnm = new ProcessEnumerator( procInfoArr );
										this.addTotalParam( totalParamEnm, hpMng );
									}
									
									// The closing entry stays current; a following next() moves
									// past it.
									return true;
									
								// 【実行】
								case "execCommonEffect":
									// A new execCommonEffect before this run closed also ends the
									// turn successfully, leaving the cursor on that new entry.
									return true;
									
								// 【能力値の変化】
								case "changeParam":
									// Marks the effect as having reported parameters, so no totals
									// record is synthesized at the closing entry.
									isValidParam = true;
									this.addChangeParam( enm, hpMng );
									break;
									
								// 【合計値】
								case "updateTotalParam":
									isValidParam = true;
									this.addTotalParam( enm, hpMng );
									break;
								}
								// Entry names not listed in the switch fall through and are
								// skipped.
								enm.next();
							}
						}
						else
						{
							// The owner lacks this side: step the cursor back one entry and report
							// failure.
							enm.pre();
						}
					}else{
						// Not a common-effect opening entry: the same step-back and failure.
						enm.pre();
					}
					return false;
				}
				//-------------------------------------------------------------------------
	            // 能力値の変化
	            //-------------------------------------------------------------------------
				private void addChangeParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADI( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
	            // 合計値
	            //-------------------------------------------------------------------------
				private void addTotalParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADITotal( enm, hpMng );
				}
				
	            //-------------------------------------------------------------------------
				// 行動名
				//-------------------------------------------------------------------------
				public string getAttribBonusName()
				{
		            return this.attribBonusName;
				}
				//-------------------------------------------------------------------------
				// オーダー位置
				//-------------------------------------------------------------------------
				public int getOrder()
				{
		            return this.ownerOrder;
				}
			}

		}
		
		
		//-------------------------------------------------------------------------
		// アクティブスキルの処理
		//-------------------------------------------------------------------------
		public class PreSkillBlock
		{
			public class Turn
			{
				/// <summary>
				/// Starts as the block's slot, and analize overwrites it with each skill's own
				/// owner slot. That slot is the key under which the block groups the turn.
				/// </summary>
				private int      ownerOrder = -1;
				/// <summary>
				/// Side key looked up in each entry's owner hash; a turn accepts only skills whose
				/// owner contains it.
				/// </summary>
				private string   target = "attacker";
				private string   skillName = string.Empty;
			    private Dictionary<string, HPManager.Ev> changeParamDict = null;
				//-------------------------------------------------------------------------
				public Turn( string target, int ownerOrder )
				{
					this.target = target;
					this.ownerOrder = ownerOrder;
				}
				//-------------------------------------------------------------------------
				// 解析処理
				//-------------------------------------------------------------------------
				public bool analize( Process.ProcessEnumerator enm, HPManager hpMng )
				{
					// Parses one execSkill … endExecSkill run. Unlike the common-effect parser, a
					// nested execSkill does not end the turn; it is skipped like any other
					// unlisted name until endExecSkill arrives.
					if( enm.cur().name == "execSkill" )
					{
						Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
						Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
						
						if( owner.ContainsKey( this.target ) )
						{
							Hashtable ownerSide = HashAccessFuncs.getHash( owner, this.target );
							string orderStr = HashAccessFuncs.getStr( ownerSide, 0 );
							// Each accepted skill records its own owner's slot. Skills from
							// different slots of the same side are therefore all accepted and
							// bucketed separately by the block.
							this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
							this.skillName = HashAccessFuncs.getStr( value, "id" );
							
							bool isValidParam = false;
							
							
							enm.next();
							while( enm.cur() != null )
							{
								switch( enm.cur().name )
								{
								// ここまでがスキル発動ブロック
								case "endExecSkill":	// 【終了】
									// This is the same fallback as the passive parser. With no
									// parameter entry seen, the current totals of the side
									// inferred from target.target1 are replayed as an
									// updateTotalParam entry.
									if( isValidParam == false )
									{
										Hashtable target = HashAccessFuncs.getHash(value, "target");
										Hashtable attackerHash = HashAccessFuncs.getHash(HashAccessFuncs.getHash(target, "target1"), "attacker");
										string TKey = "attacker";
								
										if( attackerHash.Count == 0 )
										{
											TKey = "defender";
										}
										HPManager.Ev ev = hpMng.getCurADI( TKey == "attacker" ? 0:1, -1 );
										ProcInfo pi = new Process.ProcInfo();
										pi.name = "updateTotalParam";
										pi.hash = new Hashtable() {
											{ "value", new Hashtable() {
												   { "type", TKey },
												   { "param", new Hashtable() {
														{ "atk", ev.total_atk },
														{ "def", ev.total_def },
														{ "int", ev.total_intel }
													} }
												} }
										};
										List<ProcInfo> procInfoArr = new List<ProcInfo>();
										procInfoArr.Add( pi );
										ProcessEnumerator totalParamEnm = new ProcessEnumerator( procInfoArr );
										this.addTotalParam( totalParamEnm, hpMng );
									}
									
									// Returns with the cursor on endExecSkill; the block's loop
									// then calls next() to reach the following skill.
									return true;
									
								// 【能力値の変化】
								case "changeParam":
									// changeParam and updateTotalParam both count as reported
									// parameters and suppress the synthesized totals record.
									isValidParam = true;
									this.addChangeParam( enm, hpMng );
									break;
									
								// 【合計値】
								case "updateTotalParam":
									isValidParam = true;
									this.addTotalParam( enm, hpMng );
									break;
								}
								enm.next();
							}
						}
						else
						{
							// The owner is on the other side: step back and fail, which stops the
							// block at this skill.
							enm.pre();
						}
					}else{
						// The current entry does not open a skill, so the cursor steps back and
						// the turn fails.
						enm.pre();
					}
					
					return false;
				}
				//-------------------------------------------------------------------------
	            // 能力値の変化
	            //-------------------------------------------------------------------------
				private void addChangeParam( ProcessEnumerator enm, HPManager hpMng )
				{
					updateADI( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
	            // 合計値
	            //-------------------------------------------------------------------------
				private void addTotalParam( ProcessEnumerator enm, HPManager hpMng )
				{
					updateADITotal( enm, hpMng );
				}
				
	            //-------------------------------------------------------------------------
				// 行動名
				//-------------------------------------------------------------------------
				public string getSkillName()
				{
					return this.skillName;
				}
	            //-------------------------------------------------------------------------
				// オーダー位置
				//-------------------------------------------------------------------------
				public int getOrder()
				{
					return this.ownerOrder;
				}
			}
			//-------------------------------------------------------------------------
			// プライベートメンバ変数
			//-------------------------------------------------------------------------
			private int       ownerOrder = -1;
			/// <summary>
			/// Starts as attacker and switches to defender only when the first execSkill's owner
			/// lacks attacker. It is never switched back, so a second analize call on the same
			/// instance keeps the defender key.
			/// </summary>
			private string    targetKey = "attacker";
			
			/// <summary>
			/// Turns are grouped by owner order slot, in arrival order within each slot. For
			/// example, skills from slots 2, 2 and 5 give {2: [first, second], 5: [third]}. The
			/// dictionary is not cleared between analize calls.
			/// </summary>
			Dictionary< int, List<Turn> > turns = new Dictionary< int, List<Turn> >();
			//-------------------------------------------------------------------------
			// 解析処理
			//-------------------------------------------------------------------------
			public bool analize( List<BattleLogManager.Process.ProcMessage> procMessages, Process.ProcessEnumerator enm, HPManager hpMng )
			{
				// Returns false without moving the cursor or touching procMessages unless the
				// current entry opens a skill.
				if( enm.cur() == null || enm.cur().name != "execSkill" )
                {
					return false;
				}
				
				Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
				Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
				if( owner.ContainsKey( this.targetKey ) == false )
				{
					this.targetKey = "defender";
				}
				
				// The order slot comes from key 0 of the chosen side's owner hash, as in the Turn
				// parser.
				Hashtable target = HashAccessFuncs.getHash( owner, this.targetKey );
				string orderStr = HashAccessFuncs.getStr(target, 0);
				this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
				// The message id depends only on the side chosen from the first skill of the
				// block.
				ProcMessage procMsg = new ProcMessage(  this.targetKey == "attacker" ? BattleLogManager.Process.msg_skill_a : BattleLogManager.Process.msg_skill_d );
				
				// Revision taken before any turn runs, so the diff read after the loop covers
				// every parameter change made by all turns in the block.
				int basePos = hpMng.getCurRevision();  // ADI更新ベース位置取得
				
				// Each pass parses one skill. A Turn returning false ends the block; that happens
				// for another side, a non-skill entry, or the end of the log.
				while( enm.cur() != null )
				{
					Turn turn = new Turn( this.targetKey, this.ownerOrder );
					if( turn.analize( enm, hpMng ) == false )
					{
						break;
					}
					
					// The key is the slot the Turn read from its own entry, not this block's slot.
					if( turns.ContainsKey( turn.getOrder() ) == false )
					{
						turns.Add( turn.getOrder(), new List<Turn>() );
					}
					turns[turn.getOrder()].Add( turn );
					
					// Moves from the closing endExecSkill to the next candidate opening entry.
					enm.next();
				}
				
				
				// getDiff(basePos) returns the changes since the saved revision, keyed by string.
				// It is stored next to the grouped turns under the message's param entry.
				Dictionary< string, HPManager.Ev > changeParamDict = hpMng.getDiff( basePos );
				ProcMessage.Param param = new ProcMessage.Param();
				param.hash[ "turns" ] = turns;
				param.hash[ "ADI" ] = changeParamDict;
				procMsg.paramMap[ "param" ] = param;
				
				procMessages.Add( procMsg );
				
				return true;
			}
			//-------------------------------------------------------------------------
			// 行動成功状態を返す
			//-------------------------------------------------------------------------
			public bool isValidate()
			{
					// Reports success unconditionally.
					return true;
			}
			//-------------------------------------------------------------------------
			// 対象を取得する
			//-------------------------------------------------------------------------
			public int getTarget()
			{
				// Gives 0 for attacker and 1 for defender, the same side index that is passed to
				// hpMng.getCurADI.
				return this.targetKey == "attacker" ? 0 : 1;
			}
			//---------------------------------------------------------
			// 行動に参加した行動板のリストを取得するよ
			//---------------------------------------------------------
			public void addSkillPlateNames( List<string> skillPlates )
			{
				// Names are appended slot by slot in the dictionary's enumeration order, then in
				// arrival order within a slot. Duplicates are kept and the caller's list is not
				// cleared first.
				foreach( int pos in this.turns.Keys )
				{
					List<Turn> turns = this.turns[ pos ];
					
					for( int i=0; i<turns.Count; i++ )
					{
						skillPlates.Add( turns[i].getSkillName() );
					}
				}
			}
		}
		
		//-------------------------------------------------------------------------
		// 静的ステータスの変更パラメータ
		//-------------------------------------------------------------------------
		public class StaticParam
		{
			/// <summary>
			/// All four fields keep the raw strings from the log; nothing is parsed into numbers.
			/// </summary>
			public string type = string.Empty;
			public string position = string.Empty;
			public string paramName = string.Empty;
			public string val = string.Empty;
			
			public void setup( Hashtable hash )
			{
				// Each field comes from the key of the same name in the changeStaticParam value
				// hash, except val, which comes from key value.
				this.type = HashAccessFuncs.getStr( hash, "type" );
				this.position = HashAccessFuncs.getStr( hash, "position" );
				this.paramName = HashAccessFuncs.getStr( hash, "paramName" );
				this.val = HashAccessFuncs.getStr( hash, "value" );
			}
		}
		
		//-------------------------------------------------------------------------
		// 戦術処理
		//-------------------------------------------------------------------------
		public class PreTacticsBlock
		{
			public class Turn
			{
				private int	ownerOrder = -1;
				private string target = "attacker";
				private string tacticsName = string.Empty;
				/// <summary>
				/// Static status changes seen in this tactics run, in log order. Collecting them
				/// does not count as reported parameters.
				/// </summary>
				private List<StaticParam> staticParamList = new List<StaticParam>();
			    private Dictionary<string, HPManager.Ev> changeParamDict = null;
				//-------------------------------------------------------------------------
				public Turn( string target, int ownerOrder )
				{
					this.target = target;
					this.ownerOrder = ownerOrder;
				}
				//-------------------------------------------------------------------------
				// 解析処理
				//-------------------------------------------------------------------------
				public bool analize( Process.ProcessEnumerator enm, HPManager hpMng ){
					
					// Parses one execTactics … endExecTactics run. It uses the same side check and
					// order overwrite as the skill parser, and a nested execTactics is skipped
					// rather than ending the turn.
					if( enm.cur().name == "execTactics" ){
						Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
						Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
						
						if( owner.ContainsKey( this.target ) ){
							Hashtable ownerSide = HashAccessFuncs.getHash( owner, this.target );
							string orderStr = HashAccessFuncs.getStr( ownerSide, 0 );
							this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
							this.tacticsName = HashAccessFuncs.getStr( value, "id" );
							
							bool isValidParam = false;
							
							enm.next();
							while( enm.cur() != null ){
								switch( enm.cur().name ){
								// 【戦術発動】
								case "endExecTactics":
									// Only changeParam and updateTotalParam set isValidParam. A
									// tactics run with nothing but changeStaticParam entries
									// therefore still gets the synthesized totals record.
									if( isValidParam == false )
									{
										Hashtable target = HashAccessFuncs.getHash( value, "target" );
										Hashtable attackerHash = HashAccessFuncs.getHash( HashAccessFuncs.getHash( target, "target1" ), "attacker" );
										string TKey = "attacker";
								
										if( attackerHash.Count == 0 )
										{
											TKey = "defender";
										}
										HPManager.Ev ev = hpMng.getCurADI( TKey == "attacker" ? 0:1, -1 );
										ProcInfo pi = new Process.ProcInfo();
										pi.name = "updateTotalParam";
										pi.hash = new Hashtable() {
											{ "value", new Hashtable() {
												   { "type", TKey },
												   { "param", new Hashtable() {
														{ "atk", ev.total_atk },
														{ "def", ev.total_def },
														{ "int", ev.total_intel }
													} }
												} }
										};
										List<ProcInfo> procInfoArr = new List<ProcInfo>();
										procInfoArr.Add( pi );
										ProcessEnumerator totalParamEnm = new ProcessEnumerator( procInfoArr );
										this.addTotalParam( totalParamEnm, hpMng );
									}
									
									// Returns with the cursor on endExecTactics; the block's
									// next() moves past it.
									return true;
								// 【能力値の変化】
								case "changeParam":
									isValidParam = true;
									this.addChangeParam( enm, hpMng );
									break;
								// Logged and recorded as a StaticParam only; hpMng is not updated
								// for this entry.
								case "changeStaticParam":
									Debug.Log ( "changeStaticParam" );
									this.addChangeStaticParam( enm );
									break;
									
								// 【合計値】
								case "updateTotalParam":
									isValidParam = true;
									this.addTotalParam( enm, hpMng );
									break;
								}
								enm.next();
							}
						}else{
							// The owner is on the other side: step back and fail, ending the
							// block's loop.
							enm.pre();
						}
					}else{
						enm.pre();
					}
					return false;
				}
				//-------------------------------------------------------------------------
	            // 能力値の変化
	            //-------------------------------------------------------------------------
				private void addChangeParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADI( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
	            // 合計値
	            //-------------------------------------------------------------------------
				private void addTotalParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADITotal( enm, hpMng );
				}
				
	            //-------------------------------------------------------------------------
				// 静的ステータスの変化
	            //-------------------------------------------------------------------------
				private void addChangeStaticParam( ProcessEnumerator enm )
				{
					// Reads the value hash of the changeStaticParam entry at the cursor; the
					// cursor itself is not moved.
					Hashtable hash = HashAccessFuncs.getHash( enm.cur().hash, "value" );
					StaticParam sParam = new StaticParam();
					sParam.setup( hash );
					
					this.staticParamList.Add( sParam );
				}
	            //-------------------------------------------------------------------------
				// 行動名
				//-------------------------------------------------------------------------
				public string getTacticsName()
				{
		            return this.tacticsName;
				}
				//-------------------------------------------------------------------------
				// オーダー位置
				//-------------------------------------------------------------------------
				public int getOrder()
				{
		            return this.ownerOrder;
				}
				//-------------------------------------------------------------------------
				// 静的ステータスの変更パラメータリスト
				//-------------------------------------------------------------------------
				public List<StaticParam> getStaticParamList( )
				{
		            // Returns the live list, so callers see and share the same instance the turn
		            // holds.
		            return this.staticParamList;
				}
			}

			
			
			//-------------------------------------------------------------------------
			// プライベートメンバ変数
			//-------------------------------------------------------------------------
			private int       ownerOrder = -1;
			/// <summary>
			/// It only ever changes from attacker to defender, decided by the first execTactics of
			/// the first analize call.
			/// </summary>
			private string    targetKey = "attacker";
			
			/// <summary>
			/// Turns grouped by each tactics' own order slot, in arrival order within a slot, and
			/// accumulated across analize calls.
			/// </summary>
			Dictionary< int, List<Turn> > turns = new Dictionary< int, List<Turn> >();
			//-------------------------------------------------------------------------
			// 解析処理
			//-------------------------------------------------------------------------
			public bool analize( List<BattleLogManager.Process.ProcMessage> procMessages, Process.ProcessEnumerator enm, HPManager hpMng ){
				
				// Returns false without side effects unless the current entry opens a tactics run.
				if( enm.cur() == null || enm.cur().name != "execTactics" ){
					return false;
				}
				
				Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
				Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
				if( owner.ContainsKey( this.targetKey ) == false )
				{
					this.targetKey = "defender";
				}
				
				Hashtable target = HashAccessFuncs.getHash( owner, this.targetKey );
				string orderStr = HashAccessFuncs.getStr( target, 0 );
				this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
				// The message id follows the side chosen from the first tactics entry.
				ProcMessage procMsg = new ProcMessage(  this.targetKey == "attacker" ? BattleLogManager.Process.msg_tactics_a : BattleLogManager.Process.msg_tactics_d );
				// A single block-wide revision, so the diff below spans every tactics turn in this
				// block.
				int basePos = hpMng.getCurRevision();  // ADI更新ベース位置取得
				
				
				while( enm.cur() != null ){
					Turn turn = new Turn( this.targetKey, this.ownerOrder );
					// Stops at the first entry the Turn rejects; that Turn has already stepped the
					// cursor back unless the log ran out.
					if( turn.analize( enm, hpMng ) == false ){
						break;
					}
					
					
					if( turns.ContainsKey( turn.getOrder() ) == false ){
						turns.Add( turn.getOrder(), new List<Turn>() );
					}
					turns[turn.getOrder()].Add( turn );
					
					enm.next();
				}
				
				
				// Changes since the block started, stored with the turns under the message's param
				// entry.
				Dictionary< string, HPManager.Ev > changeParamDict = hpMng.getDiff( basePos );
				ProcMessage.Param param = new ProcMessage.Param();
				param.hash[ "turns" ] = turns;
				param.hash[ "ADI" ] = changeParamDict;
				procMsg.paramMap[ "param" ] = param;
				
				procMessages.Add( procMsg );
				
				return true;
			}
			//-------------------------------------------------------------------------
			// 行動成功状態を返す
			//-------------------------------------------------------------------------
			public bool isValidate(){
					// Reports success unconditionally.
					return true;
			}
			//-------------------------------------------------------------------------
			// 対象を取得する
			//-------------------------------------------------------------------------
			public int getTarget()
			{
				// Gives 0 for attacker and 1 for defender, matching the getCurADI side index.
				return (this.targetKey == "attacker") ? 0 : 1;
			}
			//---------------------------------------------------------
			// 行動に参加した戦術板のリストを取得するよ
			//---------------------------------------------------------
			public void addTacticsPlateNames( List<string> tacticsPlates )
			{
				// The same traversal as the skill block: slot by slot in dictionary order, then
				// arrival order, with duplicates kept.
				foreach( int pos in this.turns.Keys ){
					List<Turn> turns = this.turns[ pos ];
					
					for( int i=0; i<turns.Count; i++ ){
						tacticsPlates.Add( turns[i].getTacticsName() );
					}
				}
			}
		}
		
		//-------------------------------------------------------------------------
		// ラウンド継続効果のパッシブスキル処理
		//-------------------------------------------------------------------------
		public class RoundAttribBlock
		{
			public class Turn
			{
				/// <summary>
				/// The slot is fixed by the block. Unlike the pre-action parsers, analize compares
				/// each entry's slot against it instead of overwriting it.
				/// </summary>
				private int    ownerOrder = -1;
				private string target = "attacker";
				private string attribName = string.Empty;
			    /// <summary>
			    /// Diff since this turn's own start revision. It is assigned only when the turn is
			    /// closed by a following execCommonEffect; otherwise it stays null.
			    /// </summary>
			    private Dictionary<string, HPManager.Ev> changeParamDict = null;
				//-------------------------------------------------------------------------
				public Turn( string target, int ownerOrder )
				{
					this.target = target;
					this.ownerOrder = ownerOrder;
				}
				//-------------------------------------------------------------------------
				// 解析処理
				//-------------------------------------------------------------------------
				public bool analize( Process.ProcessEnumerator enm, HPManager hpMng )
				{
					// Parses one execCommonEffect run, but only for the block's side and slot. Any
					// mismatch calls enm.pre() and returns false, which ends the run of grouped
					// effects.
					if( enm.cur().name == "execCommonEffect" )
					{
						Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
						Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
						
						if( owner.ContainsKey( this.target ) == false )
						{
							enm.pre();
							return false;
						}
						
						Hashtable ownerSide = HashAccessFuncs.getHash( owner, this.target );
						string orderStr = HashAccessFuncs.getStr( ownerSide, 0 );
						int od = BattleLogManager.convOrderStrToNumber( orderStr );
						// An effect from another slot of the same side ends the run. For example,
						// with ownerOrder 3, an entry whose owner slot converts to 4 is rejected
						// and the cursor steps back.
						if( this.ownerOrder != od )
						{
							enm.pre();
							return false;
						}
						this.attribName = HashAccessFuncs.getStr( value, "id" );
						
						// A per-turn revision, separate from the block's, so getParamDict reports
						// only this effect's own changes.
						int basePos = hpMng.getCurRevision();  // ADI更新ベース位置取得
						
						bool isValidParam = false;
				
						enm.next();
						while( enm.cur() != null )
						{
							switch( enm.cur().name )
							{
							// At the closing marker the turn returns true without assigning
							// changeParamDict.
							case "endExecCommonEffect":
								if( isValidParam == false )
								{
									// The same synthesized totals record as the other parsers,
									// used when no parameter entry arrived before the closing
									// marker.
									Hashtable target = HashAccessFuncs.getHash( value, "target" );
									Hashtable attackerHash = HashAccessFuncs.getHash( HashAccessFuncs.getHash( target, "target1" ), "attacker" );
									string TKey = "attacker";

									if( attackerHash.Count == 0 )
									{
										TKey = "defender";
									}
									HPManager.Ev ev = hpMng.getCurADI( TKey == "attacker" ? 0:1, -1 );
									ProcInfo pi = new Process.ProcInfo();
									pi.name = "updateTotalParam";
									pi.hash = new Hashtable() { 
										{ "value", new Hashtable() {
											   { "type", TKey },
											   { "param", new Hashtable() {
													{ "atk", ev.total_atk },
													{ "def", ev.total_def },
													{ "int", ev.total_intel }
												} }
											} }
									};
									List<ProcInfo> procInfoArr = new List<ProcInfo>();
									procInfoArr.Add( pi );
									ProcessEnumerator totalParamEnm = new ProcessEnumerator( procInfoArr );
									this.addTotalParam( totalParamEnm, hpMng );
								}
								
								return true;
									
							// 【実行】
							case "execCommonEffect":
								// A following execCommonEffect closes this turn. The diff is
								// captured, then the cursor steps back so the block's next() lands
								// on that new entry and parses it as the next turn.
								changeParamDict = hpMng.getDiff( basePos );
								enm.pre();
								return true;
									
							// 【能力値の変化】
							case "changeParam":
								isValidParam = true;
								// Changes applied here fall after this turn's basePos, so they
								// appear in this turn's diff and in the block's.
								this.addChangeParam( enm, hpMng );
								break; 
									
							// 【合計値】
							case "updateTotalParam":
								isValidParam = true;
								this.addTotalParam( enm, hpMng );
								break;
							}
							enm.next();
						}
					}
					else
					{
						enm.pre();
					}
					return false;
				}
				//-------------------------------------------------------------------------
	            // 能力値の変化
	            //-------------------------------------------------------------------------
				private void addChangeParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADI( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
	            // 合計値
	            //-------------------------------------------------------------------------
				private void addTotalParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADITotal( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
				// 属性名
				//-------------------------------------------------------------------------
				public string getAttribName()
				{
		            return this.attribName;
				}
	            //-------------------------------------------------------------------------
				// 能力値変化
				//-------------------------------------------------------------------------
				public Dictionary< string, HPManager.Ev > getParamDict()
				{
		            return this.changeParamDict;
				}
			}
			//-------------------------------------------------------------------------
			// プライベートメンバ変数
			//-------------------------------------------------------------------------
			private int       ownerOrder = -1;
			private string    targetKey = "attacker";
			
			/// <summary>
			/// A plain list in arrival order. Every turn shares the block's slot because each Turn
			/// rejects other slots.
			/// </summary>
			List<Turn> turns = new List<Turn>();
			//-------------------------------------------------------------------------
			// 解析処理
			//-------------------------------------------------------------------------
			public bool analize(List<BattleLogManager.Process.ProcMessage> procMessages, Process.ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb )
			{
				
				// Returns false without side effects unless the current entry opens a common
				// effect.
				if( enm.cur() == null || enm.cur().name != "execCommonEffect" )
				{
					return false;
				}
				
				Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
				Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
				if( owner.ContainsKey( this.targetKey ) == false )
				{
					this.targetKey = "defender";
				}
				
				Hashtable target = HashAccessFuncs.getHash( owner, this.targetKey );
				string orderStr = HashAccessFuncs.getStr(target, 0);
				this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr );
				
				// Called with the side and the message list before this block's own message is
				// created. Anything it appends to procMessages therefore comes before that
				// message.
				eb.nowEffect( this.targetKey == "attacker" ? BattleLogManager.Target.Attacker : BattleLogManager.Target.Defender, ref procMessages );
				
				ProcMessage procMsg = new ProcMessage(  this.targetKey == "attacker" ? BattleLogManager.Process.msg_round_attrib_a : BattleLogManager.Process.msg_round_attrib_d );
				// A block-wide revision; the diff read after the loop spans all turns and overlaps
				// their per-turn diffs.
				int basePos = hpMng.getCurRevision();  // ADI更新ベース位置取得
				
				
				BattleDebug.Log("--------------------------------------", debugId );
					
				
				while( enm.cur() != null )
				{
					
					// Each Turn gets the slot of the first effect, so only effects from that same
					// slot join this block.
					Turn turn = new Turn( this.targetKey, this.ownerOrder );
					if( turn.analize( enm, hpMng ) == false )
					{
						break;
					}
					
					this.turns.Add( turn );
					
					enm.next();
					
				}
				BattleDebug.Log("--------------------------------------" );
				
				//--------------------------------------------------------
				// 能力値増減の差分を保存
				//--------------------------------------------------------
				ProcMessage.Param param = new ProcMessage.Param();
				// The list itself is stored, so turns added to it by later analize calls on this
				// instance also appear in this message.
				param.hash[ "turns" ] = this.turns;
				procMsg.paramMap[ "param" ] = param;
				
				// The diff is added after param is already placed in paramMap. That works because
				// param is stored by reference.
				Dictionary< string, HPManager.Ev > changeParamDict = hpMng.getDiff( basePos );
				param.hash[ "ADI" ] = changeParamDict;
				
				procMessages.Add( procMsg );
				
				return true;
			}
			
			//-------------------------------------------------------------------------
			// 行動成功状態を返す
			//-------------------------------------------------------------------------
			public bool isValidate()
			{
					return true;
			}
			
		}
		
		//-------------------------------------------------------------------------
		// ラウンド継続効果の戦術処理
		//-------------------------------------------------------------------------
		public class RoundTacticsBlock
		{
			public class Turn
			{
				private int	ownerOrder = -1;
				private string target = "attacker";
				private List<StaticParam>	staticParamList = new List<StaticParam>();
			    /// <summary>
			    /// Diff of this turn alone; it is never null once analize has returned true.
			    /// </summary>
			    private Dictionary<string, HPManager.Ev> changeParamDict = null;
				/// <summary>
				/// The id of the matched tactics entry, read only after the side and slot checks
				/// pass.
				/// </summary>
				private string tacticsName = string.Empty;
				//-------------------------------------------------------------------------
				public Turn( string target, int ownerOrder )
				{
					this.target = target;
					this.ownerOrder = ownerOrder;
				}
				//-------------------------------------------------------------------------
				// 解析処理
				//-------------------------------------------------------------------------
				public bool analize( Process.ProcessEnumerator enm, HPManager hpMng )
				{
					// Parses one execTactics run for the block's side and slot. It ends only at
					// endExecTactics; a nested execTactics is skipped like any other unlisted
					// name.
					if( enm.cur().name == "execTactics" )
					{
						Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
						Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
						
						if( owner.ContainsKey( this.target ) == false )
						{
							enm.pre();
							return false;
						}
						
						Hashtable ownerSide = HashAccessFuncs.getHash( owner, this.target );
						string orderStr = HashAccessFuncs.getStr( ownerSide, 0 );
						int od = BattleLogManager.convOrderStrToNumber( orderStr );
						// The same slot check as the round passive parser: a tactics from another
						// slot stops the block.
						if( this.ownerOrder != od )
						{
							enm.pre();
							return false;
						}
						this.tacticsName = HashAccessFuncs.getStr( value, "id" );
						
						// A per-turn revision; the block keeps no revision of its own and reads no
						// block-wide diff.
						int basePos = hpMng.getCurRevision();  // ADI更新ベース位置取得
						
						
						enm.next();
						while( enm.cur() != null )
						{
							switch( enm.cur().name )
							{
							// 【戦術発動】
							case "endExecTactics":	// 【イベント終了】
								// Changes since this turn's revision, covering its changeParam and
								// updateTotalParam entries. No totals record is synthesized here,
								// unlike the pre-action parsers.
								this.changeParamDict = hpMng.getDiff( basePos );
								// When nothing changed, one zero-valued Ev for this side and slot
								// is stored under an empty-string key, so every accepted turn
								// carries at least one entry. For example, a defender tactics at
								// slot 2 with no changes yields one entry holding Ev(1, 2, 0, 0,
								// 0).
								if( this.changeParamDict.Count == 0 )
								{
									HPManager.Ev ev = new HPManager.Ev( this.target == "attacker" ? 0:1, od, (long)0, (long)0, (long)0 );
									this.changeParamDict.Add( string.Empty, ev );
								}
								
								return true;
									
							// 【能力値の変化】
							case "changeParam":
								this.addChangeParam( enm, hpMng );
								break; 
									
							// 【静的ステータスの変化】
							case "changeStaticParam":
								// Static changes are only collected; they do not touch hpMng or
								// the diff.
								this.addChangeStaticParam( enm );
								break;
									
							// 【合計値】
							case "updateTotalParam":
								this.addTotalParam( enm, hpMng );
								break;
							}
							enm.next();
						}
					}
					else
					{
						enm.pre();
					}
					return false;
				}
				//-------------------------------------------------------------------------
	            // 能力値の変化
	            //-------------------------------------------------------------------------
				private void addChangeParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADI( enm, hpMng );
				}
	            //-------------------------------------------------------------------------
				// 静的ステータスの変化
	            //-------------------------------------------------------------------------
				private void addChangeStaticParam( ProcessEnumerator enm )
				{
					Hashtable hash = HashAccessFuncs.getHash( enm.cur().hash, "value" );
					StaticParam sParam = new StaticParam();
					sParam.setup( hash );
					
					this.staticParamList.Add( sParam );
				}
	            //-------------------------------------------------------------------------
	            // 合計値
	            //-------------------------------------------------------------------------
				private void addTotalParam( ProcessEnumerator enm, HPManager hpMng )
				{
		            updateADITotal( enm, hpMng );
				}

				/**
				 * 戦術名
				 */
				public string getTacticsName()
				{
		            return this.tacticsName;
				}
				/**
				 * 能力値変化
				 */
				public Dictionary< string, HPManager.Ev > getParamDict()
				{
		            return this.changeParamDict;
				}
				/**
				 * 静的ステータスの変化
				 */
				public List<StaticParam> getStaticParamList( )
				{
		            return this.staticParamList;
				}
			}
			//-------------------------------------------------------------------------
			// プライベートメンバ変数
			//-------------------------------------------------------------------------
			private int		ownerOrder = -1;
			/// <summary>
			/// It only ever changes from attacker to defender, decided by the first execTactics
			/// entry parsed.
			/// </summary>
			private string	targetKey = "attacker";
			
			List<Turn> turns = new List<Turn>();
			
			/// <summary>
			/// Maps the side key to Target, which is the same choice that getTarget expresses as 0
			/// or 1.
			/// </summary>
			public BattleLogManager.Target getOwner(){
				return this.targetKey == "attacker" ? BattleLogManager.Target.Attacker : BattleLogManager.Target.Defender;
			}
			
			public int getTarget()
			{
				return (this.targetKey == "attacker") ? 0 : 1;
			}
			
			/// <summary>
			/// Counts the turns accumulated on this instance across all analize calls.
			/// </summary>
			public int getTacticsCount(){
					return this.turns.Count;
			}
			//-------------------------------------------------------------------------
			// 解析処理
			//-------------------------------------------------------------------------
			public bool analize( List<BattleLogManager.Process.ProcMessage> procMessages, Process.ProcessEnumerator enm, HPManager hpMng, int order, EffectBound eb )
			{
				// Returns false without side effects unless the current entry opens a tactics run.
				if( enm.cur() == null || enm.cur().name != "execTactics" )
				{
					return false;
				}
				
				Hashtable value = HashAccessFuncs.getHash( enm.cur().hash, "value" );
				Hashtable owner = HashAccessFuncs.getHash( value, "owner" );
				if( owner.ContainsKey( this.targetKey ) == false )
				{
					this.targetKey = "defender";
				}
				
				Hashtable target = HashAccessFuncs.getHash( owner, this.targetKey );
				string orderStr = HashAccessFuncs.getStr(target, 0);
				this.ownerOrder = BattleLogManager.convOrderStrToNumber( orderStr);
				
				// Called before this block's message is created, so anything it appends to
				// procMessages comes before it.
				eb.nowEffect( this.targetKey == "attacker" ? BattleLogManager.Target.Attacker : BattleLogManager.Target.Defender, ref procMessages );
				
				ProcMessage procMsg = new ProcMessage(  this.targetKey == "attacker" ? BattleLogManager.Process.msg_round_tactics_a : BattleLogManager.Process.msg_round_tactics_d );
				
				
				BattleDebug.Log("--------------------------------------", debugId );
				
				
				while( enm.cur() != null )
				{	
					// Each Turn carries the first tactics' slot and rejects tactics from any other
					// slot.
					Turn turn = new Turn( this.targetKey, this.ownerOrder );
					if( turn.analize( enm, hpMng ) == false ){
						break;
					}
					
					this.turns.Add( turn );
					
					enm.next();
				}
				BattleDebug.Log("--------------------------------------" );
				
				ProcMessage.Param param = new ProcMessage.Param();
				// Stored under paramMap key turns rather than param, and no block-wide ADI entry
				// is added. Per-turn diffs are read through each Turn's getParamDict.
				param.hash[ "turns" ] = this.turns;
				procMsg.paramMap[ "turns" ] = param;
				
				procMessages.Add( procMsg );
				
				return true;
			}
			//-------------------------------------------------------------------------
			// 行動成功状態を返す
			//-------------------------------------------------------------------------
			public bool isValidate(){
				return true;
			}
			//---------------------------------------------------------
			// 行動に参加した戦術板のリストを取得するよ
			//---------------------------------------------------------
			public void addTacticsPlateNames( List<string> tacticsPlates )
			{
				// One name per accepted turn, in arrival order, appended to the caller's list
				// without clearing it.
				for( int i=0; i<this.turns.Count; i++ ){
					tacticsPlates.Add( this.turns[i].getTacticsName() );
				}
			}
		}
		//-------------------------------------------------------------------------
		//ラウンド継続効果の秘奥義
		//-------------------------------------------------------------------------
		public partial class RoundHiddenPowerBlock
		{
			private int		ownerOrder = -1;
			private string	targetKey = "attacker";
			
			/// <summary>
			/// Maps attacker to Target.Attacker and any other key to Target.Defender.
			/// </summary>
			public BattleLogManager.Target getOwner(){
				return this.targetKey == "attacker" ? BattleLogManager.Target.Attacker : BattleLogManager.Target.Defender;
			}
			
			public int getTarget()
			{
				// Gives 0 for attacker and 1 otherwise, the same index convention as the other
				// blocks.
				return (this.targetKey == "attacker") ? 0 : 1;
			}
		}
	}
	
}
