/*
 * Reads character voice entries from "characterVoice.json" through TableAccessorCore's reset, get
 * and Keys, and answers lookups by character key. It returns the display name through
 * MessageTableAccessor, the category, the price, whether the voice can be changed, and the voice
 * file lists for a scene. The constructor runs setup, so the table is loaded when the object is
 * created. setup also builds categoryList_, which groups the keys marked "buyable" by category and
 * sorts each group. An unknown key gives null, -1, empty or false instead of throwing, except in
 * getCategoryVoices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoiceTableAccessor : TableAccessorCore
{
    // キャラクターボイスのシーン
    public enum VoiceScene
    {
        /// <summary>
        /// Each member's integer value, written as text, is the key that getVoiceFileNames reads.
        /// For example, VsWon is 3 and is read from item["3"], so inserting or reordering members
        /// changes which data is read.
        /// </summary>
        Invalid,            // 無効
        BeforeBattle,       // 戦闘前
        SkillAndCombo,      // スキル/コンボ時
        VsWon,              // 勝利時
        VsLost,             // 敗北時
        Attack,             // 攻撃時
        Damage,             // 被ダメージ時
        FriendCharacter,    // フレンド選択時
        Please,             // 「お願いします」時
        Thank,              // 「ありがとう」時
        Delight,            // 喜び
        Encount,            // ゲリライベントエンカウント時
        Appearance,         // アピアランス(遭遇時専用セリフ)
        dismissal,          // 解散
        endArea,            // エリア完了
        endMission,         // ミッション完了
        ErrantryFailed,
        RaidBossEncount,    // レイドバトル
        Strategy,           //「做戦」戦場戦略
        StrategyAttack,//「做戦」戦場戦略-攻撃
        StrategyDefense,//「做戦」戦場戦略-防御
    }

    // ボイステーブルファイル名
    private const string tableFilename_g = "characterVoice.json";
    // ボイステーブル名
    private const string tableName_g = "characterVoice";

    private MessageTableAccessor accessor_;
    private List<VoiceScene> sceneList_;
    /// <summary>
    /// Maps a category number to the sorted keys of buyable characters in it; only setup fills this
    /// map.
    /// </summary>
    private Dictionary<int, ArrayList> categoryList_;

    public VoiceTableAccessor()
    {
        // 初期化
        setup();
    }

    /// <summary>
    /// ボイステーブルをセットアップする。
    /// </summary>
    public void setup()
    {
        // 設定ファイルを dictionary 型にして格納する。
        reset(tableFilename_g, tableName_g);
        // セットアップ
        accessor_ = Singleton<MessageTableAccessor>.Instance;

        //カテゴリーのソート表をつくる
        categoryList_ = new Dictionary<int, ArrayList>();
        string[] keys = Keys;
        foreach (string key in keys) {
            //変更できないキャラは除外
            if ( !getVoiceChangeEnable( key ) )	{
                continue;
            }
            int category = getCategory( key );
            ArrayList categoryVoices = null;
            if ( categoryList_.ContainsKey( category ) ) {
                categoryVoices = categoryList_[ category ];
            } else {
                categoryVoices = new ArrayList();
                categoryList_.Add( category, categoryVoices );
			}
            categoryVoices.Add( key );
		}
        foreach (KeyValuePair<int, ArrayList> item in categoryList_) {
			// Keys are compared as strings, so "10" sorts before "9".
			item.Value.Sort();
		}
    }

    /// <summary>
    /// キャラクターの表示名を取得する。
    /// </summary>
    public string getActorName(string key)
    {
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return string.Empty;
        }
        return accessor_.getMessage((string)item["actor"]);
    }

    /// <summary>
    /// カテゴリIDを取得する
    /// </summary>
    public int getCategory(string key)
    {
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return -1;
        }
        // Table numbers arrive as double and are truncated to int, so 3.0 becomes 3.
        return (int)(double)item["category"];
    }

    /// <summary>
    /// 指定キャラのボイス群を取得する。
    /// </summary>
    /// <param name="key">ボイステーブル内キーに使われているキャラ番号</param>
    /// <param name="scene">シーンを表す列挙型</param>
    public ArrayList getVoiceFileNames(string key, VoiceScene scene)
    {
        // キーからデータ群を取得し、取得に失敗していたら null を返して終了。
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return null;
        }
        // シーン指定が「無効」の場合、null を返して終了。
        if (scene == VoiceScene.Invalid) {
            return null;
        }
        // シーンを文字列に変換
        return (ArrayList)item[((int)scene).ToString()];
    }

    /// <summary>
    /// 指定キャラのボイス群を取得する。
    /// </summary>
    /// <param name="key">ボイステーブル内キーに使われているキャラ番号</param>
    /// <param name="scene">シーンを表す列挙型(文字列)</param>
    public ArrayList getVoiceFileNames(string key, string scene)
    {
        // キーからデータ群を取得し、取得に失敗していたら null を返して終了。
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return null;
        }
        // シーン指定が「無効」の場合、null を返して終了。
        if (scene == "Invalid" || !item.ContainsKey(scene)) {
            return null;
        }
        // シーンを文字列に変換
        return (ArrayList)item[scene];
    }

    /// <summary>
    /// 指定シーンのボイスファイルをランダムに一つ返す。
    /// </summary>
    /// <param name="key">ボイステーブル内キーに使われているキャラ番号</param>
    /// <param name="scene">シーンを表す列挙型</param>
    public string getVoiceFileNamesRandam(string key, VoiceScene scene)
    {
        ArrayList voice = getVoiceFileNames(key, scene);
        if (voice == null) {
            return null;
        }

        // The upper bound of Random.Range for int is exclusive, so any index from 0 to Count - 1
        // can be picked.
        int rand = UnityEngine.Random.Range(0, voice.Count);
        return (string)voice[rand];
    }

    /// <summary>
    /// 指定シーンのボイスファイルをランダムに一つ返す。
    /// </summary>
    /// <param name="key">ボイステーブル内キーに使われているキャラ番号</param>
    /// <param name="scene">シーンを表す列挙型(文字列)</param>
    public string getVoiceFileNamesRandam(string key, String scene)
    {
        ArrayList voice = getVoiceFileNames(key, scene);
        if (voice == null) {
            return null;
        }

        int rand = UnityEngine.Random.Range(0, voice.Count);
        return (string)voice[rand];
    }

    /// <summary>
    /// 指定キャラのボイス変更の可不可を取得する。
    /// </summary>
    public bool getVoiceChangeEnable(string key)
    {
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return false;
        }
        return (bool)item["buyable"];

    }

    public ArrayList getCategoryVoices(int categoryNumber)
    {
        // Throws KeyNotFoundException for a category that has no buyable characters.
        return categoryList_[ categoryNumber ];
	}

    /// <summary>
    /// 指定キャラのボイス変更費用を取得する。
    /// </summary>
    public int getVoicePrice(string key)
    {
        System.Collections.Hashtable item = get(key);
        if (item == null) {
            return -1;
        }
        return (int)(double)item["price"];
    }
}
