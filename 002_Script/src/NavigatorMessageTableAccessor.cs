/*
 * Looks up navigator speech text in two tables. The common table is chosen from the active
 * navigator's message file, and on the ymbga container a vendor table is loaded from that file
 * name with a "ymbga_" prefix. setup must run before any lookup: it clears both tables, resolves
 * the file name through NavigatorTableAccessor and UserStatus, and falls back to
 * navigatorMessageHumanMale.json. getNavigatorMessgae sends codes that start with the vendor
 * header to the vendor table once it is loaded, and all other codes to the common table.
 * NavigatorTable reads text from the column for the configured language, falling back to the "tw"
 * column.
 */
using System.Collections;
using UnityEngine;

public class NavigatorMessageTableAccessor
{
    private const string tableFilename_g = "navigatorMessageHumanMale.json";

    private const string YahooMobageHead_ = "YMBGA_POM_MES_";

    private NavigatorTable common_;
    private NavigatorTable vendor_;
    /// <summary>
    /// Stays null unless setup sees the ymbga container, and while it is null vendor routing is
    /// skipped.
    /// </summary>
    private string vendorHead_;     // プラットフォームヘッダ

    public NavigatorMessageTableAccessor()
    {
        common_ = new NavigatorTable();
        vendor_ = new NavigatorTable();
        vendorHead_ = null;
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void clear()
    {
        if (common_ != null)
        {
            common_.clear();
        }
        if (vendor_ != null)
        {
            vendor_.clear();
        }
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    public void setup()
    {
        // Unloads the files loaded by any earlier setup before new ones are loaded, so a change of
        // navigator does not keep the old table.
        clear();

        NavigatorTableAccessor nataccessor = Singleton<NavigatorTableAccessor>.Instance;
        string type = Singleton<UserStatus>.Instance.Navi.activeNavigator_;
        string messageFile = nataccessor.getMessageFile(type);
        // For example, a messageFile of "naviA" gives "naviA.json", and a null messageFile falls
        // through to the default file.
        string fileName = (messageFile == null) ? null : messageFile + ".json";

        if (fileName == null)
        {
            fileName = tableFilename_g;
        }
        common_.setup(fileName);



        // ベンダー分
        Configs.ContainerType container = ServiceLocator<Configs>.Instance.Container;
        if (container == Configs.ContainerType.ymbga)
        {
            // With the default file this gives "ymbga_navigatorMessageHumanMale.json".
            string vendorFileName = "ymbga_" + fileName;
            vendorHead_ = YahooMobageHead_;
            vendor_.setup(vendorFileName);
        }
    }

    // メッセージ名を作成して取る
    public string getNavigatorMessgae(string message_code)
    {
        if (message_code == null)
        {
            return null;
        }

        if (vendorHead_ != null)
        {
            if (vendor_.IsInit)
            {
                // Codes with the "YMBGA_POM_MES_" prefix are answered only by the vendor table; a
                // missing code there yields an empty string rather than falling back to the common
                // table.
                if (message_code.StartsWith(vendorHead_))
                {
                    return vendor_.getMessage(message_code);
                }
            }
        }


        // PM
        if (!common_.ContainsKey(message_code))
        {
            // A missing code is logged and returns visible placeholder text rather than null, so
            // the gap shows on screen.
            Debug.LogError("message not exist messageCode = " + message_code);
            return " Message Error: " + message_code;
        }
        return common_.getMessage(message_code);
    }

    /// <summary>
    /// 自身のテーブルアクセサ
    /// </summary>
    private class NavigatorTable : TableAccessorCore
    {
        /// <summary>
        /// Static and overwritten by every constructor, so all NavigatorTable instances share the
        /// language of the last one built.
        /// </summary>
        private static string keyName_ = "jp";
        private static string fallbackKeyName_ = "tw";
        private string fileName_;



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NavigatorTable()
        {
            // The language is lowercased to match the column names, so "JP" becomes "jp".
            keyName_ = ServiceLocator<Configs>.Instance.Language.ToLower();
            clear();
        }

        /// <summary>
        /// クリア
        /// </summary>
        public void clear()
        {
            // fileName_ is null before setup or after a clear, and there is nothing to unload
            // then.
            if (fileName_ == null)
            {
                return;
            }

            TableAccessor assetsTable = Singleton<TableAccessor>.Instance;
            assetsTable.unload(fileName_);
            fileName_ = null;
        }

        /// <summary>
        /// セットアップする
        /// </summary>
        /// <param name="fileName"></param>
        public void setup(string fileName)
        {
            fileName_ = fileName;
            // Common and vendor files both use the table name "naviMessage".
            reset(fileName_, "naviMessage");
        }

        /// <summary>
        /// キーに対応したメッセージを取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>対応したメッセージ。無ければ空文字</returns>
        public string getMessage(string key)
        {
            Hashtable data = get(key);
            if (data == null)
            {
                return string.Empty;
            }
            // The language column is tried first, then "tw". When both are empty the key is logged
            // and an empty string is returned.
            string message = (string)data[keyName_];
            if (string.IsNullOrEmpty(message))
            {
                message = (string)data[fallbackKeyName_];
                if (string.IsNullOrEmpty(message))
                {
                    Debug.LogError("this Message no this Key  = " + key);
                    return string.Empty;
                }
            }
            return message;
        }


        /// <summary>
        /// 初期化済みチェック
        /// </summary>
        public bool IsInit
        {
            get
            {
                // True from setup until the next clear, which is how getNavigatorMessgae knows the
                // vendor table was loaded.
                return (null != fileName_);
            }
        }






        public string FileName
        {
            get
            {
                return fileName_;
            }
        }
    }
}
