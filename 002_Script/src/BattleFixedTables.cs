using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 文字列でのリソースロードが多いので文字列取得値を関数にしてまとめるためのクラス
/// </summary>
public class BattleFixedTables : object
{
	private static Dictionary<string, int> box;
	private static Dictionary<string, int> boy;

	/// <summary>
	/// 味方キャラクター画像の名前取得
	/// </summary>
	/// <param name="order">順番</param>
	/// <returns>画像名</returns>
	public static string getFiendTextureName(int order)
	{
		return "Friend_BustUp_" + order;
	}

	/// <summary>
	/// 背景画像の名前作成
	/// </summary>
	/// <param name="type">背景の種類</param>
	/// <returns>背景の名前</returns>
	public static string getBGName( string type )
	{
		switch( type )
		{
			case "questBG":	return "BG_Quest";
		}

		// Any type other than questBG falls back to the default background name.
		return "__default_BG__";
	}

	/// <summary>
	/// テクスチャーの名前を返却
	/// </summary>
	/// <param name="type">種類</param>
	/// <returns>テクスチャーの名前</returns>
	public static string getDefaultTextureName( string type )
	{
		switch( type )
		{
			case "_3_01": return "__default_bustup__";	// バストアップ画像
			case "_1_03": return "__default_cardlarge__";	// カード画像（大）
			case "_1_02": return "__default_cardsmall__";	// カード画像（中）
		}

		// Unknown types get a fixed placeholder name rather than null.
		return "________";
	}

	/// <summary>
	/// ボイス名取得
	/// </summary>
	/// <param name="target">デバイスのどちらサイドにいるかを示すenum</param>
	/// <param name="order">上から何番目か</param>
	/// <param name="type">ボイスタイプ</param>
	/// <returns>ボイス名</returns>
	public static string getVoiceName( BattleLogManager.Target target,
		int order, VoiceTableAccessor.VoiceScene type )
	{
		// Only Attacker maps to the attacker; every other target value is treated as the defender.
		if( target == BattleLogManager.Target.Attacker )
		{
		  	// With order 2 the result is "Attacker_Voice2" followed by the enum name of type.
		  	return "Attacker_Voice" + order.ToString() + type.ToString();
		}
		
		return "Defender_Voice" + order.ToString() + type.ToString();
	}

	/// <summary>
	/// ボイス名取得
	/// </summary>
	/// <param name="target">デバイスのどちらサイドにいるかを示すenum</param>
	/// <param name="order">上から何番目か</param>
	/// <param name="type">ボイスタイプ</param>
	/// <param name="elem">ボイス識別0か1</param>
	/// <returns>ボイス名</returns>
	public static string getVoiceName( BattleLogManager.Target target, int order,
		VoiceTableAccessor.VoiceScene type, int elem )
	{
		// Appends the element after an underscore, for example "_0" or "_1".
		return getVoiceName( target, order, type ) + "_" + elem.ToString();
	}

	/// <summary>
	/// 味方キャラボイス名取得
	/// </summary>
	/// <param name="order">上から何番目か</param>
	/// <param name="type">ボイスタイプ</param>
	/// <returns>ボイス名</returns>
	public static string getFriendVoiceName(int order, VoiceTableAccessor.VoiceScene type)
	{
		return "Friend_Voice" + order.ToString() + type.ToString();
	}

	/// <summary>
	/// 戦法カード名の取得
	/// </summary>
	/// <param name="id">カードID</param>
	/// <returns>カード名</returns>
	public static string getTacticsCardName( string id )
	{
		return id;
	}

	/// <summary>
	/// 計略カード名の取得
	/// </summary>
	/// <param name="id">カードID</param>
	/// <param name="size">サイズ</param>
	/// <returns>カード名</returns>
	public static string getSkillCardName( string id, string size )
	{
		return id + "_" + size;
	}

	/// <summary>
	/// ネームプレートの名称を取得
	/// </summary>
	/// <param name="target">対象者</param>
	/// <param name="order">順番</param>
	/// <returns>ネームプレートの名称</returns>
	public static string getNameplateName( BattleLogManager.Target target, int order )
	{
		// The nameplate shares the bust-up object name, built with the "_3_01" type.
		return getTexChangeGameObjectName(target, order, "_3_01");
	}

	/// <summary>
	/// ネームプレート画像貼り付け用ゲームオブジェクト名の取得
	/// </summary>
	/// <param name="target">対象者</param>
	/// <returns>ゲームオブジェクト名</returns>
	public static string getNameplateGameObjectName(BattleLogManager.Target target)
	{
		string lr = (target == BattleLogManager.Target.Attacker
					 ? "L_" : "R_");
		return "Param_Busho_" + lr + "Name_001";
	}

	/// <summary>
	/// 味方キャラのネームプレート画像貼り付け用ゲームオブジェクト名の取得
	/// </summary>
	/// <returns>ゲームオブジェクト名</returns>
	public static string getFriendNameplateGameObjectName()
	{
		return "Param_Friend_L_Name_001";
	}
	
	/// <summary>
	/// テクスチャーを差し替える際に必要なゲームオブジェクト名を取得
	/// </summary>
	/// <param name="target">対象者</param>
	/// <param name="order">順番</param>
	/// <param name="type">画像タイプ</param>
	/// <returns>ゲームオブジェクト名</returns>
	public static string getTexChangeGameObjectName(BattleLogManager.Target target,
		int order, string type)
	{
		string lr = (target == BattleLogManager.Target.Attacker ? "L_" : "R_");
		// Order is counted in reverse from 5 and padded to three digits, so order 1 gives "004"
		// and order 0 gives "005". An order above 5 gives a negative number.
		string slotNumber = string.Format("{0:000}", 5-order);

		if(type == "_3_01"){
			return "chara_" + lr + slotNumber;
		}else if(type == "_1_03"){
			return "Card_image_" + lr + slotNumber;
		}
		// Every type other than "_3_01" and "_1_03" falls through to the small-card name.
		return "Card_image_sm_" + lr + slotNumber;
	}

	/// <summary>
	/// テクスチャーを差し替える際に必要なゲームオブジェクトを取得
	/// </summary>
	/// <param name="target">対象者</param>
	/// <param name="order">順番</param>
	/// <param name="type">画像タイプ</param>
	/// <returns>ゲームオブジェクト</returns>
	public static List<GameObject> getTexChangeGameObject(
		BattleLogManager.Target target, int order, string type )
	{
		string lr = ( target == BattleLogManager.Target.Attacker ? "L_" : "R_" );
		string slotNumber = string.Format("{0:000}", 5-order);
		
		if( type == "_3_01" )
		{
			string entryname = "chara_" + lr + slotNumber;
			// Bust-ups also include the _D1 and _D2 objects; GameObject.Find returns null for any
			// that are missing, so entries can be null.
			return new List<GameObject>(){
				GameObject.Find( entryname ),
				GameObject.Find( entryname + "_D1" ),
				GameObject.Find( entryname + "_D2" ) };
		}
		else if( type == "_1_03" )
		{
			// The large-card object uses the "btl_Card_" prefix, not the "Card_image_" name that
			// getTexChangeGameObjectName returns.
			string entryname = "btl_Card_" + lr + slotNumber;
			return new List<GameObject>(){ GameObject.Find( entryname ) };
		}
		
		// Other types return an empty list, not null.
		return new List<GameObject>();
	}
}
