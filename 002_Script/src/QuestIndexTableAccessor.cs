/*
 * Serves quest, chapter and area data from one JSON index table per quest type. Each table is
 * loaded on first request and cached by type. Each outer method fetches the Table for a type
 * through get, builds a row key from the quest id and chapter id, and calls the matching Table
 * method. Quest-wide fields such as title, periods, rank and banner are read from the quest's
 * chapter-1 row. The nested Table reads fields out of a row Hashtable and resolves text through
 * MessageTableAccessor. Several of its checks return fixed values instead of stored ones when
 * Configs reports debug mode.
 */
using System.Collections.Generic;
using System.IO;
using System.Collections;

public class QuestIndexTableAccessor : TableAccessorCore
{
    /// <summary>
    /// Cache of loaded tables keyed by quest type; get fills it lazily and release empties it.
    /// </summary>
    private Dictionary<Type, Table> questIndexTables_ = new Dictionary<Type, Table>();
    /// <summary>
    /// File name format, filled with the type's integer value, so Type.Event (3) maps to
    /// quest_3_index.json.
    /// </summary>
    private static readonly string questTableFileName_g = "quest_{0}_index.json";
    /// <summary>
    /// Row key format questId_chapterId; for example, quest 12, chapter 3 gives the key 12_3.
    /// </summary>
    private static readonly string questKeyNameFormat_g = "{0}_{1}";

	/// <summary>
	/// Upper bound on chapters per quest; getChapterCount probes at most this many chapter rows.
	/// </summary>
	public const int chapterCount_g = 5;
	private const int areaCount_g = 10;

	/* ============================================================
		 表定義

     */
     public enum Type
     {
        /// <summary>
        /// The integer values are written into table file names by get and into banner keys
        /// elsewhere, so renumbering a member changes which file and rows it reads.
        /// </summary>
        Story  = 1, ///< @brief ストーリー
        Random = 2, ///< @brief ランダムクエスト
		Event  = 3, ///< @brief イベントクエスト
        Random2 = 4,
        Event2 = 5,
        Event3 = 6,
     };

    public QuestIndexTableAccessor()
    {

    }

    /// <summary>
    /// Finalizer hands off to release so the cached tables are released when this accessor is
    /// collected.
    /// </summary>
    ~QuestIndexTableAccessor()
    {
        this.release();
    }

    /// <summary>
    /// Calls release on each cached table, then empties the cache, so a later get for any type
    /// loads its file again.
    /// </summary>
    public void release()
    {
        foreach (KeyValuePair<Type, Table> table in questIndexTables_)
        {
            table.Value.release();
        }
        questIndexTables_.Clear();
    }

	/* ============================================================
		 Items
     */

     public Table get(Type type)
	 {
        // On the first request for a type, a Table is built from its file name and stored; later
        // requests return that same instance.
        if (false == questIndexTables_.ContainsKey(type))
        {
            string questTableFilePath = string.Format(questTableFileName_g, (int)type);
            questIndexTables_.Add(type, new Table(questTableFilePath));
        }

        return questIndexTables_[type];
     }


    /// <summary>
    /// Builds the row key used by every lookup; chapter ids are one-based, as getChapterCount
    /// probes 1 through chapterCount_g.
    /// </summary>
    private static string getKey(int questId, int chapterId)
    {
        return string.Format(questKeyNameFormat_g, questId, chapterId);
    }

    /**
    　 * クエストのタイトルを取得する.
     */
    public string getQuestTitle(Type type, int questId)
    {
        // The first call for a type triggers its file load through get; later calls reuse the
        // cached Table.
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getQuestTitle(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * クエストの説明を取得する.
     */
    public string getQuestDetail(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getQuestDetail(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 次章の章を調べる
     */
    public string getNextChapter(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getNextChapter(getKey(questId, chapterid));
    }

    /**
     * 章の数を取得する.
     */
    public int getChapterCount(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        int chapterCount = 0;
        // Counts consecutive enabled chapters from chapter 1 and stops at the first row that is
        // missing or disabled, since Table.isEnable returns false for both. For example, if
        // chapters 1 and 2 are enabled and chapter 3 is not, the result is 2 even if chapter 4 is
        // enabled. The result is never above chapterCount_g (5).
        for (int i = 0; i < chapterCount_g; i++)
        {
            if (!questIndexTable.isEnable(getKey(questId, i + 1)))
            {
                break;
            }
            chapterCount++;
        }
        return chapterCount;
    }

    /**
    　 * 章のタイトルを取得する.
     */
    public string getChapterTitle(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getChapterTitle(getKey(questId, chapterid));
    }

    /**
     * 章の説明を取得する.
     */
    public string getChapterDetail(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getChapterDetail(getKey(questId, chapterid));
    }

    /**
     * エリア数を取得する.
     */
    public int getAreaCount(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        return questIndexTable.getAreaCount(getKey(questId, chapterid));
    }

    /**
     * エリアステップ数を取得する.
     */
    public int getAreaStep(Type type, int questId, int chapterid, int areaId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        // areaId is passed on separately; it becomes part of a field name inside the row, not part
        // of the row key.
        return questIndexTable.getAreaStep(getKey(questId, chapterid), areaId);
    }

    /**
     * 使用可能確認.
     */
    public bool isEnable(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return false;

        return questIndexTable.isEnable(getKey(questId, chapterid));
    }

    /**
     * クライアント側からの使用可能確認.
     */
    public bool isClientEnable(Type type, int questId, int chapterid)
    {
        // In debug mode Table.isClientEnable reports true whatever the row's flag, while isEnable
        // reads the stored flag in every mode.
        Table questIndexTable = get(type);
        if (null == questIndexTable) return false;

        return questIndexTable.isClientEnable(getKey(questId, chapterid));
    }

    /**
     * 使用可能期間確認.
     */
    public string[] getPeriods(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return null;

        return questIndexTable.getPeriods(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 使用可能開始期間確認.
     */
    public string getStartPeriod(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getStartPeriod(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 使用可能終了期間確認.
     */
    public string getEndPeriod(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getEndPeriod(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * クエスト推奨ランクを取得する.
     */
    public int getQuestRank(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        return questIndexTable.getQuestRank(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * クエストのソートNOを取得する.
     */
    public int getSortNo(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        return questIndexTable.getSortNo(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * バナーIDを取得する.
     */
    public string getBanner(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.getBanner(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 周回上限を取得する.
     */
    public int getRoundLimit(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return 0;

        return questIndexTable.getRoundLimit(getKey(questId, 1)); // chapter 1のみ読み
    }

    /// デバック用
    public bool debug_isEnable(Type type, int questId, int chapterid)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return false;

        return questIndexTable.debug_isEnable(getKey(questId, chapterid));
    }

    /**
     * 使用可能期間確認.
     */
    public string[] debug_getPeriods(Type type, int questId)
    {
        // Unlike getPeriods, this returns the stored periods even when Configs is in debug mode.
        Table questIndexTable = get(type);
        if (null == questIndexTable) return null;

        return questIndexTable.debug_getPeriods(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 使用可能開始期間確認.
     */
    public string debug_getStartPeriod(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.debug_getStartPeriod(getKey(questId, 1)); // chapter 1のみ読み
    }

    /**
     * 使用可能終了期間確認.
     */
    public string debug_getEndPeriod(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.debug_getEndPeriod(getKey(questId, 1)); // chapter 1のみ読み
    }

    public string debug_getRaidBossEncountId(Type type, int questId)
    {
        Table questIndexTable = get(type);
        if (null == questIndexTable) return string.Empty;

        return questIndexTable.debug_raidBossEncountId(getKey(questId, 1)); // chapter 1のみ読み
    }

    /// <summary>
    /// Wraps one loaded index file. Each method looks up a row Hashtable by key through the
    /// inherited get and returns a default (empty string, 0, false or null) when the row is absent.
    /// </summary>
    public class Table : TableAccessorCore
    {
        public Table(string filename)
        {
            // Gives the base loader both the path and the name without its extension, e.g.
            // quest_2_index.json and quest_2_index.
            reset(filename, Path.GetFileNameWithoutExtension(filename));
        }

        /**
    　 * クエストのタイトルを取得する.
         */
        public string getQuestTitle(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
            // The row stores a message id rather than text; the displayed title comes from
            // MessageTableAccessor.
            return messageTableAccessor.getMessage((string)item["questTitle"]);
        }

        /**
         * クエストの説明を取得する.
         */
        public string getQuestDetail(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
            return messageTableAccessor.getMessage((string)item["questDetail"]);
        }

        /**
    　 * 章のタイトルを取得する.
         */
        public string getChapterTitle(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
            return messageTableAccessor.getMessage((string)item["chapterTitle"]);
        }

        /**
         * 章の説明を取得する.
         */
        public string getChapterDetail(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            MessageTableAccessor messageTableAccessor = Singleton<MessageTableAccessor>.Instance;
            return messageTableAccessor.getMessage((string)item["chapterDetail"]);
        }

        /**
         * 次章の章を調べる
         */
        public string getNextChapter(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            // Returns the row's nextId field as stored; its format is not checked here.
            return (string)item["nextId"];
        }

        /**
         * エリアステップ数を取得する.
         */
        public int getAreaStep(string key, int id)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            // Area steps are separate fields numbered by area, so areaId 3 reads areaStep3; a
            // missing field yields 0.
            string name = "areaStep" + id.ToString();
            if (!item.ContainsKey(name)) return 0;

            // Numeric fields come back boxed as double, so they must be unboxed as double before
            // narrowing to int. A direct (int) cast on a boxed double throws InvalidCastException.
            // The narrowing truncates, e.g. 4.0 gives 4.
            return (int)((double)item[name]);
        }

        /**
         * エリア数を取得する.
         */
        public int getAreaCount(string key)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            if (!item.ContainsKey("areaCount")) return 0;

            return (int)((double)item["areaCount"]);
        }

        /**
         * 使用可能確認.
         */
        public bool isEnable(string key)
        {
            Hashtable item = get(key);
            if (null == item) return false;

            // The row must carry a bool enable field; unboxing a missing or non-bool value throws.
            return (bool)(item["enable"]);
        }

        /**
         * クライアント側からの使用可能確認.
         */
        public bool isClientEnable(string key)
        {
            Hashtable item = get(key);
            if (null == item) return false;

            Configs configs = ServiceLocator<Configs>.Instance;
            // Debug mode returns before the row's clientEnable field is read, so every existing
            // row counts as client-enabled.
            if (configs.IsDebugMode) return true;

            return (bool)(item["clientEnable"]);
        }

        /**
         * 使用可能期間確認.
         */
        public string[] getPeriods(string key)
        {
            Hashtable item = get(key);
            if (null == item) return null;
            Configs configs = ServiceLocator<Configs>.Instance;

            // Debug mode replaces the stored periods with one fixed wide period string. The row
            // must still exist, because a missing row returns null before this check.
            if (configs.IsDebugMode)
            {
                return new string[]{"1970/1/1 0:00-2050/12/31 23:59"};
            }
            else
            {
                ArrayList periods = (ArrayList)item["periods"];
                // ArrayList.ToArray(typeof(string)) builds a string[] and throws if any element is
                // not a string.
                return (string[])periods.ToArray(typeof(string));
            }
        }

        /**
         * 使用可能開始期間確認.
         */
        public string getStartPeriod(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;
            Configs configs = ServiceLocator<Configs>.Instance;

            // The fixed debug start time matches the start of the debug period returned by
            // getPeriods.
            if (configs.IsDebugMode)
            {
                return "1970/1/1 0:00";
            }
            else
            {
                return (string)item["startPeriod"];
            }
        }

        /**
         * 使用可能終了期間確認.
         */
        public string getEndPeriod(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;
            Configs configs = ServiceLocator<Configs>.Instance;

            // The fixed debug end time matches the end of the debug period returned by getPeriods.
            if (configs.IsDebugMode)
            {
                return "2050/12/31 23:59";
            }
            else
            {
                return (string)item["endPeriod"];
            }
        }

        /**
         * クエスト推奨ランクを取得する.
         */
        public int getQuestRank(string key)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            // Uses the same double-then-int unboxing as getAreaStep; the field must be present and
            // numeric.
            return (int)((double)item["questRank"]);
        }

        /**
         * クエストのソートNOを取得する.
         */
        public int getSortNo(string key)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            return (int)((double)item["sortNo"]);
        }

        /**
         * バナーIDを取得する.
         */
        public string getBanner(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            return ((string)item["banner"]);
        }

        /**
         * 周回上限を取得する.
         */
        public int getRoundLimit(string key)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            return (int)((double)item["roundLimit"]);
        }

        /// デバック用
        /**
         * 使用可能確認.
         */
        public bool debug_isEnable(string key)
        {
            // Reads the same field as isEnable. The debug_ readers below differ from their
            // counterparts only by skipping the Configs debug-mode checks that getPeriods,
            // getStartPeriod and getEndPeriod make.
            Hashtable item = get(key);
            if (null == item) return false;

            return (bool)(item["enable"]);
        }

        /**
         * 使用可能期間確認.
         */
        public string[] debug_getPeriods(string key)
        {
            Hashtable item = get(key);
            if (null == item) return null;

            ArrayList periods = (ArrayList)item["periods"];
            return (string[])periods.ToArray(typeof(string));
        }

        /**
         * 使用可能開始期間確認.
         */
        public string debug_getStartPeriod(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            return (string)item["startPeriod"];
        }

        /**
         * 使用可能終了期間確認.
         */
        public string debug_getEndPeriod(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            return (string)item["endPeriod"];
        }

        /**
         * クエストのソートNOを取得する.
         */
        public int debug_getSortNo(string key)
        {
            Hashtable item = get(key);
            if (null == item) return 0;

            return (int)((double)item["sortNo"]);
        }

        public string debug_raidBossEncountId(string key)
        {
            Hashtable item = get(key);
            if (null == item) return string.Empty;

            return (string)item["raidBossEncountId"];
        }
    }
}
