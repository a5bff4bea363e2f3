/*
 * Wraps two Android Java classes through AndroidJavaClass: one for in-app billing, and one for
 * dialogs and a wait indicator. It also keeps product counts and a user-transaction flag in
 * PlayerPrefs. Install stores the product ID prefix, creates the billing class and calls its
 * Setup, so the billing calls need Install to run first. The dialog and indicator calls create
 * their class on first use.
 */
using UnityEngine;

public static class StoreKit {
	private static	string productIdPrefix_;

	private	static	AndroidJavaClass _ajc = null;

	/// <summary>
	/// Joined in order 0 to 4 and passed to Setup as one key string.
	/// </summary>
	private static string mgk0 = "YOUR_LICENSE_KEY_PART_0";
	private static string mgk1 = "YOUR_LICENSE_KEY_PART_1";
	private static string mgk2 = "YOUR_LICENSE_KEY_PART_2";
	private static string mgk3 = "YOUR_LICENSE_KEY_PART_3";
	private static string mgk4 = "YOUR_LICENSE_KEY_PART_4";

	private static void  SetAndroidProxyClass() {
		// Creates the class once; later calls keep the existing one.
		if (null != _ajc) return;
		_ajc = new AndroidJavaClass("jp.co.mileren.iab.library2.proxy.UnityProxyMilerenIAB");
    }


	// 初期化
	public static void Install(string productIdPrefix) {
		
		productIdPrefix_ = productIdPrefix;
		// 初期化を・・・
		SetAndroidProxyClass ();

		_ajc.CallStatic("Setup", mgk0+mgk1+mgk2+mgk3+mgk4, "IAPController"); //prog licensekey
	}

	// 同じくオブザーバを・・
	public static void BindObserver() {
		_ajc.CallStatic("BindObserver");
	}

	// サーバーのオブザーバを解除
	public static void UnbindObserver() {
		_ajc.CallStatic("UnbindObserver");
	}

	public static void Destroy() {
		_ajc.CallStatic("Destroy");
	}


	// 購入可能かどうか
	public static bool CanUseInAppPurchase() {
		return _ajc.CallStatic<bool>("IsUseInAppBilling");
	}
	
	// 商品の購入の開始
	public static void Buy(string productName) {
		string id = null;
		// Example: prefix "shop" and name "gem" give "shop.gem", and an empty prefix gives just
		// "gem"; the bool the Java call returns is not passed on.
		if (productIdPrefix_ == string.Empty) {
			id	=	productName;
		}else {
			id	=	productIdPrefix_ + "." + productName;
		}

		_ajc.CallStatic<bool>("Buy", id);
	}

	// ストアと同期を図る
	public static void Restore() {
		_ajc.CallStatic("RestoreTransactions");
	}

	// 購入処理が保留中
	public static int GetTransactionCountQueue() {
		// Always 0; no Java call is made.
		return 0;
	}


	private	static	AndroidJavaClass _ajc2 = null;
	private	static	void GetAndroidProxyClass2() {
		if (null != _ajc2) return;
		_ajc2 = new AndroidJavaClass("jp.co.mileren.utility.unity.android.UserDialog");
    }

	/// <summary>
	/// ユーザーダイアログを開く
	/// </summary>
	/// <param name="gameObject">通知を受け取るＧａｍｅＯｂｊｅｃｔのＩＤ</param>
	/// <param name="title">ダイアログのタイトル</param>
	/// <param name="message">ダイアログのメッセージ</param>
	/// <param name="btn1">ボタン１のテキスト</param>
	/// <param name="btn2">ボタン２(ブランク文字列の場合はボタン1のみ表示)</param>
	public static void OpenDialog(string gameObject, string title, string message, string btn1, string btn2) {
		// Any open indicator is closed before the dialog opens.
		OpenIndicator(false, string.Empty);

		GetAndroidProxyClass2();

		_ajc2.CallStatic("OpenDialog", gameObject, title, message, btn1, btn2);
	}
	
	/// <summary>
	/// システムダイアログを開く
	/// </summary>
	/// <param name="gameObject">通知を受け取るＧａｍｅＯｂｊｅｃｔのＩＤ</param>
	/// <param name="dialogNo">DialogNoの前半の文字列 "m0009_9999_0008"の場合は　9999</param>
	public static void OpenDialog2(string gameObject, int dialogNo) {
		OpenIndicator(false, string.Empty);

		GetAndroidProxyClass2();

		_ajc2.CallStatic("OpenDialog2", gameObject, dialogNo);
	}

	/// <summary>
	/// インジケータを開く
	/// </summary>
	/// <param name="sw"></param>
	/// <param name="message">処理中のメッセージ</param>
	public static void OpenIndicator(bool sw, string message) {
		GetAndroidProxyClass2();

		// Same Java method as WaitIndicator, with an empty title.
		_ajc2.CallStatic("WaitIndicator", sw, string.Empty, message);
	}
	
	/// <summary>
	/// インジケータを開く
	/// </summary>
	/// <param name="sw"></param>
	/// <param name="title">インジケータのタイトル</param>
	/// <param name="message">処理中のメッセージ</param>
	public static void WaitIndicator(bool sw, string title, string message) {
		GetAndroidProxyClass2();

		_ajc2.CallStatic("WaitIndicator", sw, title, message);
	}

	/// <summary>
	/// ボタンのポーズ状態
	/// </summary>
	/// <param name="sw"></param>
	public static void PauseIndicator(bool sw) {
		GetAndroidProxyClass2();
		
		_ajc2.CallStatic("PauseIndicator", sw);
	}

	/// <summary>
	/// ボタンのポーズ状態を返す
	/// </summary>
	/// <returns></returns>
	public static bool IsPauseIndicator() {
		GetAndroidProxyClass2();

		return _ajc2.CallStatic<bool>("IsPauseIndicator");
    }

	/// <summary>
	/// ダイアログ入力前状態に戻す
	/// </summary>
	public static void RestoreIndicator() {
		GetAndroidProxyClass2();

		_ajc2.CallStatic("RestoreIndicator");
	}




	// private method
	private static string GetPrefKey(string productName)
	{
		// The dot is always added here, so an empty prefix gives keys like ".gem".
		return	productIdPrefix_ + "." + productName;
	}
	
	public static bool HasProduct(string productName)
	{
		return	PlayerPrefs.HasKey(GetPrefKey(productName));
	}

	public static bool ConsumeProduct(string productName)
	{
		if (!HasProduct(productName)) {
			return	false;
		}
		
		bool	res	=	true;
		
		string	key	=	GetPrefKey(productName);

		// The stored int is a count: 3 becomes 2 and returns true, 1 deletes the key and returns
		// true, and 0 or less deletes the key and returns false.
		int	n	=	PlayerPrefs.GetInt(key);
		if (n <= 1) {
			PlayerPrefs.DeleteKey(key);
			if (n <= 0) {
				res	=	false;
			}
		}else {
			PlayerPrefs.SetInt(key, n - 1);
		}
		
		// Writes the change to disk at once.
		PlayerPrefs.Save();
		
		return	res;
	}

	public static bool IsUserTransactionKey()
	{
		return	PlayerPrefs.HasKey("userTransaction");
	}

	public static void SetUserTransactionKey()
	{
		// IsUserTransactionKey checks only that the key exists; the stored value is "true".
		PlayerPrefs.SetString("userTransaction", "true");
	}

	public static void ClearUserTransactionKey()
	{
		PlayerPrefs.DeleteKey("userTransaction");
		PlayerPrefs.Save();
	}

	public static string GetUserTransactionValue()
	{
		if (!PlayerPrefs.HasKey("userTransaction")) {
			// Empty string when the flag was never set or has been cleared.
			return string.Empty;
		}

		return PlayerPrefs.GetString("userTransaction");
	}
}
