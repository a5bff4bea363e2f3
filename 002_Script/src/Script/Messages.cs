/*
 * Keeps message texts keyed by string, each stored as a small Hashtable from language code to
 * text, with "JP" the only language that add writes and the indexer reads. add assigns the next
 * key, and getMessage reads a text and substitutes variable values from a StateStack.State
 * environment. load replaces the whole collection and bind merges into it, both from a Hashtable
 * whose texts sit under the "message" root key. serialize turns the collection back into that
 * shape and encodes it as JSON.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Script
{
    public class Messages
    {
        public Messages()
        {
        }

        /// <summary>
        /// The key is the current entry count, so it is never empty and always gets the prefix:
        /// with prefix "m" and three entries stored, the key is "m:3".
        /// </summary>
        public string add(string prefix, string value)
        {
            string key = collection_.Count.ToString();
            if (key != null && string.Empty != key)
            {
                key = prefix + ":" + key;
            }
            // The regex strips at most one newline at the very start and one at the very end, so
            // "\nHello\n" is stored as "Hello".
            Hashtable table = new Hashtable();

            // '文頭/末'の'改行'が存在したら削除.

            table.Add("JP", Regex.Replace(value, @"\A\n|\n\z", string.Empty));
            collection_.Add(key, table);
            return key;
        }

        // 指定のキーが存在するかどうか.
        public bool isExist(string key)
        {
            if (null == collection_)
            {
                return false;
            }
            return collection_.ContainsKey(key);
        }

        // 示されたキーに対する言語文字列を取得.
        public string this[string key]
        {
            get
            {
                if (false == collection_.ContainsKey(key))
                {
                    return string.Empty;
                }

                return (string)((Hashtable)collection_[key])["JP"];
            }
        }

        public string getMessage(string key, StateStack.State state)
        {
            return replaseVariable(this[key], state);
        }

        // 示された文字列のうち変数名に関する部分を実際の値に置換する.

        private string replaseVariable(string str, StateStack.State state)
        {
            if (null == str || string.Empty == str)
            {
                return string.Empty;
            }
            // Any ASCII identifier-like word counts as a variable name, not only intended ones.
            // With hp set to 10 and HP unset, "HP: hp" becomes ": 10". Non-ASCII text is left
            // untouched.
            Regex regex = new Regex(@"[a-zA-Z_][a-zA-Z_0-9]*|@");
            MatchEvaluator matchEvaluator = delegate(Match m)
            {
                // "@" is matched only so that it passes through unchanged.
                if (m.Value == "@")
                {
                    return m.Value;
                }

                // 変数を発見した場合、その値に置き換え.
                var variable = state.Env.getVariable(m.Value);
                if (null == variable)
                {
                    return string.Empty;
                }
                return variable.ToString();
            };

            if (null == regex)
            {
                return string.Empty;
            }
            return regex.Replace(str, matchEvaluator);
        }

        public void clear()
        {
            collection_.Clear();
        }

        public bool load(Hashtable /*<string, string>*/ json)
        {
            // When the root key is absent, deserialize returns null and that null is stored here;
            // isExist then answers false.
            collection_ = deserialize(json);
            return true;
        }

        public bool bind(Hashtable json)
        {
            // If an entry's key already exists, Hashtable.Add throws, and the catch logs the
            // error. Entries merged before that point remain, the rest are skipped, and the method
            // still returns true.
            try
            {
                Hashtable dic = deserialize(json);
                foreach (DictionaryEntry kv in dic)
                {
                    this.collection_.Add(kv.Key, kv.Value);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError(exception.Message);
            }
            return true;
        }

        private readonly static string tableRootKeyName_g = "message";

        // キーとメッセージのコレクション.
        private Hashtable collection_ = new Hashtable();

        public string serialize()
        {
            return MiniJSON.JsonEncode(serialize(collection_));
        }

        private static Hashtable deserialize(Hashtable in_table)
        {
            // The expected input shape is {"message": {key: {language: text}}}. Each two-character
            // sequence backslash-n in a text becomes a real newline.
            if (null == in_table || false == in_table.ContainsKey(tableRootKeyName_g))
            {
                return null;
            }

            Hashtable rootTable = (Hashtable)in_table[tableRootKeyName_g];
            Hashtable table = new Hashtable();
            foreach (DictionaryEntry key in rootTable)
            {
                Hashtable secendTable = new Hashtable();
                Hashtable langTable = (Hashtable)key.Value;
                foreach (DictionaryEntry lang in langTable)
                {
                    string message = (string)lang.Value;
                    secendTable[lang.Key] = message.Replace(@"\n", "\n");
                }

                table[key.Key] = secendTable;
            }
            return table;
        }

        // 受け取ったハッシュテーブルのデータをJSONに整形可能な形にして返す.
        private static Hashtable serialize(Hashtable table)
        {
            Hashtable rootTable = new Hashtable();
            foreach (DictionaryEntry key in table)
            {
                // This mirrors deserialize: real newlines go back to backslash-n, and the tables
                // are rebuilt under the "message" root.
                Hashtable secendTable = new Hashtable();
                Hashtable langTable = (Hashtable)key.Value;
                foreach (DictionaryEntry lang in langTable)
                {
                    string message = (string)lang.Value;
                    secendTable[lang.Key] = message.Replace("\n", @"\n");
                }

                rootTable[key.Key] = secendTable;
            }

            Hashtable result = new Hashtable();
            result[tableRootKeyName_g] = rootTable;
            return result;
        }
    }
}
