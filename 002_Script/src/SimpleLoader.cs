using System.Threading;
using UnityEngine;

/*! リソースを簡単にClostだけでロードし、使い終わったらユーザーが解放するユーティリティ関数
*/
public static class SimpleLoader {
	public static WWW loadWWW( string path ) {
		string urlpath = path;
		WWW www = new WWW( urlpath );
		while ( false == www.isDone ) {
			// Blocks the calling thread between polls; 16 ms is about one frame at 60 fps.
			Thread.Sleep( 16 );	// 1/60
		}
		return www;
	}

	//! テキストファイルのロード
	public static string loadText( string path ) {
		WWW www = loadWWW( path );
		string ret = www.text;
		www.Dispose();
		return ret;
	}

	//! バイナリファイルのロード
	public static byte[] loadBinary( string path ) {
		WWW www = loadWWW( path );
		byte[] ret = www.bytes;
		www.Dispose();
		return ret;
	}

	//! テクスチャのロード
	public static Texture2D loadTexture( string path ) {
		WWW www = loadWWW( path );
		Texture2D ret = www.texture;
		www.Dispose();
		return ret;
	}
}
