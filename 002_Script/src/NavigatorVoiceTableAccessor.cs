/*
 * Reads navigator voice rows from navigatorVoice.json. Each row stores a list of voice file names
 * under the numeric value of a VoiceScene. getvoiceFileNamesList and getVoiceFileNames do the same
 * lookup, and getVoiceFileNamesRandam picks one entry of that list at random.
 */
using UnityEngine;
using System.Collections;

/**
 * ナビゲータVoiceテーブルアクセサクラス. */
public class NavigatorVoiceTableAccessor : TableAccessorCore
{
	public enum VoiceScene {
		/// <summary>
		/// Invalid is 0 and never yields a list. The other members count up from 1, and that number
		/// as a string is the field name in each row, so reordering members changes which list each
		/// one reads.
		/// </summary>
		Invalid = 0,
		FirstGreeting,				//		初回挨拶					2
		NormalGreeting,				//		通常挨拶						1
		TenkaStart,					//	天下統一メール送信時	4011
		GenkiStart,					//	統一力アップメール送信時4012
		EventStart,					//	イベント開催メール送信時4040
		Attack,						//	攻撃メール送信時		4001
		Calling,					//	援軍依頼メール送信時	4000
		Wish,						//	お願いメール送信時
		Wish2,
		ItemUse,					//	アイテム使用時			4604
		Select,						//	送信先等を選択時						1901007
		Confirm,					//	送信内容の確認時
		HarvestAll,					//	全収穫したとき
		BuildingStart,				//	建築を開始するとき
		OptionSelect,				//	エリアの状態を見る時			
		PlayerSelect,				//	プレイヤー情報を見る時			
		kuziSelect,					//	掘り起こしを選択した時
		Exile,						//	嫌いページ
		NoActionPoint,				//	天下統一P不足
		FriendMap,					//	フレンド地図
		Report,						//	戦報到着
		Acknowledge,				//	承認
		Admiration,					//	感心
		Assent,						//	同意
		Apologize,					//	詫び
		Remonstrate,				//	諫言
		Blessing,					//	祝詞
		Sad,						//	悲
		Angry,						//	怒り
		Celebrate,					//	祝賀
	}
	
	/// <summary>
	/// Equals the number of VoiceScene members including Invalid, which is 31; it must be kept in
	/// step when members are added.
	/// </summary>
	public const int VoiceSceneCount_ = 31;
	private const string tableFilename_g = "navigatorVoice.json";
	private const string tableName_g     = "navigatorVoice";
	
	/**
	 * コンストラクタ. */
	public NavigatorVoiceTableAccessor()
	{
		this.setup();
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	public void setup()
	{
		this.reset(tableFilename_g, tableName_g);
	}
	
	/// <summary>
	/// 声優名を得る.
	/// </summary>
	public string getVoiceActorName(string key) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return string.Empty;
		}
		
		return (string)item["voiceActorName"];
	}

	public ArrayList getVoiceFileNames(string key, VoiceScene scene) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return null;
		}
		
		if (scene == VoiceScene.Invalid) {
			return null;
		}
		
		// FirstGreeting (1) reads field "1" and Celebrate (30) reads field "30".
		return (ArrayList)item[((int)scene).ToString()];
	}
	
	public ArrayList getvoiceFileNamesList(string key, VoiceScene scene) {
		Hashtable item = this.get(key);
		
		if (item == null) {
			return null;
		}
		
		if (scene == VoiceScene.Invalid) {
			return null;
		}
		
		return (ArrayList)item[((int)scene).ToString()];
	}
	
	public string getVoiceFileNamesRandam(string key, VoiceScene scene) {
		ArrayList item = getvoiceFileNamesList(key, scene);
		
		if (item == null) {
			return null;
		}
		
		// With int bounds, Random.Range excludes the upper bound, so a list of 4 names gives an
		// index from 0 to 3.
		int index = Random.Range (0, item.Count);
		
		return (string)item[index];
	}
}
