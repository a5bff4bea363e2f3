/*
 * Resolves message keys by sending those that start with the container's header to a
 * container-specific table and all others to MessageTableAccessor. The static constructor
 * registers one vendor entry, ymbga, with header "YMBGA_POM_MES" and file
 * ymbgaPoliticMessage.json. setup loads that table only when the current container has an entry.
 * Otherwise containerHead_ stays null and every key goes to the shared message table. Own-table
 * text is read from the lowercased language column, with "tw" as the fallback.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;


public class PoliticMessageTableAccessor : TableAccessorCore
{
    /// <summary>
    /// ベンダーデータ
    /// </summary>
    private class VendorData
    {
        public string header_;
        public string fileName_;

        public VendorData(string header, string fileName)
        {
            header_ = header;
            fileName_ = fileName;
        }
    }


    private const string ymbgaHead_ = "YMBGA_POM_MES";


    private static Dictionary<Configs.ContainerType, VendorData> vendorTable_;
    private static string keyName_;
    private static string fallbackKeyName_;
    private string fileName_;
    private string containerHead_;
    private MessageTableAccessor messTable_;



    public PoliticMessageTableAccessor()
    {
        // Replaces the "jp" default set by the static constructor; the field is static, so this
        // affects every instance.
        keyName_ = ServiceLocator<Configs>.Instance.Language.ToLower();
        messTable_ = Singleton<MessageTableAccessor>.Instance;
        // At construction fileName_ is still null, so this clear returns without unloading
        // anything.
        clear();
    }


    static PoliticMessageTableAccessor()
    {
        Dictionary<Configs.ContainerType, VendorData> vendorTable = new Dictionary<Configs.ContainerType, VendorData>();
        vendorTable.Add(Configs.ContainerType.ymbga, new VendorData(ymbgaHead_, "ymbgaPoliticMessage.json"));
        vendorTable_ = vendorTable;
        keyName_ = "jp";
        fallbackKeyName_ = "tw";
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void clear()
    {
        if (fileName_ == null)
        {
            return;
        }

        TableAccessor assetsTable = Singleton<TableAccessor>.Instance;
        assetsTable.unload(fileName_);
        fileName_ = null;
    }

    public void setup()
    {
        Configs.ContainerType conType = ServiceLocator<Configs>.Instance.Container;
        // Containers without an entry keep containerHead_ null, which sends every key to
        // messTable_.
        if (!vendorTable_.ContainsKey(conType))
        {
            return;
        }

        VendorData data = vendorTable_[conType];
        containerHead_ = data.header_;
        fileName_ = data.fileName_;
        reset(fileName_, "message");
    }

    public string getMessage(string key)
    {
        // The null check comes first, so before setup, or on an unlisted container, no key reaches
        // this table.
        if (containerHead_ != null && key.StartsWith(containerHead_))
        {
            Hashtable data = get(key);
            if (data == null)
            {
                return string.Empty;
            }
            // The same language-then-"tw" fallback as the navigator table; when both are empty the
            // key is logged and an empty string is returned.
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
        else
        {
            return messTable_.getMessage(key);
        }
    }
}
