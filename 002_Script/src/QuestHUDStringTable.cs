/// <summary>
/// 漢数字用文字列テーブル
/// </summary>
public static class QuestHUDStringTable {
	/// <summary>
	/// 普通
	/// </summary>
	public static string number0_g = "零";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number1_g = "一";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number2_g = "二";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number3_g = "三";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number4_g = "四";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number5_g = "五";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number6_g = "六";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number7_g = "七";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number8_g = "八";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number9_g = "九";

	/// <summary>
	/// 普通
	/// </summary>
	public static string number10_g = "十";

	/// <summary>
	/// 普通
	/// </summary>
	public static string[] numberStrings_g = new string[] {
		QuestHUDStringTable.number0_g,
		QuestHUDStringTable.number1_g,
		QuestHUDStringTable.number2_g,
		QuestHUDStringTable.number3_g,
		QuestHUDStringTable.number4_g,
		QuestHUDStringTable.number5_g,
		QuestHUDStringTable.number6_g,
		QuestHUDStringTable.number7_g,
		QuestHUDStringTable.number8_g,
		QuestHUDStringTable.number9_g,
		QuestHUDStringTable.number10_g
	};

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber0_g = "零";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber1_g = "壹";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber2_g = "貳";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber3_g = "參";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber4_g = "四";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber5_g = "伍";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber6_g = "六";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber7_g = "七";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber8_g = "八";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber9_g = "九";

	/// <summary>
	/// GNM
	/// </summary>
	public static string gnmNumber10_g = "拾";

	/// <summary>
	/// GNM
	/// </summary>
	public static string[] gnmNumberStrings_g = new string[] {
		QuestHUDStringTable.gnmNumber0_g,
		QuestHUDStringTable.gnmNumber1_g,
		QuestHUDStringTable.gnmNumber2_g,
		QuestHUDStringTable.gnmNumber3_g,
		QuestHUDStringTable.gnmNumber4_g,
		QuestHUDStringTable.gnmNumber5_g,
		QuestHUDStringTable.gnmNumber6_g,
		QuestHUDStringTable.gnmNumber7_g,
		QuestHUDStringTable.gnmNumber8_g,
		QuestHUDStringTable.gnmNumber9_g,
		QuestHUDStringTable.gnmNumber10_g
	};
}
