/*
 * Copies text to the clipboard through Unity's Java bridge, and only on Android. setClipBoard
 * takes the major system version from GetVersion and chooses between the older setText call and
 * the ClipData with setPrimaryClip path.
 */
using UnityEngine;

public class AndroidUtil : MonoBehaviour {
	// common
	/** iOSのバージョン取得 */
	public static int GetVersion() {
		//	実行時のSystemVersionを取得
		string sysVer = iPhoneSettings.systemVersion;
		//	"."で区切る
		string[] sysVerArray = sysVer.Split('.');
		//	"."で区切られたOSのメジャーバージョンをintに変換
		int iosVersion = int.Parse(sysVerArray[0]);
		// For "4.2.1" the split gives "4", so the result is 4. A string with no dot is parsed
		// whole.
		return iosVersion;
	}
	
	/** クリップボードに設置 */
	
	public static void setClipBoard(string stringText) {
		//	Android以外は実行しない
		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		int version = GetVersion();
		// The using blocks dispose each Java reference as soon as its call finishes.
		using( AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer") ) {
			using( AndroidJavaObject acttivityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity") ) {
				// Android 3より下の場合、以下で設置する
				if(version < 3){
					using (AndroidJavaObject clipbordObject = acttivityObject.Call<AndroidJavaObject>("getSystemService", "clipboard") ){
						clipbordObject.Call("setText", stringText);
					}
				}
				// Android 3以上の場合、以下で設置する
				else {
					using( AndroidJavaObject clipbord = acttivityObject.Call<AndroidJavaObject>("getSystemService", "clipboard") ) {
            			using (AndroidJavaClass clipDataObject = new AndroidJavaClass("android.content.ClipData")) {
			                using (AndroidJavaObject cd = clipDataObject.CallStatic<AndroidJavaObject>("newPlainText", "text label", stringText)) {
			                	clipbord.Call("setPrimaryClip", cd);
			                }
            			}
					}
				}
			}
		}
		
	}
}
