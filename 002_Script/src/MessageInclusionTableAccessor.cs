/*
 * Resolves message keys to localized text by picking a table from the key's prefix and then a
 * language column from that table's row. setup builds one MssageInclusionTable per entry of the
 * paired file-name and prefix arrays, keyed by prefix. getMessage and the indexer find the table
 * through getTable, and the nested table reads the configured language's column, falling back to
 * the "tw" column. A missing table, row or text comes back as an empty string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageInclusionTableAccessor
{
    private class MssageInclusionTable : JsonTableAccessorCore
    {
        //	メッセージを国別で切り替えるためのKeyのprefix
        private string keyName_ = "jp";
        private string fallbackKeyName_ = "tw";

        //	初期化
        public MssageInclusionTable( string filename )
        {
            reset( filename, "message", true );
            // The language comes from Configs, lowercased, so a setting of "JP" reads the "jp"
            // column; the "jp" initializer is always overwritten here.
            keyName_ = ServiceLocator< Configs>.Instance.Language.ToLower();
        }

        //	keyからメッセージを得る
        public string getMessage( string key )
        {
            Hashtable messageHash = get( key );
            if ( messageHash == null )
            {
                return string.Empty;
            }
            // A missing column gives null from the Hashtable indexer and the cast passes null
            // through, so both null and "" fall to the fallback column.
            string msg = (string)messageHash[ keyName_ ];
            
            if ( string.IsNullOrEmpty( msg ) )
            {
                //	なぜか has が true を返すときがある( 参照しなくても)
                msg = (string)messageHash[ fallbackKeyName_ ];
                if ( string.IsNullOrEmpty( msg ) )
                {
                    Debug.LogError( "this Message no this Key  = " + key );
                    return string.Empty;
                }
            }
            return msg;
        }
    }

    /// <summary>
    /// Paired by index with tablePrefixNames_g; setup reads both arrays at the same index, so they
    /// must keep equal length and order.
    /// </summary>
    private static readonly string[] tableFileNames_g = new [] {
        "spErrorMessage.json",
    };

    private static readonly string[] tablePrefixNames_g = new [] {
        "SPERROR_MSG_",
    };

    //	各テーブル
    private Dictionary<string, MssageInclusionTable> tableCollection_ = new Dictionary<string, MssageInclusionTable>();
    

    //	コンストラクタ
    public MessageInclusionTableAccessor()
    {
        setup();
    }
    
    /// <summary>
    ///	初期化
    ///	 ゲーム起動時に一回呼び出す
    /// </summary>
    public void setup()
    {
        tableCollection_.Clear();
        for ( int idx = 0; idx < tableFileNames_g.Length; ++idx )
        {
            tableCollection_.Add( tablePrefixNames_g[ idx ], new MssageInclusionTable( tableFileNames_g[ idx ] ) );
        }
    }


    /// <summary>
    /// 	メッセージを得る
    ///		Keyに対応するメッセージを返す
    /// </summary>
	/// <param name="key">Key.</param>
	/// <returns>メッセージ文字列</returns>
    public string getMessage( string key )
    {
        MssageInclusionTable	msgTable = getTable( key );
        if( msgTable == null )
        {
            Debug.Log( "key not found:" + key );
            Debug.Break();
            return string.Empty;
        }
        return msgTable.getMessage( key );
    }
    
    /// <summary>
    ///		Keyに対応するメッセージを返す
    /// </summary>
    /// <param name="key">Key.</param>
    public string this[ string key ]
    {
        get
        {
            return getMessage( key ); 
        }
    }                                

	//	----------------------------------------------------------------
    /// <summary>
    ///		Keyに対応するテーブルを返す
    /// </summary>
    /// <param name="key">Key.</param>
	private MssageInclusionTable getTable( string key )
    {
        // Returns the table of the first prefix, in array order, that the key starts with;
        // "SPERROR_MSG_X" selects the spErrorMessage.json table, and a key matching no prefix
        // gives null.
        foreach ( string keyName in tablePrefixNames_g )
        {
            if ( key.StartsWith( keyName ) )
            {
                return tableCollection_[ keyName ];
            }
        }
        return null;
    }

    /// <summary>
    ///		データを返す
    /// </summary>
	/// <param name="key">Key.</param>
	private Hashtable get( string key )
    {
        MssageInclusionTable	msgTable = getTable( key );
        return msgTable.get( key );
    }

}
