/*
 * Reads numeric settings from the "defines.json" table, one entry per key with its number under
 * "value". The constructor loads the table at once, and setup repeats that load. Each getter looks
 * up a fixed key and returns 0 when the key has no entry, so a missing setting can't be told apart
 * from a setting of zero. Numbers are read as boxed doubles and truncated to int, except the
 * politic recovery point, which keeps its fraction.
 */
using System.Collections;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// defines.json のアクセサ
/// </summary>
public class DefinesTableAccessor : TableAccessorCore 
{
	/// <summary>
	/// 定義情報ファイル名
	/// </summary>
	const string tableFilename_g = "defines.json";

	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public DefinesTableAccessor() : base()
	{
		// Because the table loads in the constructor, it is ready as soon as an instance exists.
		setup();
	}
	
	/// <summary>
	/// ファイルからデータを読み込みます
	/// </summary>
	public void setup()
	{
		reset(tableFilename_g, "defines");
	}
	
	#region アクセサメソッド
	
	/// <summary>
	/// クエストの回復ポイント
	/// </summary>
	/// <returns></returns>
	public int getQuestRecoveryPoint()
	{
		Hashtable h = get("quest_recovery_point");
		if(h == null)	{	return 0;	}
		
		// The value must be unboxed as double before the cast, since unboxing a boxed double
		// straight to int throws InvalidCastException. The cast then truncates toward zero, so 3.7
		// gives 3 and -1.5 gives -1. Values outside int range give an unspecified result in
		// unchecked code rather than an error.
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// クエストの消費ポイント
	/// </summary>
	public int getQuestExpendPoint()
	{
		Hashtable h = get("quest_expend_point");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// BP回復ポイント
	/// </summary>
	public int getBattleRecoveryPoint()
	{
		Hashtable h = get("battle_recovery_point");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// BP消費ポイント
	/// </summary>
	public int getBattleExpendPoint()
	{
		Hashtable h = get("battle_expend_point");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// VP回復ポイント
	/// </summary>
	public double getPoliticRecoveryPoint()
	{
		Hashtable h = get("politic_recovery_point");
		if(h == null)	{	return 0;	}
		
		// There is no int cast here, so a stored 0.5 comes back as 0.5; the missing-key 0 is
		// widened to double.
		return (double)h["value"];
	}
	
	/// <summary>
	/// VP消費ポイント
	/// </summary>
	public int getPoliticExpendPoint()
	{
		Hashtable h = get("politic_expend_point");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 自動徴税(政治)ポイント
	/// </summary>
	public int getAutoHarvestPoint()
	{
		Hashtable h = get("politic_auto_harvest_point");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// ユーザー名の最小文字数
	/// </summary>
	public int getUserMinLength()
	{
		Hashtable h = get("username_min_length");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// ユーザー名の最大文字数
	/// </summary>
	public int getUserMaxLength()
	{
		Hashtable h = get("username_max_length");
		// Configs.Container is checked on each call, not cached.
		if (ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga) {
			// For the ymbga container, the ymbga key replaces the plain one entirely: if only the
			// plain key exists, this returns 0 rather than falling back.
			h = get("username_max_length_ymbga");
		}
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 物件名最小文字数
	/// </summary>
	public int getMapNameMinLength()
	{
		Hashtable h = get("mapname_min_length");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 物件名最大文字数
	/// </summary>
	public int getMapNameMaxLength()
	{
		Hashtable h = get("mapname_max_length");
		if (ServiceLocator<Configs>.Instance.Container == Configs.ContainerType.ymbga) {
			// The same rule applies as for the user name limit: the ymbga key alone decides the
			// result for that container.
			h = get("mapname_max_length_ymbga");
		}
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// マッチングできる最低人数
	/// </summary>
	public int getMinMatchingUser()
	{
		// The key read here is the matching cache update threshold, not a key named after minimum
		// users.
		Hashtable h = get("matching_cache_update_threshold");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 物件の耐久力が無限の際の値 
	/// </summary>
	public int getInfiniteDurability()
	{
		Hashtable h = get("infinite_building_durability");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 友達数の警告数
	/// </summary>
	public int getFriendLimitWarningCount()
	{
		Hashtable h = get("friend_limit_warn_count");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 魂の上限 
	/// </summary>
	public int getSoulLimit()
	{
		Hashtable h = get("soul_limit");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 依頼を送れる上限
	/// </summary>
	public int getFriendSendOrderMax()
	{
		Hashtable h = get("friendoffer_send_max");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 依頼を送られる上限
	/// </summary>
	public int getFriendRecieveOrderMax()
	{
		Hashtable h = get("friendoffer_receive_max");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// レイドボスに必要なBP
	/// </summary>
	public int getRaidBossCostBP(bool isOwner)
	{
		Hashtable h;
		// isOwner picks between the owner and friend keys, and each falls back to 0 on its own.
		if (isOwner)
		{
			h = get("raidboss_need_point_owner");
		}
		else
		{
			h = get("raidboss_need_point_friend");
		}
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 傭兵の販売価格
	/// </summary>
	public int getMercenaryPrice()
	{
		// Unlike most keys here, this key and the voice change key are camelCase and must match
		// the JSON spelling exactly.
		Hashtable h = get("mercenaryPrice");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// ボイスチェンジの価格
	/// </summary>
	public int getCharacterVoiceChangePrice()
	{
		Hashtable h = get("voiceChangePrice");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 奉納可能石高
	/// </summary>
	public int getScaleKokudakaForDedication()
	{
		Hashtable h = get("scale_kokudaka_for_dedication");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// プレイヤーレベル限界値
	/// </summary>
	public int getlevelLimit()
	{
		Hashtable h = get("level_limit");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	public int getCharacterGradeLimit()
	{
		Hashtable h = get("character_grade_limit");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	public int getEquipGradeLimit()
	{
		Hashtable h = get("equip_grade_limit");
		if(h == null)	{	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// 領土合戦_プレイヤー総合順位ボーナスの獲得上限値取得
	public int getTurfWarTotalRankingBonusLimit() {
			
		Hashtable h = get("turfwar_total_ranking_bonus_limit");
		
		if (h == null) {
			return 0;
		}
		
		return (int)(double)h["value"];
	}
	
	/// 攻城戦_プレイヤー総合順位ボーナスの獲得上限値取得 
	public int getSiegeTotalRankingBonusLimit() {
		
		Hashtable h = get("siege_total_ranking_bonus_limit");
		
		if (h == null) {
			return 0;
		}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 情報件数取得
	/// </summary>
	/// <returns>情報件数</returns>
	/// <param name="platformName">PlatformName</param>
	public int getTipsCount(string platformName)
	{
		// The key is built by appending platformName, so "ios" reads "tips_count_ios"; an unknown
		// platform gives 0.
		Hashtable h = get("tips_count_" + platformName);
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 受信箱に上限値を取得
	/// </summary>
	/// <returns>情報件数</returns>
	public int getInboxLimit(){
		// inbox_limit follows the same missing-key rule, so an absent entry reads as a limit of 0.
		Hashtable h = get("inbox_limit");
		if(h == null){	return 0;	}

		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// MINOカップの割合の上限値取得
	/// </summary>
	public int getVsMinoMaxRatio(){
		// All four MINO cup getters read keys that start with "macro_provision_", not names that
		// mention the cup.
		Hashtable h = get("macro_provision_max_ratio");
		if(h == null){	return 0;	}

		return (int)(double)h["value"];
	}

	/// <summary>
	/// MINOカップの割合の下限値取得
	/// </summary>
	public int getVsMinoMinRatio(){
		// The min and max ratio keys are read independently; nothing here checks that the min is
		// not above the max.
		Hashtable h = get("macro_provision_min_ratio");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}

	/// <summary>
	/// MINOカップの下限値取得
	/// </summary>
	public int getVsMinoMinCount(){
		Hashtable h = get("macro_provision_min_count");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}

	/// <summary>
	/// MINOカップの上限値取得
	/// </summary>
	public int getVsMinoMaxCount(){
		Hashtable h = get("macro_provision_max_count");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// キャラ倉庫初期数取得
	/// </summary>
	public int getStorageInitCount(){
		Hashtable h = get("default_extend_character_store");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// ミッションが開始される上限値
	/// </summary>
	public int getMissionOpenLimit()
	{
		Hashtable h = get("mission_open_limit");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 施設をグレードアップできる上限値
	/// </summary>
	public int getBuildingGradeCap()
	{
		// Fractional grade caps from the table are truncated, so 4.9 gives a cap of 4.
		Hashtable h = get("building_grade_cap");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// レッスンを無効にするアピールレベルの差
	/// </summary>
	public int getLessonAppealLevel()
	{
		Hashtable h = get("politic_lesson_appeal_level");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	/// <summary>
	/// 砲撃地形に必要なBP
	/// </summary>
	public int getFireCannonBattlePoint()
	{
		// The last getter follows the same shape: a fixed key, 0 when missing, and a truncated
		// double otherwise.
		Hashtable h = get("fire_cannon_battle_point");
		if(h == null){	return 0;	}
		
		return (int)(double)h["value"];
	}
	
	#endregion アクセサメソッド
}
