/*
 * Rewrites strings character by character for embedding as quoted text. conv escapes line feeds
 * and double quotes; convDQ2DQStr also drops control characters and swaps quotes and backslashes
 * for marker strings; convStrForBBStoDB only drops control characters. Any exception, such as a
 * null input, is logged and raises an external "alertWindow" call, returning the text built so
 * far.
 */
using UnityEngine;
using System;

public class JSONSafeStrConv {
	public static string conv(string str){
		string retStr = string.Empty;
		try {
			for(int i=0; i<str.Length; i++){
				// Backslashes pass through unescaped.
				if ( str[i] == '\n')
					retStr += "\\n";
				else if (str[i] == '"')
					retStr += "\\\"";
				else
					retStr += str[i];
			}
		}catch(Exception psv) {
			Debug.Log(psv.Message);
			AppWrapper.ExternalCall("alertWindow", "Error!");
		}
		return retStr;
	}
	
	public static string convDQ2DQStr(string str){
		string retStr = string.Empty;
		try {
			for(int i=0; i<str.Length; i++){
				// Codes 0 to 9, 11 to 31 and 127 are dropped, keeping only line feed, so "a\r\nb"
				// becomes a\nb.
				if ( str[i] < 10 )
					continue;
				if(str[i] >= 11 && str[i] <= 31 )
					continue;
				if(str[i] == 127)
					continue;
				if ( str[i] == '\n')
					retStr += "\\n";
				else if (str[i] == '\"')
					retStr += "<<<<<DQStr>>>>>";
				else if (str[i] == '\\')
					retStr += "<<<<<BSStr>>>>>";
				else
					retStr += str[i];
			}
		}catch(Exception psv) {
			Debug.Log(psv.Message);
			AppWrapper.ExternalCall("alertWindow", "Error!");
		}	
		return retStr;
	}
	
	public static string convStrForBBStoDB(string str){
		string retStr = string.Empty;
		try {
			for(int i=0; i<str.Length; i++){
				if ( str[i] < 10 )
					continue;
				if(str[i] >= 11 && str[i] <= 31 )
					continue;
				if(str[i] == 127)
					continue;
				retStr += str[i];				
			}
		}catch(Exception psv) {
			Debug.Log(psv.Message);
			AppWrapper.ExternalCall("alertWindow", "Error!");
		}	
		return retStr;
	}
	
	public static string dumpCharCode(string str){
		string retStr = string.Empty;
		for(int i=0; i<str.Length; i++){
			// Adding a char to a string concatenates, so "A" yields "A[65]" plus a newline.
			retStr += str[i] + "[" + (int)str[i] +"]\n";
		}
		Debug.Log(retStr);
		return retStr;
	}
}
