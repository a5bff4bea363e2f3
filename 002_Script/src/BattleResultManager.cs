/*
 * Builds and plays the battle result screen. Start collects the child sprites, counters, skill
 * bars and texts into maps keyed by GameObject name, rebuilds them under two new roots, applies
 * the ssdata layout and shows only the panels for the current battle category. Update then retries
 * firstUpdate every frame until the battle log and its result exist. That single pass fills card
 * textures, skill bars, win or lose marks, rewards and point texts, applies resources and rewards,
 * and queues timed callbacks. The callbacks live in a Timeline tree (root, then ten groups) that
 * counts down with Time.deltaTime and reruns each callback until it returns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Unity calls Start once before the first Update, so the maps, hierarchy and visible panels are
/// all in place by the time Update first tries firstUpdate.
/// </summary>
public class BattleResultManager : MonoBehaviour
{
	/// <summary>
	/// Parameterless callback type used by checkUserLevelUp; it is invoked once no further level-up
	/// is pending.
	/// </summary>
	delegate void CheckDelegate();
	/// <summary>
	/// One layout override in ssdata. builderHierarchy uses kind_ to decide how name_ is resolved,
	/// moves the object to localPos_, and resizes it explicitly only when both width_ and height_
	/// are positive.
	/// </summary>
	class UpdateData
	{
		/// <summary>
		/// In builderHierarchy, SS entries are looked up in spliteMap and handled as SimpleSprite,
		/// PK entries are looked up in packedSpriteMap and handled as PackedSprite, and PS entries
		/// are found by a slash path under this transform and only have their local position
		/// changed.
		/// </summary>
		public enum Kind
		{
			SS,
			PK,
			PS,
		}
		public Kind kind_;
		public string name_;
		public Vector3 localPos_;
		public int width_;
		public int height_;

		public UpdateData( Kind kind, string name, Vector3 pos, int width, int height) {
			kind_     = kind;
			name_     = name;
			localPos_ = pos;
			width_    = width;
			height_   = height;
		}
	};
	/// <summary>
	/// Local position given to the ResultGetHihou packed sprite through its ssdata entry.
	/// </summary>
	private static readonly Vector3 hihouResult = new Vector3(-52f, -48f, 150f);

	/// <summary>
	/// Looked up in Start and, if still null, again in firstUpdate. Its log manager supplies every
	/// result value shown on this screen.
	/// </summary>
	private BattleEnvironment env;
	/// <summary>
	/// Obtained or created in Start. Card and bust textures are requested from it asynchronously,
	/// and the requests are answered through callbacks.
	/// </summary>
	private BattleTextureManager texMng;
	/// <summary>
	/// Both flags are fixed in Start from the battle category. They select the panel set in Start
	/// and the event set in firstUpdate, and siege is tested before gigantic in both places.
	/// </summary>
	private bool bSiege;
	private bool bGigantic;
	/// <summary>
	/// Stays true until firstUpdate returns true. Until then Update retries firstUpdate each frame
	/// and does not advance rootTimeline.
	/// </summary>
	private bool bFirstUpdate = true;
	/// <summary>
	/// Set only by stopUpdate. It freezes rootTimeline but not rootTask.
	/// </summary>
	private bool bStopUpdate;
	/// <summary>
	/// Passed to BattleDebug logging and warnings throughout this class.
	/// </summary>
	private static int debugId = 2;
	private ItemsTableAccessor itemsTableAccessor;
	/// <summary>
	/// Stays null if root/FinishButton is not found in Start. firstUpdate shows or hides it
	/// depending on whether a level-up sequence must run first.
	/// </summary>
	private GameObject finishButton;
	/// <summary>
	/// Created in builderHierarchy. Most result panels are moved under the first root and the jewel
	/// widgets under the second; OnDestroy removes both.
	/// </summary>
	private GameObject resultRoot_;
	private GameObject hihouRoot_;
	/// <summary>
	/// Anchor positions for panel roots. upperResult places the regular reward block, the two G
	/// variants place the upper and lower Gigantic blocks, and bottomResult places the experience
	/// block. They feed ssdata and the Low-layout override in builderHierarchy.
	/// </summary>
	private static readonly Vector2 upperResult = new Vector2(0f, 156f);
	private static readonly Vector2 upperResultKiriG = new Vector2(0f, 128f);
	private static readonly Vector2 upperResultG = new Vector2(0f, 110f);
	private static readonly Vector2 bottomResult = new Vector2(-239f, -127f);

	/// <summary>
	/// Position and size overrides applied once, in builderHierarchy, after the hierarchy is
	/// rebuilt. PS paths must match the rebuilt tree (ResultRoot/..., HihouRoot/...), while SS and
	/// PK entries use plain GameObject names registered in the maps. Entries whose object cannot be
	/// found are skipped without a message. Every SS entry here has zero size, so those objects
	/// only have their size reapplied.
	/// </summary>
	private static readonly UpdateData[] ssdata = new UpdateData[] {
		// Hihouのやつ関連
		new UpdateData(UpdateData.Kind.PS, "HihouRoot"						, new Vector3( 80f,  90f, 0f), 0, 0)// hihou移動くん
		,new UpdateData(UpdateData.Kind.PK, "ResultGetHihou"				, hihouResult, 0, 0)// 宝玉ゲット！の背景
		,new UpdateData(UpdateData.Kind.PS, "HihouRoot/ResultGetHihou/Jewel", new Vector3(135f,  -6f, 50f), 0, 0)// 宝玉のアイコン 
		,new UpdateData(UpdateData.Kind.PS, "HihouRoot/JewelText3D"			, new Vector3( 84f,  -4f, 150f), 0, 0)// 宝玉の文字列　SpriteName


		// 経験値関連
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/ResultExp"					, new Vector3(bottomResult.x, bottomResult.y, 0f), 0, 0)// 経験値リザルト下枠
		,new UpdateData(UpdateData.Kind.PK, "ResultExpBG"								, new Vector3(10f, 0f, 40f), 400, 155)  // 背景
		,new UpdateData(UpdateData.Kind.PK, "ResultExpHeader"							, new Vector3(120f, 82f, 0f), 196, 41)  // ヘッダー部分
		,new UpdateData(UpdateData.Kind.PK, "ResultExpSkill"							, new Vector3(128f, 56f, 80f), 0, 0)    // 発動術数
		,new UpdateData(UpdateData.Kind.PK, "ResultExpComDamage"						, new Vector3(128f, 34f, 80f), 0, 0)    // COMに与えたダメージ
		,new UpdateData(UpdateData.Kind.PK, "ResultExpDeckMax"							, new Vector3(128f, 12f, 80f), 0, 0)    // デッキ中の最大パワー
		,new UpdateData(UpdateData.Kind.PK, "ResultExpTotalWin"							, new Vector3(128f, -10f, 80f), 0, 0)   // 総務勝利数
		,new UpdateData(UpdateData.Kind.PK, "ResultExpSuccessWin"						, new Vector3(128f, -32f, 80f), 0, 0)   // 連続勝利数
		,new UpdateData(UpdateData.Kind.PK, "ResultExpCombo"							, new Vector3(128f, -54f, 80f), 0, 0)   // 最大コンボ数	

		// Requestまたはバトルキャンプ限定イベント
		// 討伐戦
		,new UpdateData(UpdateData.Kind.PK, "ResultExpSuccessWinSiege"					, new Vector3( 80f,  48f, 80f), 0, 0)   // 連戦勝利数	
		,new UpdateData(UpdateData.Kind.PK, "ResultExpAttackSiege"						, new Vector3( 80f,  20f, 80f), 0, 0)	// 与攻撃力
		,new UpdateData(UpdateData.Kind.PK, "ResultExpArrowSiege"						, new Vector3( 46f,  -2f, 80f), 0, 0)   // 角矢印
		,new UpdateData(UpdateData.Kind.PK, "ResultExpAttackSiegeBonus41"				, new Vector3( 80f, -36f, 80f), 0, 0)   // 賞味戦ボーナス(4-1)
		,new UpdateData(UpdateData.Kind.PK, "ResultExpAttackSiegeBonus32"				, new Vector3( 80f, -36f, 80f), 0, 0)   // 賞味戦ボーナス(3-2)
		// ギガントレイド
		,new UpdateData(UpdateData.Kind.PK, "ResultExpGiganticChain"					, new Vector3(128f, -10f, 80f), 0, 0)   // 連撃数
		,new UpdateData(UpdateData.Kind.PK, "ResultExpGiganticPoint"					, new Vector3(128f, -32f, 80f), 0, 0)   // 獲得HP
		,new UpdateData(UpdateData.Kind.PK, "ResultExpGiganticContribute"				, new Vector3(128f, -54f, 80f), 0, 0)   // 貢献度

		// 以下、数字部分。
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp"			    , new Vector3(bottomResult.x, bottomResult.y, 120f), 0, 0)

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_SkillCount"   , new Vector3(-174f,  56f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_SkillCount_New"                 , new Vector3(  27f,  54f,  -4.7f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_ComHPDamage"  , new Vector3(-174f ,  34f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_ComHPDamage_New"                , new Vector3(  27f,  32f,  -1.5f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_DeckMaxAttack"   , new Vector3(-174f,  12f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_DeckMaxAttack_New"              , new Vector3(  27f,  10f,  -2.2f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_TotalWinCount"  , new Vector3(-174f, -10f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_TotalWinCount_New"              , new Vector3(  27f, -12f,  -3f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_SuccessionWinCount", new Vector3(-174f, -32f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_SuccessionWinCount_New"         , new Vector3(  27f, -34f,  -2.2f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_ComboCount"      , new Vector3(-174f, -54f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.SS, "Result_ComboCount_New"                 , new Vector3(  27f, -56f,  -3f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_SuccessionWinCountSiege", new Vector3(-110f,  48f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_PreAttackCountSiege"   , new Vector3(-110f,  20f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_CurAttackCountSiege"   , new Vector3(-110f,   0f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_SiegeBonus"            , new Vector3(-110f, -36f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_GiganticChain"          , new Vector3(-174f, -10f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_GiganticPoint"          , new Vector3(-174f, -32f, 150f), 0, 0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Exp/Result_GiganticContribute"     , new Vector3(-174f, -54f, 150f), 0, 0)

		// Reward集
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/ResultItemBG"				, new Vector3(upperResult.x, upperResult.y, 0f), 0, 0)  // 大元の枠組み
		,new UpdateData(UpdateData.Kind.PK, "ResultItemHeader"							, new Vector3( -42f,  60f,  0f), 202, 41)// ヘッダー枠
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG0"								, new Vector3(   0f, 	0f, 40f), 122, 108)	// 背景 report01 4,0
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG1"								, new Vector3(-122f,  	0f, 40f), 122, 108)	// 背景 report01 4,-1
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG2"								, new Vector3(-244f, 	0f, 40f), 122, 108)	// 背景 report01 4,-2
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG3"								, new Vector3(-366f, 	0f, 40f), 122, 108)	// 背景 report01 4,-3
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG4"								, new Vector3(   0f, -108f, 40f), 122, 108)	// 背景 report01 3,0
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG5"								, new Vector3(-122f, -108f, 40f), 122, 108)	// 背景 report01 3,-1
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG6"								, new Vector3(-244f, -108f, 40f), 122, 108)	// 背景 report01 3,-2
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG7"								, new Vector3(-366f, -108f, 40f), 122, 108)	// 背景 report01 3,-3

		// Reward集 for Gigantic
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/ResultItemBGForGiganticKiri"			, new Vector3(upperResultKiriG.x, upperResultKiriG.y, 0f), 0, 0)// 大元の枠組み
		,new UpdateData(UpdateData.Kind.PK, "ResultItemHeaderGK"								, new Vector3( -67f,  60f,  0f), 256, 32)// ヘッダー枠
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/ResultItemBGForGiganticKiri/ChainPointTextG"	, new Vector3( -30f,  72f, 45f), 0, 0)	// 連撃獲得ポイントテキスト
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG4G"									, new Vector3(   0f, 	0f, 40f), 122, 108)	// 背景 report01 4,0
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG5G"									, new Vector3(-122f,  	0f, 40f), 122, 108)	// 背景 report01 4,-1
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG6G"									, new Vector3(-244f, 	0f, 40f), 122, 108)	// 背景 report01 4,-2
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG7G"									, new Vector3(-366f, 	0f, 40f), 122, 108)	// 背景 report01 4,-3
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/ResultItemBGForGigantic"			, new Vector3(upperResultG.x, upperResultG.y, 0f), 0, 0)// 大元の枠組み
		,new UpdateData(UpdateData.Kind.PK, "ResultItemHeaderG"									, new Vector3( -16f, -49f, 40f), 157, 32)// ヘッダー枠
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG0G"									, new Vector3(   0f, -108f, 40f), 122, 108)	// 背景 report01 3,0
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG1G"									, new Vector3(-122f, -108f, 40f), 122, 108)	// 背景 report01 3,-1
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG2G"									, new Vector3(-244f, -108f, 40f), 122, 108)	// 背景 report01 3,-2
		,new UpdateData(UpdateData.Kind.PK, "ResultItemBG3G"									, new Vector3(-366f, -108f, 40f), 122, 108)	// 背景 report01 3,-3

		// テキストノード
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode"								, new Vector3(upperResult.x, upperResult.y, 0f), 0, 0)  // 背面移動さん

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward0Text3D"				, new Vector3(  53f,  40f, 70f), 0, 0)  // 報酬+1
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward1Text3D"				, new Vector3( -69f,  40f, 70f), 0, 0)  // 報酬+2
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward2Text3D"				, new Vector3(-191f,  40f, 70f), 0, 0)  // 報酬+3
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward3Text3D"				, new Vector3(-313f,  40f, 70f), 0, 0)  // 報酬+4
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward4Text3D"				, new Vector3(  53f, -68f, 70f), 0, 0)  // 報酬+5
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward5Text3D"				, new Vector3( -69f, -68f, 70f), 0, 0)  // 報酬+6
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward6Text3D"				, new Vector3(-191f, -68f, 70f), 0, 0)  // 報酬+7
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNode/Reward7Text3D"				, new Vector3(-313f, -68f, 70f), 0, 0)  // 報酬+8

		
		// テキストノード for Gigantic
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGiganticKiri"				, new Vector3(upperResultKiriG.x, upperResultKiriG.y, 0f), 0, 0)  // 背面移動さん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGiganticKiri/Reward4Text3DG"	, new Vector3(  53f,  40f, 70f), 0, 0)  // 報酬+5
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGiganticKiri/Reward5Text3DG"	, new Vector3( -69f,  40f, 70f), 0, 0)  // 報酬+6
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGiganticKiri/Reward6Text3DG"	, new Vector3(-191f,  40f, 70f), 0, 0)  // 報酬+7
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGiganticKiri/Reward7Text3DG"	, new Vector3(-313f,  40f, 70f), 0, 0)  // 報酬+8

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGigantic"					, new Vector3(upperResultG.x, upperResultG.y, 0f), 0, 0)  // 背面移動さん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGigantic/Reward0Text3DG"	, new Vector3(  53f, -68f, 70f), 0, 0)  // 報酬+1
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGigantic/Reward1Text3DG"	, new Vector3( -69f, -68f, 70f), 0, 0)  // 報酬+2
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGigantic/Reward2Text3DG"	, new Vector3(-191f, -68f, 70f), 0, 0)  // 報酬+3
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/TextNodeForGigantic/Reward3Text3DG"	, new Vector3(-313f, -68f, 70f), 0, 0)  // 報酬+4

		// 終わり
		
		// Reward集 その数値部分
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards"				, new Vector3(upperResult.x, upperResult.y, 0f), 0, 0)  // RewardCount全体のおやじくん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount0"	, new Vector3( -50f, -42f, 150f), 0, 0)  // 報酬個数 (4,0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount0/Reward0"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (4,0)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount1"	, new Vector3(-172f, -42f, 150f), 0, 0)  // 報酬個数 (4,-1)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount1/Reward1"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (4,-1)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount2"	, new Vector3(-294f, -42f, 150f), 0, 0)  // 報酬個数 (4,-2)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount2/Reward2"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (4,-2)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount3"	, new Vector3(-416f, -42f, 150f), 0, 0)  // 報酬個数 (4,-3)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount3/Reward3"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (4,-3)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount4"	, new Vector3( -50f, -150f, 150f), 0, 0)  // 報酬個数 (3,0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount4/Reward4"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,0)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount5"	, new Vector3(-172f, -150f, 150f), 0, 0)  // 報酬個数 (3,-1)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount5/Reward5"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-1)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount6"	, new Vector3(-294f, -150f, 150f), 0, 0)  // 報酬個数 (3,-2)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount6/Reward6"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-2)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount7"	, new Vector3(-416f, -150f, 150f), 0, 0)  // 報酬個数 (3,-3)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_Rewards/Result_RewardCount7/Reward7"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-3)の x10
		
		// Reward集 その数値部分 for Gigantic
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri"					, new Vector3(upperResultKiriG.x, upperResultKiriG.y, 0f), 0, 0)  // RewardCount全体のおやじくん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount4G"	, new Vector3( -50f, -42f, 150f), 0, 0)  // (3,0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount4G/Reward4G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,0)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount5G"	, new Vector3(-172f, -42f, 150f), 0, 0)  // (3,-1)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount5G/Reward5G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-1)の

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount6G"	, new Vector3(-294f, -42f, 150f), 0, 0)  // (3,-2)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount6G/Reward6G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-2)

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount7G"	, new Vector3(-416f, -42f, 150f), 0, 0)  // (3,-3)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGiganticKiri/Result_RewardCount7G/Reward7G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-3)


		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic"					, new Vector3(upperResultG.x, upperResultG.y, 0f), 0, 0)  // RewardCount全体のおやじくん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount0G"	, new Vector3( -50f, -150f, 150f), 0, 0)  // (3,0)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount0G/Reward0G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,0)の x10
		
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount1G"	, new Vector3(-172f, -150f, 150f), 0, 0)  // (3,-1)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount1G/Reward1G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-1)の x10

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount2G"	, new Vector3(-294f, -150f, 150f), 0, 0)  // (3,-2)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount2G/Reward2G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-2)の x10

		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount3G"	, new Vector3(-416f, -150f, 150f), 0, 0)  // (3,-3)
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/FixedFonts/Result_RewardsForGigantic/Result_RewardCount3G/Reward3G"	, new Vector3( -70f, 44f,  50f), 0, 0)  // (3,-3)の x10
	
		// 最終更新Response到着メッセージ
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/MsgBG"				, new Vector3(-384f, -23f, 40f), 0, 0)   // 杯全体のおやじくん
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/MsgBG/BattlePointText"				, new Vector3( -41f,  11f,  5f), 0, 0)   // battlePoint用文字表示
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/MsgBG/ContributePointText"			, new Vector3( -41f,  -5f,  5f), 0, 0)   // contributePoin用文字表示
		// ギガントレイド用
		,new UpdateData(UpdateData.Kind.PS, "ResultRoot/BG/MsgBG/RaidBossPointText"			, new Vector3( -41f, -14f,  80f), 0, 0)   // "獲得HP"用文字表示
	};

	/// <summary>
	/// Root of the callback tree. firstUpdate adds ten groups under it, and add() places entries
	/// into a group by index. Its own callback finishes at once, so it only drives its children.
	/// </summary>
	private Timeline rootTimeline=new Timeline(0.0f);
	/// <summary>
	/// Updated every frame in Update, even before firstUpdate succeeds and after stopUpdate.
	/// SkipTask instances are attached here.
	/// </summary>
	private BattleTask rootTask=new BattleTask("rootTask");
	/// <summary>
	/// Lookups filled in Start, keyed by GameObject name. Dictionary.Add throws on a duplicate key,
	/// so two children of the same component type must not share a name.
	/// </summary>
	private Dictionary<string, GameObject> spliteMap=new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> packedSpriteMap=new Dictionary<string, GameObject>();
	/// <summary>
	/// Holds the counter component itself rather than its GameObject, so setCount can set format
	/// and targetVal directly.
	/// </summary>
	private Dictionary<string, BattleCountUpper> counterMap=new Dictionary<string, BattleCountUpper>();
	/// <summary>
	/// Filled from GameObject.Find with a fixed list of panel root names; setActivity and
	/// setRewardTextsDisactive use it.
	/// </summary>
	private Dictionary<string, GameObject> gameObjMap=new Dictionary<string, GameObject>();
	private Dictionary<string, BattleSkillBarController> skillBarMap=new Dictionary<string, BattleSkillBarController>();
	/// <summary>
	/// Key for each SpriteText; the reward, jewel and point-text helpers rely on these keys.
	/// </summary>
	private Dictionary<string, SpriteText> textMeshMap=new Dictionary<string, SpriteText>();

	private void Start() {
		// Resets the global time scale. Timeline and SkipTask count down with Time.deltaTime, so
		// any other scale would change every delay on this screen.
		Time.timeScale = 1;

		bSiege = (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Siege);
		bGigantic = (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic);

		// env may stay null here. firstUpdate looks for it again and waits until it exists.
		GameObject envObj = GameObject.Find("BattleEnvironment");
		if(envObj != null) {
			env = envObj.GetComponent<BattleEnvironment>();
		}

		// The overcrank blinker is switched off before the OvercrankButton object itself is
		// destroyed further down.
		var overcrankBlinker = ObjFinder<BattleOvercrankBtnBlinker>.FindComponent("OvercrankButton");
		if(overcrankBlinker != null) {
			overcrankBlinker.offOverCrank();
		}


		// バトル中を表示する奴を隠す
		GameObject rootObj = GameObject.Find("root");
		if(rootObj != null) {

			// The finish button is hidden until firstUpdate decides whether the player must first
			// sit through level-up animations.
			Transform tf_finishButton = rootObj.transform.FindChild("FinishButton");
			if(tf_finishButton != null) {
				finishButton = tf_finishButton.gameObject;
				finishButton.SetActiveRecursively(false);
			}
		}
		
		// Gigantic battles load a background prefab chosen by the monster's result suffix. A
		// suffix s gives "Gigantic_0001_Back_" + s, and a null or empty suffix falls back to the
		// fixed default name. If the prefab cannot be loaded, nothing is instantiated.
		if (Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic) {
			string at_id = env.getLogManager().getMonsterId();
			string suffix = Singleton<GiganticRaidBossTableAccessor>.Instance.getResultSuffix(at_id);
			
			string file_name = null;
			
			if(suffix == null || suffix == string.Empty) {
				file_name = "btl_Back_GiganticRaidBoss_001_03"; //バックグラウンド1枚目のリザルト用スタート背景
			} else {
				string prefix = "Gigantic_0001_Back_";
				file_name = prefix + suffix;
			}
			
			GameObject prefab = SceneResources.load<GameObject>(file_name);
			if( prefab != null ){
				UnityEngine.Object.Instantiate(prefab);
			}
		}
		
		// リプレイインジケータを削除	AS25675dvp
		if(rootObj != null) {
			
			Transform tf_ReplayingIcon = rootObj.transform.FindChild("ReplayingIcon");
			if(tf_ReplayingIcon != null) {
				UnityEngine.Object.Destroy(tf_ReplayingIcon.gameObject);
			}
		}

		// スキップ削除
		GameObject SkipButtonObj = GameObject.Find("SkipButton");
		if(SkipButtonObj != null) {
			UnityEngine.Object.Destroy(SkipButtonObj);
		}

		// オーバークランク削除
		GameObject OvercrankButtonObj = GameObject.Find("OvercrankButton");
		if(OvercrankButtonObj != null) {
			UnityEngine.Object.Destroy(OvercrankButtonObj);
		}

		if(rootObj != null) {
			// The replay button is re-enabled on the result screen after the skip and overcrank
			// controls are removed.
			UIButton ReplayBtn = rootObj.transform.FindChild("ReplayBtn").GetComponent<UIButton>();
			if(ReplayBtn != null) {
				ReplayBtn.controlIsEnabled = true;
				ReplayBtn.gameObject.SetActiveRecursively(true);
			}
		}

		// Reuses a scene-wide texture manager if one exists, otherwise creates a fresh one, so
		// texMng is never null past this point.
		GameObject texMngObj = GameObject.Find("BattleTextureManager");
		if(texMngObj==null) {
			texMngObj = new GameObject("BattleTextureManager");
			texMngObj.AddComponent<BattleTextureManager>();
		}

		texMng = texMngObj.GetComponent<BattleTextureManager>();
		// Registers the empty-card texture under the default "_1_02" name. firstUpdate requests
		// that name for card slots whose character is not valid.
		Texture tex = SceneResources.load<Texture>("result_empty_card_001");
		texMng.addTexture(BattleFixedTables.getDefaultTextureName("_1_02"),tex);

		itemsTableAccessor = Singleton<ItemsTableAccessor>.Instance;

		// Hashに登録
		SimpleSprite[] spriteArr = GetComponentsInChildren<SimpleSprite>();
		// GetComponentsInChildren without includeInactive returns only active objects. All five
		// registrations therefore run before setAllInformationOff hides anything, and children
		// that are inactive at this point never enter the maps.
		BattleDebug.Log(spriteArr.GetLength(0).ToString() + " splites detected in ResultRoot.", debugId);
		for(int i=0; i<spriteArr.GetLength(0); i++) {
			GameObject spriteObject = spriteArr[i].gameObject;
			string name = spriteObject.name;
			BattleDebug.Log("Splite: " + name, debugId);
			spliteMap.Add(name, spriteObject);
		}

		// Hashに登録
		PackedSprite[] pSpriteArr = GetComponentsInChildren<PackedSprite>();
		BattleDebug.Log(pSpriteArr.GetLength(0).ToString()+" packed splites detected in ResultRoot.", debugId);
		for(int i=0; i<pSpriteArr.GetLength(0); i++) {
			GameObject packedSpriteObject = pSpriteArr[i].gameObject;
			string name = packedSpriteObject.name;
			BattleDebug.Log("PackedSplite: " + name, debugId);
			packedSpriteMap.Add(name, packedSpriteObject);
		}

		// Hashに登録
		BattleCountUpper[] countArr = GetComponentsInChildren<BattleCountUpper>();
		BattleDebug.Log(countArr.GetLength(0).ToString() + " counter detected in ResultRoot.", debugId);
		for(int i=0; i<countArr.GetLength(0); i++) {
			GameObject counterObject = countArr[i].gameObject;
			string name = counterObject.name;
			BattleDebug.Log("Counter: " + name, debugId);
			// Stores the counter component itself, unlike the sprite maps, which store
			// GameObjects.
			counterMap.Add(name, countArr[i]);
		}

		// Hashに登録
		BattleSkillBarController[] SkillBarArr = GetComponentsInChildren<BattleSkillBarController>();
		BattleDebug.Log(SkillBarArr.GetLength(0).ToString() + " skill bars detected in ResultRoot.", debugId);
		for(int i=0; i<SkillBarArr.GetLength(0); i++) {
			GameObject skillBarObject = SkillBarArr[i].gameObject;
			string name = skillBarObject.name;
			BattleDebug.Log("Skill Bar: " + name, debugId);
			skillBarMap.Add(name, SkillBarArr[i]);
		}

		// Hashに登録
		SpriteText[] spriteTextArr=GetComponentsInChildren<SpriteText>();
		BattleDebug.Log(spriteTextArr.GetLength(0).ToString() + " text mesh detected in ResultRoot.", debugId);
		for(int i=0; i<spriteTextArr.GetLength(0); i++) {
			GameObject spriteTextObject = spriteTextArr[i].gameObject;
			string name = spriteTextObject.name;
			BattleDebug.Log("TextMesh: " + name, debugId);
			// The text names are written both to BattleDebug and to the Unity console.
			Debug.Log(name);
			textMeshMap.Add(name, spriteTextArr[i]);
		}
		
		// Hashに登録
		string[] gameObjNameArr={
			"ResultItemBG",
			"Result_Rewards",
			"TextNode",
			"ResultItemBGForGigantic",
			"ResultItemBGForGiganticKiri",
			"Result_RewardsForGigantic",
			"Result_RewardsForGiganticKiri",
			"TextNodeForGigantic",
			"TextNodeForGiganticKiri",
		};
		// GameObject.Find searches the whole scene and returns only active objects. Each of these
		// panel roots must be active and uniquely named when Start runs, or null is stored for it.
		foreach(string gameObjName in gameObjNameArr) {
			Debug.Log(gameObjName);
			gameObjMap.Add(gameObjName, GameObject.Find(gameObjName));
		}

		// ＣＯＭメインテクスチャまち
		texMng.requestTexture(BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, 4, "_3_01"), (Texture bustTex)=>{
			spliteMap["TaishoBustUp"].renderer.material.mainTexture=bustTex;
		});

		// Outside boss battles, each of the five cards gets a win (O) or loss (X) prefab placed at
		// an offset from its skill bar. For example, i=0 pairs with "SkillBar04", the same name
		// firstUpdate builds with the "D2" format. If the bar is not registered, the prefab is
		// still created but left unparented at its default position.
		if(!env.getLogManager().isBossBattle()) {
			for(int i=0; i<5; i++) {
				GameObject resultPrefab=null;
				if(env.getLogManager().isAttackerWin(i)) {
					resultPrefab=(GameObject)Instantiate(SceneResources.load<GameObject>("btl_UI_CardResult_O_001"));
				} else {
					resultPrefab=(GameObject)Instantiate(SceneResources.load<GameObject>("btl_UI_CardResult_X_001"));
				}
				string barName="SkillBar0"+(4-i).ToString();
				if(skillBarMap.ContainsKey(barName)) {
					BattleSkillBarController bar=skillBarMap[barName];
					resultPrefab.transform.position=bar.transform.position+new Vector3(80, -84, 30);
					resultPrefab.transform.parent=bar.transform.gameObject.transform;
				}
			}
		}

		WebApiClient apiclient = ServiceLocator<WebApiClient>.Instance;
		// Clears the building type ID on the shared API client and resets the cached raid-boss
		// building ID to "none".
		apiclient.BuildingTypeId = string.Empty;
		Singleton<BattleGiganticRaidBossCache>.Instance.buildingId = "none";		// 挑戦先のIDを忘れる

		// All marks start hidden. The timeline later shows exactly one win or lose mark, plus
		// raid-boss messages where they apply.
		setActivity("WinMark", false);
		setActivity("CompWinMark", false);
		setActivity("LoseMark", false);
		setActivity("RaidBossLoseMark", false);
		setActivity("RaidBossMsg", false);
		setActivity("RaidBossMsgFriend", false);
		setJewelTextActive(false);
		// Hides reward text slots 0 to 7 in both the plain and "G" variants. A slot whose name is
		// not registered only logs a warning.
		for(int i=0; i<8; i++) {
			setRewardTextActive(i, false, string.Empty);
		}
		for (int i = 0; i < 8; i++) {
			setRewardTextActive(i, false, "G");
		}

		// This must run after map registration, because it hides objects and also rebuilds the
		// hierarchy. It must also run before the category-specific calls below, which switch on
		// only their own panels.
		setAllInformationOff();

		var category = Singleton<BattleCategory>.Instance.category;
		// Gigantic is listed here, but bGigantic is tested first, so Gigantic battles never reach
		// the quest branch.
		bool isQuestCategory = (false
                || category == BattleCategory.Category.Akirasetsu
                || category == BattleCategory.Category.Enemy
                || category == BattleCategory.Category.Boss
                || category == BattleCategory.Category.KingMonster
                || category == BattleCategory.Category.OutBreak
                || category == BattleCategory.Category.Gigantic
			);

		if(bSiege) {
			setSiegeModeInformation(env.getLogManager().getResult());
		} else if(bGigantic){
			setGiganticModeInformation(env.getLogManager().getResult());
		} else if(isQuestCategory){
			setQuestModeInformation();
		} else {
			setDefaultInformation();
		}
	}

	/// <summary>
	/// Hides every panel that any category might show, then rebuilds the hierarchy. The category
	/// setters in Start reactivate only their own subset.
	/// </summary>
	private void setAllInformationOff() {
		string[] names={
			"ResultExpArrowSiege",
			"ResultExpAttackSiege",
			"ResultExpBG",
			"ResultExpCombo",
			"ResultExpComDamage",
			"ResultExpDeckMax",
			"ResultExpHeader",
			"ResultExpSkill",
			"ResultExpSuccessWin",
			"ResultExpSuccessWinSiege",
			"ResultExpTotalWin",
			"ResultExpAttackSiegeBonus32",
			"ResultExpAttackSiegeBonus41",
			"ResultExpGiganticChain",
			"ResultExpGiganticPoint",
			"ResultExpGiganticContribute",
			"ResultItemBG",
			"Result_Rewards",
			"TextNode",
			"ResultItemBGForGigantic",
			"ResultItemBGForGiganticKiri",
			"Result_RewardsForGigantic",
			"Result_RewardsForGiganticKiri",
			"TextNodeForGigantic",
			"TextNodeForGiganticKiri",
			"Result_ComboCount",
			"Result_ComboCount_New",
			"Result_ComHPDamage",
			"Result_ComHPDamage_New",
			"Result_CurAttackCountSiege",
			"Result_DeckMaxAttack",
			"Result_DeckMaxAttack_New",
			"Result_PreAttackCountSiege",
			"Result_SkillCount",
			"Result_SkillCount_New",
			"Result_SuccessionWinCount",
			"Result_SuccessionWinCount_New",
			"Result_SuccessionWinCountSiege",
			"Result_TotalWinCount",
			"Result_TotalWinCount_New",
			"Result_SiegeBonus",
			"Result_GiganticChain",
			"Result_GiganticPoint",
			"Result_GiganticContribute",
		};
		foreach(string name in names) {
			setActivity(name, false);
		}

		// The direct indexers require RaidBossPointText, BattlePointText and ContributePointText
		// to be registered SpriteTexts; a missing one throws KeyNotFoundException.
		SpriteText raidPointText = textMeshMap["RaidBossPointText"];
		raidPointText.gameObject.SetActiveRecursively(false);

		SpriteText VsBattlePointText = textMeshMap["BattlePointText"];
		SpriteText VsContributePointText = textMeshMap["ContributePointText"];
		VsBattlePointText.gameObject.SetActiveRecursively(false);
		VsContributePointText.gameObject.SetActiveRecursively(false);

		// builderHierarchy is reached only through this call, so the hierarchy is built once per
		// Start.
		builderHierarchy();
	}

	/// <summary>
	/// Creates ResultRoot and HihouRoot under this transform, moves the existing panels under them,
	/// scales and places them, then applies ssdata and the category and layout adjustments. The
	/// reparenting must come first, because PS paths in ssdata name the new tree.
	/// </summary>
	private void builderHierarchy() {
		// 階層構造を作成
		resultRoot_ = new GameObject("ResultRoot");
		resultRoot_.transform.parent = transform;
		resultRoot_.transform.localPosition = new Vector3(0, 0, 0);
		// 大元
		transform.FindChild("BG").parent = resultRoot_.transform;
		transform.FindChild("FixedFonts").parent = resultRoot_.transform;
		transform.FindChild("TextNode").parent = resultRoot_.transform;
		transform.FindChild("TextNodeForGiganticKiri").parent = resultRoot_.transform;
		transform.FindChild("TextNodeForGigantic").parent = resultRoot_.transform;

		hihouRoot_ = new GameObject("HihouRoot");
		hihouRoot_.transform.parent = transform;
		hihouRoot_.transform.localPosition = new Vector3(0, 0, 0);

		// These lookups already go through ResultRoot, so they depend on the reparenting just
		// above. They move the jewel background and text under HihouRoot, where their ssdata paths
		// expect them.
		transform.FindChild("ResultRoot/BG/ResultGetHihou").parent = hihouRoot_.transform;
		transform.FindChild("ResultRoot/TextNode/JewelText3D").parent = hihouRoot_.transform;
		MakeMiscComponent.changeSpriteText24to18(transform.FindChild("ResultRoot/BG/MsgBG/BattlePointText")		.GetComponent<SpriteText>());
		MakeMiscComponent.changeSpriteText24to18(transform.FindChild("ResultRoot/BG/MsgBG/ContributePointText")	.GetComponent<SpriteText>());
		// RaidBossPointText starts directly under this transform and is moved under MsgBG. Its
		// ssdata entry "ResultRoot/BG/MsgBG/RaidBossPointText" only resolves after this move.
		transform.FindChild("RaidBossPointText").GetComponent<SpriteText>().transform.parent = transform.FindChild("ResultRoot/BG/MsgBG");
		// Both roots share BattleEnvironment.orthoScaleBias on x and y. Their children keep their
		// local positions, which scale with the root.
		resultRoot_.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1.0f);
		{
			BattleCategory.Category category = Singleton<BattleCategory>.Instance.category;
			int base_height;
			if(category == BattleCategory.Category.Gigantic) {
				base_height=-52;
			} else {
				base_height = -34;
			}
			// x = -353 + 488 * bias / 2 + 8. For example, bias 1 gives -353 + 244 + 8 = -101, and
			// bias 1.5 gives -353 + 366 + 8 = 21. y is -52 for Gigantic and -34 otherwise.
			resultRoot_.transform.localPosition =
				new Vector3(-353 + (488 * BattleEnvironment.orthoScaleBias / 2f) + 8, base_height, 0);
		}
		hihouRoot_.transform.localScale = new Vector3(BattleEnvironment.orthoScaleBias, BattleEnvironment.orthoScaleBias, 1.0f);

		{
			// WinMarkNode's x depends on layout and category: Low uses 332 for Gigantic and 304
			// otherwise, and every other layout uses 260 and 247. y stays -61.
			Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
			switch(layout) {
				case Configs.LayoutType.Low:
					if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic)	{
						transform.FindChild("WinMarkNode").localPosition = new Vector3(332, -61, 0);
					} else {
						transform.FindChild("WinMarkNode").localPosition = new Vector3(304, -61, 0);
					}
					break;
				default:
					if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic)	{
						transform.FindChild("WinMarkNode").localPosition = new Vector3(260, -61, 0);
					} else {
						transform.FindChild("WinMarkNode").localPosition = new Vector3(247, -61, 0);
					}
					break;
			}
		}
		// Walks ssdata from its last entry to its first. Each entry writes only its own object's
		// local transform, so the visiting order does not change the final layout.
		for( int i = ssdata.Length; i-- > 0; ) {
			switch(ssdata[i].kind_) {
				case UpdateData.Kind.SS:
				{
					// The continue moves on to the next ssdata entry, because it sits inside the
					// for loop, not just the switch. A name that is not registered is therefore
					// skipped.
					if(!spliteMap.ContainsKey(ssdata[i].name_)) continue;
					SimpleSprite spr = spliteMap[ssdata[i].name_].GetComponent<SimpleSprite>();
					// A positive size calls Setup with the table's width and height. Otherwise
					// SetSize reapplies the sprite's current width and height.
					if(ssdata[i].width_>0 && ssdata[i].height_>0) {
						spr.Setup(ssdata[i].width_, ssdata[i].height_, new Vector2(0.0f, ssdata[i].height_), new Vector2(ssdata[i].width_, ssdata[i].height_));
					}
					else {
						spr.SetSize(spr.width, spr.height);
					}

					spr.gameObject.transform.localPosition = ssdata[i].localPos_;
				}
				break;
				case UpdateData.Kind.PK:
				{
					if(!packedSpriteMap.ContainsKey(ssdata[i].name_)) continue;
					PackedSprite spr = packedSpriteMap[ssdata[i].name_].GetComponent<PackedSprite>();
					if(ssdata[i].width_>0 && ssdata[i].height_>0) {
						// PackedSprite entries with a size (backgrounds and headers) are set up
						// with exactly that width and height.
						spr.Setup(ssdata[i].width_, ssdata[i].height_);
					}
					else {
						spr.SetSize(spr.width, spr.height);
					}

					spr.gameObject.transform.localPosition = ssdata[i].localPos_;
				}
				break;
				case UpdateData.Kind.PS:
				{
					// FindChild accepts a slash path relative to this transform. A path that does
					// not resolve leaves the object where it was.
					Transform tf = transform.FindChild(ssdata[i].name_);
					if(tf != null) {
						tf.localPosition = ssdata[i].localPos_;
					}
				}
				break;
			}
		}
		// 狩猟戦のリザルトはボスエリアバナーで隠れないように表示位置を修正する	
		switch(Singleton<BattleCategory>.Instance.category){
		// In Low layout, quest categories (including Gigantic) lift the three regular reward roots
		// to y 131 instead of upperResult's 156. This overrides the ssdata positions set just
		// above, so it must stay after the loop.
		case BattleCategory.Category.Enemy: 
		case BattleCategory.Category.Boss :
		case BattleCategory.Category.KingMonster:
		case BattleCategory.Category.OutBreak:
		case BattleCategory.Category.Akirasetsu:
		case BattleCategory.Category.Gigantic:
			Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
			switch(layout) {
			case Configs.LayoutType.Low:
				string[] path = {
					"ResultRoot/FixedFonts/Result_Rewards",
					"ResultRoot/TextNode",
					"ResultRoot/BG/ResultItemBG"
				};
				for(int i = 0; i < path.Length; ++i) {
					Transform tf=transform.FindChild(path[i]);
					tf.localPosition=new Vector3(upperResult.x, 131f, 0f);
				}
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Removes the two roots built by builderHierarchy. The null checks cover the case where
	/// builderHierarchy never ran.
	/// </summary>
	private void destroy() {
		if(resultRoot_ != null) {
			UnityEngine.Object.Destroy(resultRoot_);
		}
		if(hihouRoot_ != null) {
			UnityEngine.Object.Destroy(hihouRoot_);
		}
	}

	private void OnDestroy() {
		destroy();
	}

	/// <summary>
	/// Shows the siege panels and seeds both power counters with prevPower. The "current" counter
	/// therefore starts from the old value and counts up to afterPower when setSiegeModeEvents sets
	/// its target.
	/// </summary>
	private void setSiegeModeInformation(BattleLogManager.Result result) {
		string[] names={
			"ResultItemBG",
			"Result_Rewards",
			"TextNode",
			"ResultExpBG",
			"ResultExpHeader",
			"ResultExpArrowSiege",
			"ResultExpAttackSiege",
			"ResultExpSuccessWinSiege",
			"Result_CurAttackCountSiege",
			"Result_PreAttackCountSiege",
			"Result_SuccessionWinCountSiege",
		};
		foreach(string name in names) {
			setActivity(name, true);
		}

		// GameObject.Find only sees active objects, so these lookups depend on setActivity having
		// just activated both counters.
		GameObject pre_obj=GameObject.Find("Result_PreAttackCountSiege");
		GameObject cur_obj=GameObject.Find("Result_CurAttackCountSiege");
		BattleCountUpper preC=pre_obj.GetComponent<BattleCountUpper>();
		BattleCountUpper currentC = cur_obj.GetComponent<BattleCountUpper>();
		preC.setInit(result.siege.prevPower);
		currentC.setInit(result.siege.prevPower);

		//報酬ボーナスの有無を設定
		bool s_bonus = (result.siege.bonus > 0);
		if(s_bonus) {
			//ボーナスの種類（X-X）も設定する
			int aWinCount = env.getLogManager().getAttackerWinCount();
			if (aWinCount == 3)
			{
				setActivity("ResultExpAttackSiegeBonus32", s_bonus);
			}
			else if (aWinCount == 4)
			{
				setActivity("ResultExpAttackSiegeBonus41", s_bonus);
			}

			setActivity("Result_SiegeBonus", s_bonus);
		}
		else
		{
			setActivity("ResultExpAttackSiegeBonus32", false);
			setActivity("ResultExpAttackSiegeBonus41", false);
			setActivity("Result_SiegeBonus", false);
		}
	}

	/// <summary>
	/// Shows the Gigantic panels. The lower reward block is shown here, while the upper "Kiri"
	/// block is activated later by showGiganticRewards only when chain rewards exist. The chain
	/// counter is reset to 0 so it counts up from zero.
	/// </summary>
	private void setGiganticModeInformation(BattleLogManager.Result result) {
		string[] names={
			"ResultItemBGForGigantic",
			"Result_RewardsForGigantic",
			"TextNodeForGigantic",
			"TextNodeForGiganticKiri",
			"ResultExpBG",
			"ResultExpSkill",
			"ResultExpComDamage",
			"ResultExpDeckMax",
			"ResultExpGiganticChain",
			"ResultExpGiganticPoint",
			"ResultExpGiganticContribute",
			"Result_ComHPDamage",
			"Result_SkillCount",
			"Result_DeckMaxAttack",
			"Result_GiganticChain",
			"Result_GiganticPoint",
			"Result_GiganticContribute",
		};
		foreach(string name in names) {
			setActivity(name, true);
		}

		BattleCountUpper cnt=ObjFinder<BattleCountUpper>.FindComponent("Result_GiganticChain");
		cnt.setInit(0);
	}

	/// <summary>
	/// Shows the default (non-quest, non-siege, non-Gigantic) panel set, which includes the
	/// total-win and consecutive-win rows.
	/// </summary>
	private void setDefaultInformation() {
		string[] names={
			"ResultItemBG",
			"Result_Rewards",
			"TextNode",
			"ResultExpBG",
			"ResultExpComDamage",
			"ResultExpDeckMax",
			"ResultExpHeader",
			"ResultExpSkill",
			"ResultExpSuccessWin",
			"ResultExpTotalWin",
			"Result_ComHPDamage",
			"Result_DeckMaxAttack",
			"Result_SkillCount",
			"Result_SuccessionWinCount",
			"Result_TotalWinCount",
		};
		foreach(string name in names) {
			setActivity(name, true);
		}
	}

	/// <summary>
	/// Shows the quest panel set, which is the default set without the total-win and
	/// consecutive-win rows.
	/// </summary>
	private void setQuestModeInformation() {
		string[] names={
			"ResultItemBG",
			"Result_Rewards",
			"TextNode",
			"ResultExpBG",
			"ResultExpComDamage",
			"ResultExpDeckMax",
			"ResultExpHeader",
			"ResultExpSkill",
			"Result_ComHPDamage",
			"Result_DeckMaxAttack",
			"Result_SkillCount",
		};
		foreach(string name in names) {
			setActivity(name, true);
		}
	}

	// 初回更新起動
	private bool firstUpdate() {
		
		// Returns false while env, its log manager or the result is missing, and Update calls it
		// again next frame. Nothing below runs until all three exist, and once it returns true it
		// is never called again.
		if(env == null) {
			GameObject envObj = GameObject.Find("BattleEnvironment");
			if(envObj==null) {
				return false;
			}
			env = envObj.GetComponent<BattleEnvironment>();
		}
		
		BattleLogManager logManager = env.getLogManager();
		if(logManager==null) {
			return false;
		}
		
		BattleLogManager.Result result=logManager.getResult();
		if(result==null) {
			return false;
		}

		// ローカルユーザーステータス表示設定
		ServiceLocator<GloabalObjectRead>.Instance.setStatusVisible(true);

		// オートプレイ設定ボタンをオンにする
		ServiceLocator<GloabalObjectRead>.Instance.setOptionVisible(true);

		ServiceLocator<GloabalObjectRead>.Instance.VisibleStatusObject(false);

		//敵が勝った時は音楽を止める
		if(!(logManager.isAttackerBattleWinner())) {
			// BGM is stopped only when the attacker did not win the battle.
			ServiceLocator<SoundPlayer>.Instance.bgmStopWWW(2.0f);
		}

		// Textureの切り替えのマチ
		for(int i=0; i<5; i++) {
			// The loop variable is copied because a C# for variable is shared by all iterations;
			// the async callback would otherwise see i after the loop ends (5). Slot i maps to
			// attacker character 4 - i, so Card0 shows character 4. A slot whose character is not
			// valid shows the empty-card texture registered in Start.
			int infoId = i;
			string texName=BattleFixedTables.getTexChangeGameObjectName(BattleLogManager.Target.Attacker, 4-infoId, "_1_02");
			if(!logManager.isValidateCharacter(0, 4-infoId)) {
				texName=BattleFixedTables.getDefaultTextureName("_1_02");
			}

			texMng.requestTexture(texName, (tex)=>{
				spliteMap["Card"+infoId.ToString()].renderer.material.mainTexture = tex;
			});
		}

		// グループを10個追加しておく
		for(int i=0,cnt=10; i<cnt; i++) {
			rootTimeline.add(new Timeline(0.0f));
		}

		if(bSiege) {
			setSiegeModeEvents(result);
		} else if(bGigantic) {
			setGiganticModeEvents(result);
		} else {
			setDefaultEvents(result);
		}

		// スキルバーの初期化
		GameObject SkillBarTaskManagerGameObject = new GameObject("SkillBarTaskManager");
		BattleSkillBarTaskManager SkillBarTaskManager = SkillBarTaskManagerGameObject.AddComponent<BattleSkillBarTaskManager>();
		for(int i=0; i<5; i++) {
			for(int j=0; j<3; j++) {
				// Bar order is reversed: i=0 gives "SkillBar04", and i=4 gives "SkillBar00". Every
				// value the lambdas use is declared inside the loop body, so each closure keeps
				// its own copy.
				int skill_order = 4-i;
				string skillBarName = "SkillBar" + skill_order.ToString("D2");
				int order = i;
				int sk = j;
				int init = result.getSkillInitRatio(order, sk);
				int last = result.getSkillAfterRatio(order, sk);
				int level_up = result.getSkillLevelUpCount(order, sk);
				string initSkillName = logManager.getInitSkillName(0, order, sk);

				// A slot whose initial skill is "none", or whose skill fails validateSkill, is
				// hidden and gets no timeline entries.
				if(initSkillName == "none" ||						// アビリティ取得ハッシュのバリューがnone または SkillNum以上のTurn数だった場合
				  !result.validateSkill(order, sk)) {				// スキルバーを作らない
					setSkillBarActivity(skillBarName, sk, false);
					continue;
				}
				// Skill IDs are turned into display text in two steps: the skill table gives a
				// message key, and the message table gives the text.
				initSkillName = Singleton<SkillTableAccessor>.Instance.getName(initSkillName);
				initSkillName = Singleton<MessageTableAccessor>.Instance.getMessage(initSkillName);
				
				string evolvSkillName = result.getEvolvSkillName(order, sk);
				bool isEvolvSkill = (evolvSkillName != "none") ? true : false;
				if(isEvolvSkill)
				{
					evolvSkillName = Singleton<SkillTableAccessor>.Instance.getName(evolvSkillName);
					evolvSkillName = Singleton<MessageTableAccessor>.Instance.getMessage(evolvSkillName);
				}

				// スキルバーアクティベート
				add(0, 0.0f, () => {
					return initSkillBar(skillBarName, sk, result.validateSkill(order, sk), init);
				});

				// スキルバーをアニメさせる
				add(0, 0.05f*(i*5+j), () => {
				return setSkillBar(SkillBarTaskManager, skillBarName, order, sk, level_up*100 + last, initSkillName, isEvolvSkill, evolvSkillName);
				});
			}
		}

		// win判定
		if(logManager.isAttackerBattleWinner()) {
            if(logManager.isCompleteWin()) {
				add(0, 1.0f, () => {
					var spr = spliteMap["CompWinMark"].GetComponent<SimpleSprite>();
					spr.Setup(spr.width, spr.height, new Vector2(0, 127), new Vector2(290, 127));
					return setActivity("CompWinMark", true);
				});
	        } else {
				add(0, 1.0f, () => {
                    var spr = spliteMap["WinMark"].GetComponent<SimpleSprite>();
                    spr.Setup(spr.width, spr.height, new Vector2(0, 127), new Vector2(290, 127));
                    return setActivity("WinMark", true);
                });
            }
			// マーク出てきたら喜ぶボイス
			add(0, 1.50f, () => {
				return setVoice(true);
			});
			add(0, 1.0f, () => {
				return setSE("se086");
			});
		} else {
			// Akirasetsu and Gigantic losses show RaidBossLoseMark at once. Only Akirasetsu adds a
			// message at 2.0 s, choosing RaidBossMsg or RaidBossMsgFriend by FriendHelp. Other
			// categories show LoseMark.
			if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu || 
			   Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic) {
				add(0, 0.0f, () => {
					var spr = spliteMap["RaidBossLoseMark"].GetComponent<SimpleSprite>();
					spr.Setup(spr.width, spr.height, new Vector2(0, 0), new Vector2(480, 210));
					return setActivity("RaidBossLoseMark", true);
				});
				if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu) {
					if(!Singleton<BattleCategory>.Instance.FriendHelp) {
						add(0, 2.0f, () => {
							var spr = spliteMap["RaidBossMsg"].GetComponent<SimpleSprite>();
							spr.Setup(spr.width, spr.height, new Vector2(0, 0), new Vector2(512, 64));
							return setActivity("RaidBossMsg", true);
						});
					}
					else {
						add(0, 2.0f, () => {
							var spr = spliteMap["RaidBossMsg"].GetComponent<SimpleSprite>();
							spr.Setup(spr.width, spr.height, new Vector2(0, 0), new Vector2(512, 64));
							return setActivity("RaidBossMsgFriend", true);
						});
					}
				}
			} else {
				add(0, 0.0f, () => {
                    var spr = spliteMap["LoseMark"].GetComponent<SimpleSprite>();
                    spr.Setup(spr.width, spr.height, new Vector2(0, 127), new Vector2(290, 127));
                    return setActivity("LoseMark", true);
                });
			}
			// マーク出てきたら申し訳ないボイス
			add(0, 1.5f, () => {
				return setVoice(false);
			});
			// Loss sounds: se087 at 1.0 s, the loss voice and se044 at 1.5 s.
			add(0, 1.0f, () => {
				return setSE("se087");
			});
			add(0, 1.5f, () => {
				return setSE("se044");
			});
		}

		// Payment and bonus items are merged into a new dictionary, summing counts for matching
		// IDs. For example, payment {a:2} and bonus {a:3, b:1} give {a:5, b:1}. A null bonus
		// leaves just the payment copy.
		Dictionary<string, int>itemDict = result.payment.items;

		Dictionary<string, int> itemDict_Marged=new Dictionary<string, int>();
		foreach(KeyValuePair<string, int> item in itemDict) {
			itemDict_Marged.Add(item.Key, item.Value);
		}

		if(result.bonus!=null) {
			foreach(KeyValuePair<string, int> item in result.bonus.items) {
				if(itemDict_Marged.ContainsKey(item.Key)) {
					int combine=item.Value+itemDict_Marged[item.Key];
					itemDict_Marged[item.Key]=combine;
				} else {
					itemDict_Marged.Add(item.Key, item.Value);
				}
			}
		}

		// In Gigantic battles, the merged payment and bonus items fill the lower block (slots 0 to
		// 3). The addition (chain) items fill the upper block from slot 4, and are then also
		// folded into the merged dictionary.
		if(bGigantic) {
			showGiganticRewards(itemDict_Marged, result.addition.items);

			foreach(KeyValuePair<string, int> item in result.addition.items) {
				if(itemDict_Marged.ContainsKey(item.Key)) {
					int combine=item.Value+itemDict_Marged[item.Key];
					itemDict_Marged[item.Key]=combine;
				} else {
					itemDict_Marged.Add(item.Key, item.Value);
				}
			}
		} else {
			showNormalRewards(itemDict_Marged);
		}

		//リザルト後に反映される筈のリソースをここで反映する
		BattleLogManager.ConsumptionResources cons_res=logManager.getConsumptionResources(BattleLogManager.Target.Attacker);
		if(Singleton<BattleCategory>.Instance.category != BattleCategory.Category.Replay &&
		   !Singleton<BattleReplayData>.Instance.isInnerReplayMode() &&
		   cons_res.bValidate) {

			// 画面側のリソース表示増減値修正
			UserStatus status = Singleton<UserStatus>.Instance;
			foreach(string key in cons_res.amounts.Keys) {
				BattleLogManager.ConsumptionResources.Amount res_amount=cons_res.amounts[key];
				status.setResourceValue(key, res_amount.amount);
			}
		}

		// Rewards and inbox items are processed in three batches (main, bonus, addition), and only
		// for live battles with env.useFullDebug off.
		if(Singleton<BattleCategory>.Instance.category != BattleCategory.Category.Replay &&
      	   !Singleton<BattleReplayData>.Instance.isInnerReplayMode() && 
		   !env.useFullDebug) {

			// user_statusのresource情報の更新+プレゼントボックスの更新
			Hashtable h_rewardItems 	= result.getRewardHash();
			Hashtable h_rewardToInboxItems  = result.getRewardToInboxHash();
			RewardProcessor.processAll(h_rewardItems, h_rewardToInboxItems);
			//3+1ドーピングなどのボーナスリワードや連撃報酬
			RewardProcessor.processAll(result.getBonusRewardHash()   , result.getBonusToInboxHash());
			RewardProcessor.processAll(result.getAdditionRewardHash(), result.getAdditionToInboxHash());

		}

		StatusView userInfo = StatusView.Instance;
		// When a level-up is pending, the finish button stays hidden while every level-up plays in
		// turn. After that, the button reappears and a SkipTask fires setSkip one second later.
		if(userInfo != null && userInfo.canLevelup) {

			finishButton.SetActiveRecursively(false);

			// レベルアップの局面のみ時間コンパクト化＆自動スキップ起動
			checkUserLevelUp(()=> {

				finishButton.SetActiveRecursively(true);

				rootTask.addChild(new SkipTask(this, 1.0f), true);
			});
		} else {
			// Without a level-up, the finish button is shown at once and setSkip is queued 2.0 s
			// into the timeline.
			finishButton.SetActiveRecursively(true);
			add(0, 2.0f, () => {
				return setSkip();
			});
		}

		if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Akirasetsu) {
			long API_Let_RaidBossPoint = result.raidBossPoint;

			// Akirasetsu shows the raid-boss point total through a message-table format string.
			SpriteText satelliteText = textMeshMap["RaidBossPointText"];
			satelliteText.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_RAIDBOSS_POINT"), API_Let_RaidBossPoint.ToString());

			satelliteText.gameObject.SetActiveRecursively(true);
		}
		
		// 対戦の場合
		if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.VS ||
		   Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Tenkawakeme) {
			SpriteText VsBattlePointText = textMeshMap["BattlePointText"];
			SpriteText VsContributePointText = textMeshMap["ContributePointText"];
			VsBattlePointText.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_BATTLE_POINT"), result.attackerBattlePoint);
			VsContributePointText.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_CONTRIBUTE_POINT"), result.attackerBattlePoint);

			VsBattlePointText.gameObject.SetActiveRecursively(true);
			VsContributePointText.gameObject.SetActiveRecursively(true);
		}
		else if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Strategy) {
			SpriteText cntBP = textMeshMap["BattlePointText"];
			SpriteText cnt = textMeshMap["ContributePointText"];
			cntBP.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_STRATEGY_PALM"), result.strategy.palm);
			cnt.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_STRATEGY_DAMAGE"),
																result.strategy.damage, result.strategy.preNum, result.strategy.postNum);

			cntBP.gameObject.SetActiveRecursively(true);
			cnt.gameObject.SetActiveRecursively(true);
		}

		if(Singleton<BattleCategory>.Instance.category == BattleCategory.Category.Gigantic) {
			// The chain text appears only when result.addition exists and its first chainId is not
			// "none".
			if(result.addition != null && result.addition.chainId[0] != "none") {
				SpriteText cnt = textMeshMap["ChainPointTextG"];
				//獲得貢献度ポイントがあれば表示改修情報を付与する
				if(result.addition.bonusContributePoint[0] > 0) {
					//初撃（1個目）の情報
					cnt.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_GIGANTICCHAIN_CONTBONUS"),
																result.addition.chainBonus[0], result.addition.bonusContributePoint[0]);
					// 低画質時に定型文のラインを追加する
					Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
					bool create_line;
					// create_line starts false only in Low layout. There, the first extra line
					// also pushes the gauge back and adds a black board sprite. The flag then
					// becomes true, so the board is made at most once.
					switch(layout) {
					case Configs.LayoutType.Low:
						create_line = false;
						break;
					default:
						create_line = true;
						break;
					}
					//表示テキスト情報を書く
					for(int i = 1; i < 3; ++i) {
						if(result.addition.bonusContributePoint[i] > 0) {
							if(create_line == false) {
								// "btl_Gauge_R_001(Clone)"をCounter_B付属物てことでズラす
								GameObject bar = GameObject.Find("btl_Gauge_R_001(Clone)");
								if(bar != null) {
									Vector3 pos = bar.transform.position;
									// The gauge's world z is set to the chain text's z minus 830,
									// keeping its x and y.
									bar.transform.position = new Vector3(pos.x, pos.y, (cnt.transform.position.z - 10) - 820);
									GameObject line = MakeMiscComponent.makeSprite("board");			// 奥側のanimationの黒帯
									Transform tr = line.transform;
									tr.parent = cnt.transform.parent;
									tr.localScale = Vector3.one;
									tr.localPosition = new Vector3(-184, 85, -1);
									tr.rotation = Quaternion.Euler(0, 180f, 0);
									Sprite line_sprite = line.GetComponent<Sprite>();
									line_sprite.width = 488.0f;
									line_sprite.height = 60.0f;
									create_line = true;
								}
							}
							// "font18"をコピーしてテキストを表示、下に向かってコピーコンストラクトしていく
							GameObject prefab_font18 = SceneResources.load<GameObject>("font18");
							if(null != prefab_font18) {
								GameObject clone = UnityEngine.Object.Instantiate(prefab_font18) as GameObject;
								clone.transform.parent = cnt.transform.parent;
								clone.transform.localScale = Vector3.one;
								Vector3 pos = cnt.transform.localPosition;
								pos.y += 20 * (i);
								clone.transform.localPosition = pos;

								SpriteText spr_txt = clone.GetComponent<SpriteText>();
								if(null != spr_txt) {
									spr_txt.SetAlignment(SpriteText.Alignment_Type.Left);

									spr_txt.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_GIGANTICCHAIN_CONTBONUS"),
										result.addition.chainBonus[i], result.addition.bonusContributePoint[i]);

									spr_txt.Anchor = SpriteText.Anchor_Pos.Upper_Left;
									spr_txt.transform.rotation = Quaternion.Euler(0, 180f + 0, 0);
								}
							}
						}
					}
				} else {
					// Without a contribute bonus, one line shows only the chain count.
					cnt.Text = string.Format(Singleton<MessageTableAccessor>.Instance.getMessage("BATTLE_VIEWER_MSG_GIGANTICCHAIN"), result.addition.chain);
				}

				cnt.gameObject.SetActiveRecursively(true);
			}
		}

		// BOSSバトルの場合、HPゲージの表示をする
		if(logManager.isBossBattle()) {
			GameObject hpGauge = GameObject.Find("BattleHPGaugeManager");
			if(hpGauge != null) {
				BattleLogManager.HPResult hpResult = logManager.getHPResult();
				BattleHPGaugeManager mng = hpGauge.GetComponent<BattleHPGaugeManager>();
				mng.search();
				mng.setMaxHP(0, hpResult.attack.maxHP);
				mng.setHP(0, hpResult.attack.remainHP);
				mng.setColor(0, new Color(1F, 1F, 1F, 1.0F));

				mng.setMaxHP(1, hpResult.defence.maxHP);
				if(hpResult.defence.remainHP < 0) {
					mng.setHP(1, hpResult.defence.maxHP + hpResult.defence.remainHP);
					mng.setColor(1, new Color(0.5F, 0F, 0.0F, 1.0F));
				} else {
					mng.setHP(1, hpResult.defence.remainHP);
					mng.setColor(1, new Color(1F, 1F, 1F, 1.0F));
				}

				mng.updateState();
			}
		}

		return true;
	}

	/// <summary>
	/// All four siege counters start together, 0.5 s after the timeline begins.
	/// </summary>
	private void setSiegeModeEvents(BattleLogManager.Result result) {
		add(0, 0.5f, () => {
			return setCount("Result_PreAttackCountSiege",result.siege.prevPower, false);
		});
		add(0, 0.5f, () => {
			return setCount("Result_CurAttackCountSiege", result.siege.afterPower, false);
		});
		add(0, 0.5f, () => {
			return setCount("Result_SuccessionWinCountSiege", result.siege.consecutiveWin, false);
		});
		// 賞味戦ボーナス
		add(0, 0.5f, () => {
			return setCount("Result_SiegeBonus", result.siege.bonus, false);
		});
	}

	/// <summary>
	/// All six Gigantic counters start together at 0.5 s. Damage and max attack go through the long
	/// overload, capped at 13 digits.
	/// </summary>
	private void setGiganticModeEvents(BattleLogManager.Result result) {	
		add(0, 0.5f , () => { return setCount("Result_SkillCount", result.record.skillCount, false); });
		add(0, 0.5f , () => { return setCount("Result_ComHPDamage", result.record.totalDamage, false ,13); });
		add(0, 0.5f , () => { return setCount("Result_DeckMaxAttack", result.record.maxAttack, false, 13); });
		
		// 討伐戦関連
		add(0, 0.5f , () => { return setCount("Result_GiganticChain", result.addition.chain, false); });
		add(0, 0.5f , () => { return setCount("Result_GiganticPoint", result.addition.punishPoint, false); });
		add(0, 0.5f , () => { return setCount("Result_GiganticContribute", result.addition.contributePoint, false); });
	}

	/// <summary>
	/// The default counters start one after another every 0.5 s. Each NEW flag appears at the same
	/// moment as its counter and uses the same result.record.bNew. Boss battles skip the two
	/// win-count rows.
	/// </summary>
	private void setDefaultEvents(BattleLogManager.Result result) {
		add(0, 0.500f , () => { return setCount("Result_SkillCount", result.record.skillCount, false); });
		add(0, 1.000f , () => { return setCount("Result_ComHPDamage", result.record.totalDamage, false ,13); });
		add(0, 1.500f , () => { return setCount("Result_DeckMaxAttack", result.record.maxAttack, false,13); });

		if(!env.getLogManager().isBossBattle()) {
			add(0, 2.000f , () => { return setCount("Result_TotalWinCount", result.record.totalWin, false); });
			add(0, 2.500f , () => { return setCount("Result_SuccessionWinCount", result.record.consecutiveWin, false); });
		}

		// 戦力UP!NEW情報ギミック設定
		add(0, 0.5f , () => { return setNew("Result_SkillCount_New", result.record.bNew); });
		add(0, 1.0f , () => { return setNew("Result_ComHPDamage_New", result.record.bNew); });
		add(0, 1.5f , () => { return setNew("Result_DeckMaxAttack_New", result.record.bNew); });
		if(!env.getLogManager().isBossBattle()) {
			add(0, 2.0f , () => { return setNew("Result_TotalWinCount_New", result.record.bNew); });
			add(0, 2.5f , () => { return setNew("Result_SuccessionWinCount_New", result.record.bNew); });
		}
	}

	/// <summary>
	/// Puts one item into reward slot id, or into the jewel panel, and returns how many slots it
	/// used (0 or 1). The caller adds the return value to id, so jewels do not take up a slot.
	/// safix picks the plain or "G" set of objects.
	/// </summary>
	private int setReward(int id, string itemId, int itemNum, string safix, bool ignoreJewel) {
		//アイテムのアイコンをセット
		string texName = itemsTableAccessor.getIconName(itemId);
		string Url =AssetPathConverter.convertUnity3dUrl(texName);
		string category = itemsTableAccessor.getCategory(itemId);
		string name = itemsTableAccessor.getName(itemId);
		// The URL is built before "_01" is added. Only the texture name passed to the loader
		// carries the suffix.
		texName+="_01";

		// With ignoreJewel set, as in every Gigantic call, jewels go down the normal slot path
		// instead.
		if(category=="jewel" && !ignoreJewel) {
			ServiceLocator<AsyncAssetLoader>.Instance.load(Url, texName, string.Empty, (Texture2D texture) => {
				if(texture!=null) {
					setJewelIcon(texture);
					// The alpha control and animation are added to HihouRoot when the icon
					// arrives. The "FadeOut" clip is registered from ResultJewelWindowSp and
					// played.
					SpriteRootAlphaControl alphaControl=hihouRoot_.AddComponent<SpriteRootAlphaControl>();
					Animation jewelAnim = hihouRoot_.AddComponent<Animation>();
					jewelAnim.AddClip(SceneResources.load<AnimationClip>("ResultJewelWindowSp"), "FadeOut");
					jewelAnim.Play("FadeOut");
				} else {
					BattleDebug.LogError("Jewel Icon is not found. ["+texName+"]");
				}
			});

			add(0, 0.0f, () => {
				return setJewelText(name + string.Empty + string.Empty);
			});

			setActivity("ResultGetHihou", true);
			setActivity("Jewel", true);
			setJewelTextActive(true);

			// 宝玉はインクリメントしない。
			return 0;
		} else {
			ServiceLocator<AsyncAssetLoader>.Instance.load(Url, texName, string.Empty, (Texture2D texture) => {
				if(texture != null) {
					setRewardIcon(id, texture, safix);
				} else {
					BattleDebug.LogError("Reawerd Icon is not found. ["+texName+"]");
				}
			});

			add(0, 0.0f , () => {
				return setRewardText(id, name + string.Empty, safix);
			});
			setRewardTextActive(id, true, safix);

			// Items in the "parameter" category show the bare number. Other categories keep the
			// counter's own format.
			bool use_X_mark = (category == "parameter") ? false : true;

			// Count-ups are staggered by slot: slot 3 starts at 0.9 s, slot 7 at 2.1 s.
			add(0, id*0.3f, () => {
				return setCount("Result_RewardCount"+id.ToString()+safix, itemNum, use_X_mark);
			});
		}

		return 1;
	}

	private void showNormalRewards(Dictionary<string, int> itemDict_Marged) {
		setActivity("ResultGetHihou", false);	// いつもの汎用テキストはなしで行く
		setActivity("Jewel", false);			// 装備品かなんかのアイコンをとりあえず消しておく

		setRewardTextsDisactive("TextNode");

		// Non-jewel items fill slots 0, 1, 2 in dictionary order. For example, {jewel, a, b} puts
		// a in slot 0 and b in slot 1. Slots beyond those present in the scene only produce
		// warnings from the helpers.
		int id = 0;
		foreach(KeyValuePair<string, int> item in itemDict_Marged) {
			id += setReward(id, item.Key, item.Value, string.Empty, false);
		}
	}

	/// <summary>
	/// Main items go into the lower block from slot 0, and chain items into the upper "Kiri" block
	/// from slot 4. The upper block is shown only when there is at least one chain item.
	/// </summary>
	private void showGiganticRewards(Dictionary<string, int> itemDict_Marged, Dictionary<string, int> chain_itemDict_Marged) {
		setActivity("ResultGetHihou", false);	// いつもの汎用テキストはなしで行く
		setActivity("Jewel", false);			// 装備品かなんかのアイコンをとりあえず消しておく
		
		setRewardTextsDisactive("TextNodeForGigantic");
		setRewardTextsDisactive("TextNodeForGiganticKiri");

		int id = 0;
		foreach(KeyValuePair<string, int> item in itemDict_Marged) {
			id += setReward(id, item.Key, item.Value, "G", true);		// 報酬ID ... 0, 1, 2, 3 (表示するキリと使うやつごとに0から)
		}
		
		if(chain_itemDict_Marged.Count > 0) {
			setActivity("ResultItemBGForGiganticKiri", true);
			setActivity("Result_RewardsForGiganticKiri", true);
			
			// Starting at 4 matches the upper block's object names (Reward4G to Reward7G). Chain
			// items therefore never overwrite slots 0 to 3 used by main items.
			id = 4;		// 0からのIDをきりに使うのと連撃に使うと衝突する
			foreach(KeyValuePair<string, int> item in chain_itemDict_Marged) {
				id += setReward(id, item.Key, item.Value, "G", true);		// 報酬ID ... 4, 5, 6, 7 (表示するキリと使うやつごとに0から)
			}
		}
	}

	/// <summary>
	/// Plays every pending level-up in turn: each finished animation calls back here, and the check
	/// repeats until canLevelup is false. Then ret runs once. A missing StatusView calls ret
	/// straight away.
	/// </summary>
	private void checkUserLevelUp(CheckDelegate ret) {
		// UserStatusのLEVEL表示レベルアップ　ここから  UserStatus... +コールバック
		StatusView userInfo = StatusView.Instance;
		if(userInfo != null && userInfo.canLevelup) {
			userInfo.startLevelup(false, () => {
				checkUserLevelUp(ret);
			});
		} else {
			ret();
		}
	}

	/// <summary>
	/// Only firstUpdate runs until it succeeds. From the next frame on, the timeline advances
	/// unless stopUpdate has been called. rootTask runs every frame regardless.
	/// </summary>
	private void Update() {
		if(bFirstUpdate) {
			if(firstUpdate()) {
				bFirstUpdate = false;
			}
		} else {
			// 各リザルト系のUpdateはここにかく
			if(!bStopUpdate) {
				rootTimeline.update();
			}
		}

		rootTask.update();
	}

	/// <summary>
	/// A countdown node. Once time reaches zero, its callback is called every update until it
	/// returns true, and its children are updated on the same frames. A node reports completion
	/// only when its callback has finished and all its children have been removed.
	/// </summary>
	private class Timeline
	{
		public delegate bool Callback();

		Callback callback;
		List<Timeline> children = new List<Timeline>();
		public float time;

		bool bEndMe = false;

		/// <summary>
		/// A child's countdown only advances while its parent is running its delegates. Delays are
		/// therefore measured from when the parent's time ran out, not from when the child was
		/// added.
		/// </summary>
		public Timeline(float time, Callback callback) {
			this.time = time;
			this.callback = callback;
		}

		public Timeline(float time) {
			this.time = time;
			// Default callback that finishes at once, used for the root and the ten groups, which
			// only host children.
			this.callback = ()=>{ return true; };
		}

		bool runDelegates() {
			if(!bEndMe) {
				bEndMe = callback();
			}

			int cnt = 0;
			// i is not advanced after a removal, because the next child has shifted into position
			// i.
			for(int i = 0; i < children.Count; ) {
				if(children[i].update()) {
					children.Remove(children[i]);
				} else {
					cnt++;
					i++;
				}
			}

			// エントリーが0件ならtrue 1件でも残ってたならfalseを返す
			return bEndMe && cnt == 0;
		}

		public void add(Timeline child) {
			children.Add(child);
		}

		/// <summary>
		/// No bounds check; add() checks the index against size() before calling this.
		/// </summary>
		public Timeline get(int i) {
			return children[i];
		}

		public int size() {
			return children.Count;
		}

		public bool update() {
			time-=Time.deltaTime;
			// Time keeps falling below zero after expiry, which has no effect: every update past
			// that point runs the delegates.
			if(time<=0.0f) {
				return runDelegates();
			}
			
			return false;
		}
	}

	/// <summary>
	/// Entries for a group index that does not exist are dropped without a message. A group whose
	/// entries have all finished is removed from the root, so later calls would shift onto another
	/// group or be dropped.
	/// </summary>
	private void add(int groupId, float time, Timeline.Callback callback) {
		if(groupId>=rootTimeline.size()) {
			return;
		}
		rootTimeline.get(groupId).add(new Timeline(time, callback));
	}

	/// <summary>
	/// Starts a counter's count-up by setting its target. With use_X_Mark false the format becomes
	/// "{0:d}", otherwise the counter keeps its existing format. A missing counter is logged, and
	/// the method still returns true so a timeline entry never retries.
	/// </summary>
	private bool setCount(string name, int val, bool use_X_Mark) {
		BattleCountUpper upper=getCounter(name);
		if(upper!=null) {
			if(!use_X_Mark) {
				upper.format = "{0:d}";
			}
			upper.targetVal=val;
		} else {
			BattleDebug.Log("not detected counter [" + name + "]", debugId);
		}

		return true;
	}

	private bool setCount(string name, long val, bool use_X_Mark ,int digit) {
		//表示桁数を超える値は切り捨てて、桁数内の最大値に収める
		double lg = Math.Log10(val);
		if(lg > digit) {																	
			val = (long)(Math.Pow(10, digit) - 1);						
		}

		BattleCountUpper upper=getCounter(name);
		if(upper!=null) {
			if(!use_X_Mark) {
				upper.format = "{0:d}";
			}
			upper.targetVal=val;
		} else {
			BattleDebug.Log("not detected counter [" + name + "]", debugId);
		}

		return true;
	}

	/// <summary>
	/// Does nothing unless skip mode is enabled. Otherwise it calls onFinishBattle on the
	/// SkipButtonObserver's BattleSkipBtn, if that object is found. It always returns true, so
	/// timeline and SkipTask callers finish after one call.
	/// </summary>
	private bool setSkip() {
		if(!BattleEnvironment.getSkipModeEnable()) {
			return true;
		}

		//	スキップボタンの機能がどこかにあるはずだから探す
		GameObject skipButton=GameObject.Find("SkipButtonObserver");
		if(skipButton) {
			BattleSkipBtn btnController=skipButton.GetComponent<BattleSkipBtn>();
			btnController.onFinishBattle();	//	完了メソッドを勝手に呼ぶ --> あとはボタン側でやってくれるはず
		}
		return true;
	}

	/// <summary>
	/// Shows or hides a NEW marker directly from the record's flag.
	/// </summary>
	private bool setNew(string name, bool isNew) {
		setActivity(name, isNew);
		return true;
	}

	/// <summary>
	/// Waits the given seconds of Time.deltaTime and then calls setSkip on the manager. It reports
	/// true from innerExecute on the frame it fires, and false while waiting.
	/// </summary>
	private class SkipTask : BattleTask
	{
		BattleResultManager manager;
		float remainTime;

		public SkipTask(BattleResultManager manager, float time) : base("SkipTask") {
			this.manager = manager;
			this.remainTime = time;
		}

		protected override bool innerExecute() {
			remainTime -= Time.deltaTime;
			if(0.0f >= remainTime) {
				manager.setSkip();
				return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Checks the maps in a fixed order (sprites, packed sprites, counters, panel roots) and
	/// applies the change to the first match only. Unknown names are ignored. It always returns
	/// true, so it can serve as a one-shot timeline callback.
	/// </summary>
	private bool setActivity(string name, bool isActive) {
		if(spliteMap.ContainsKey(name)) {
			spliteMap[name].active = isActive;
		} else if(packedSpriteMap.ContainsKey(name)) {
			packedSpriteMap[name].active = isActive;
		} else if(counterMap.ContainsKey(name)) {
			counterMap[name].gameObject.SetActiveRecursively(isActive);
		} else if(gameObjMap.ContainsKey(name)) {
			gameObjMap[name].gameObject.SetActiveRecursively(isActive);
		}
		
		return true;
	}

	private BattleCountUpper getCounter(string name) {
		if(counterMap.ContainsKey(name)) {
			return counterMap[name];
		}

		return null;
	}

	/// <summary>
	/// Returns false for an unknown bar; firstUpdate ignores that result.
	/// </summary>
	private bool setSkillBarActivity(string name, int id, bool activity) {
		if(!skillBarMap.ContainsKey(name)) {
			return false;
		}
		skillBarMap[name].setActivity(id, activity);
		return true;
	}

	/// <summary>
	/// Returns false for an unknown bar. As a timeline callback, that keeps the entry rerunning
	/// every frame.
	/// </summary>
	private bool initSkillBar(string name, int id, bool visibility, int val) {
		if(!skillBarMap.ContainsKey(name)) {
			return false;
		}
		skillBarMap[name].init(id, visibility, val);
		return true;
	}

	/// <summary>
	/// Returns true even for an unknown bar, so the animation entry finishes instead of retrying.
	/// </summary>
	private bool setSkillBar(BattleSkillBarTaskManager skillBarTaskManager, string name, int order, int id, int val, string initSkillName, bool isEvolution, string evolvSkillName ) {
		if(!skillBarMap.ContainsKey(name)) {
			return true;
		}
		skillBarMap[name].setup(skillBarTaskManager, order, id, val, initSkillName, isEvolution, evolvSkillName);
		return true;
	}

	private bool setRewardIcon(int id, Texture tex, string safix) {
		// The sprite name follows the slot and suffix, for example "Reward5G".
		string name = "Reward" + id.ToString() + safix;
		if(!spliteMap.ContainsKey(name)) {
			BattleDebug.LogWarning("RewardIcon Sprite didn't found.");
			return true;
		}
		spliteMap[name].renderer.material.mainTexture=tex;

		return true;
	}

	private bool setJewelIcon(Texture tex) {
		string name = "Jewel";
		if(!spliteMap.ContainsKey(name)) {
			BattleDebug.LogWarning("JewelIcon Sprite didn't found.", debugId);
			return true;
		}
		spliteMap[name].renderer.material.mainTexture=tex;
		return true;
	}

	private bool setJewelText(string name) {
		if(!textMeshMap.ContainsKey("JewelText3D")) {
			BattleDebug.LogWarning("Jewel Text didn't found.", debugId);
			return true;
		}

		textMeshMap["JewelText3D"].Text=name;

		return true;
	}

	private bool setJewelTextActive(bool isActive) {
		if(!textMeshMap.ContainsKey("JewelText3D")) {
			BattleDebug.LogWarning("Jewel Text didn't found.", debugId);
			return true;
		}

		textMeshMap["JewelText3D"].gameObject.SetActiveRecursively(isActive);

		return true;
	}

	private bool setRewardText(int id, string name, string safix) {
		// The text name follows the slot and suffix, for example "Reward2Text3DG".
		string txName = "Reward" + id.ToString() + "Text3D" + safix;
		if(!textMeshMap.ContainsKey(txName)) {
			BattleDebug.LogWarning("Jewel Text didn't found.", debugId);
			return true;
		}

		textMeshMap[txName].Text=name;

		return true;
	}

	private bool setRewardTextActive(int id, bool isActive, string safix) {
		string stName = "Reward" + id.ToString() + "Text3D" + safix;
		if(!textMeshMap.ContainsKey(stName)) {
			BattleDebug.LogWarning("Reward Text didn't found.", debugId);
			return true;
		}

		textMeshMap[stName].gameObject.SetActiveRecursively(isActive);

		return true;
	}

	/// <summary>
	/// Hides every SpriteText under a registered panel root. It returns false if the root was never
	/// registered in gameObjMap.
	/// </summary>
	private bool setRewardTextsDisactive(string objName) {
		if(!gameObjMap.ContainsKey(objName)) {
			return false;
		}

		// objnameの下のすべてのText3Dを消えるようにする
		GameObject gm = gameObjMap[objName];
		SpriteText[] texts = gm.GetComponentsInChildren<SpriteText>();
		foreach(SpriteText spr in texts) {
			spr.gameObject.SetActiveRecursively(false);
		}

		return true;
	}

	/// <summary>
	/// Builds a one-off voice event for the win or loss scene and runs its update once,
	/// immediately.
	/// </summary>
	private bool setVoice(bool isAttackerWin) {
		var scene = isAttackerWin ? VoiceTableAccessor.VoiceScene.VsWon : VoiceTableAccessor.VoiceScene.VsLost; 
		var voice = new BattleEventListBase.PlayVoice(0, 4, scene);
		voice.update ();
		return true;
	}

	private bool setSE(string se) {
		ServiceLocator<SoundPlayer>.Instance.sePlay (se);
		return true;
	}
	
	private bool intro() {
		return true;
	}

	/// <summary>
	/// Freezes rootTimeline from the next frame on. rootTask, and so any pending SkipTask, keeps
	/// running.
	/// </summary>
	public void stopUpdate() {
		bStopUpdate = true;
	}
}
