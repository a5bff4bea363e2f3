/// <summary>
/// Serves mission records read from a main JSON table, held by the TableAccessorCore base, and from
/// an optional vendor table chosen by the configured container type. setup loads the main table,
/// sets up the nested MissionTable for the current container, then builds an index-to-id map over
/// both; the constructor runs it, so the accessor is usable once built. getParam searches the
/// vendor table first and falls back to the main table, wrapping the found hashtable in a
/// PoliticMissionTableOne. Every field getter goes through getParam and returns a default (empty
/// string, zero, false, a new empty list or null) when neither table holds the key.
/// </summary>
public class PoliticMissionTableAccessor : TableAccessorCore
{
    // main tabled filename.
    private const string tableFilename_g = "politicMission.json";
    // each table.
    MissionTable mainTable_;
    // vendor table.
    MissionTable vendorTable_;
    // cache of table keys.
    string[] keysCache_;
    // key list from "index" key.
    private System.Collections.Generic.Dictionary<int, string> indexList_
        = new System.Collections.Generic.Dictionary<int, string>();

    public PoliticMissionTableAccessor()
    { setup(); }

    /** setup tables.
    */
    public void setup()
    {
        // The main table must be loaded here before makeIndexList reads Keys from it.
        reset(tableFilename_g, "politicMission");
        vendorTable_ = new MissionTable();
        // A fresh vendor table replaces any earlier one; if the container has no mapped file it
        // stays disabled and only the main table is used.
        vendorTable_.setup(ServiceLocator<Configs>.Instance.Container);

        makeIndexList();
    }

    ////////////////////////////////////////////////////////////
    // for MissionTable
    ////////////////////////////////////////////////////////////
    /** does vendorTable enable to use.
    */
    private bool IsEnableVendorData { get { return vendorTable_ != null ? vendorTable_.IsEnable : false; } }

    /** make index list.
    */
    private void makeIndexList()
    {
        // Cleared first so that calling setup again does not keep indexes from a previous load.
        indexList_.Clear();

        // main data.
        keysCache_ = Keys;
        foreach (string key in keysCache_)
        {
            System.Collections.Hashtable table = get(key);

            // JSON numbers come back boxed as double, so the value is unboxed to double before
            // truncating to int; a record whose index repeats an earlier one overwrites that id.
            indexList_[(int)(double)table["index"]] = (string)table["id"];
        }

        // vendor data.
        if(IsEnableVendorData)
        {
            string[] keys = vendorTable_.Keys;
            foreach (string key in keys)
            {
                System.Collections.Hashtable table = vendorTable_.get(key);

                indexList_[(int)(double)table["index"]] = (string)table["id"];
            }
        }
    }

    public string index2Key(int index){
        // Returns null for an index absent from both tables instead of throwing.
        return indexList_.ContainsKey(index) ? indexList_[index] : null;
    }

    ////////////////////////////////////////////////////////////
    // for hashTable.
    ////////////////////////////////////////////////////////////
    public string[] KeysCache { get { return keysCache_; } }

    /// <summary>
    /// Checking the vendor table first lets a vendor record override a main record with the same
    /// key; each call wraps the hashtable in a new PoliticMissionTableOne.
    /// </summary>
    public PoliticMissionTableOne getParam(string key)
    {
        //////////////////////
        // try to find in vendorTable.
        if (IsEnableVendorData)
        {
            System.Collections.Hashtable table = vendorTable_.get(key);
            if (null != table)
                return new PoliticMissionTableOne(table);
        }

        //////////////////////
        // try to find in main table.
        System.Collections.Hashtable table_org = base.get(key);
        // Null only when the key is in neither table; each getter below turns this into its own
        // default.
        if (null == table_org)
            return null;

        return new PoliticMissionTableOne(table_org);
    }

    ////////////////////////////////////////////////////////////
    /** mission id.
    */
    public string getId(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        // An unknown key yields an empty string, the same result as a record whose id is empty.
        if (null == table) return string.Empty;

        return table.Id;
    }

    /** check type function.
    */
    public string getBootCheckFunc(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table) return string.Empty;

        return table.BootCheckFunc;
    }

    /** check condition data.
    */
    public System.Collections.ArrayList getBootCheckData(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        // Unlike the condition getters, a missing key gives a new empty list rather than null.
        if (null == table) return new System.Collections.ArrayList();

        return table.BootCheckData;
    }

    /** display icon filename.
    */
    public string getIconFileName(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table) return string.Empty;

        return table.IconFileName;
    }

    /** display icon index.
    */
    public int getIconIndex(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        // Zero is returned for an unknown key, the same value an icon index of 0 would give.
        if (null == table) return 0;

        return table.IconIndex;
    }

    /** is auto mission.
    */
    public bool isAutoStart(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return false;

        return table.IsAutoStart;
    }

    /** mission type.
    */
    public string getMissionType(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table) return string.Empty;

        return table.MissionType;
    }

    /** mission target.
    */
    public string getTarget(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table) return string.Empty;

        return table.Target;
    }

    /** need clear count.
    */
    private int getNeedClearCount(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table) return 0;

        return table.NeedClearCount;
    }

    /** does condition exist.
    */
    public bool IsEnableCondition(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return false;

        // A condition slot counts as present only when its count is nonzero; an unknown key also
        // gives false.
        int count = table.getConditionCount(idx);
        return (0 == count) ? false : true;
    }

    /** condition counter.
    */
    public int getConditionCount(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return 0;

        return table.getConditionCount(idx);
    }

    /** icon key.
    */
    public string getConditionDisplayIcon(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        // From here on the getters return null, not an empty value, for an unknown key, so callers
        // must check for null.
        if (null == table)
            return null;

        return table.getConditionIcon(idx);
    }

    /** condition checker type list.
    */
    public System.Collections.ArrayList getConditionType(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionTypes(idx);
    }

    /** condition checker grade list.
    */
    public System.Collections.ArrayList getConditionGrade(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionGrades(idx);
    }

    /** condition checker level list.
    */
    public System.Collections.ArrayList getConditionLevel(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionLevels(idx);
    }

    /** condition checker target list.
    */
    public System.Collections.ArrayList getConditionTarget(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionTargets(idx);
    }

    /** condition checker name list.
    */
    public System.Collections.ArrayList getConditionChecker(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionCheckers(idx);
    }

    /** condition checker args list.
    */
    public System.Collections.ArrayList getConditionArg(string key, int idx)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.getConditionArgs(idx);
    }

    /** accept unlock keys.
    */
    public System.Collections.ArrayList getAcceptUnlock(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.AcceptUnlocks;
    }

    /** clear unlock keys.
    */
    public System.Collections.ArrayList getClearUnlock(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.ClearUnlocks;
    }

    //////////////////////////////
    // etc.
    //////////////////////////////
    /** get unlock keys.
    */
    public System.Collections.ArrayList getUnlockMissions()
    {
        System.Collections.ArrayList ary = new System.Collections.ArrayList();

        string[] keys = Keys;
        // Walks the main table's keys only, yet getParam may serve their values from a vendor
        // record with the same key; vendor-only keys are never visited.
        for (int i = 0; i < Count; ++i)
        {
            string key = keys[i];

            System.Collections.ArrayList accept = getAcceptUnlock(key);
            System.Collections.ArrayList clear = getClearUnlock(key);
            // A mission is listed when either unlock list has entries, e.g. no accept unlocks but
            // one clear unlock still adds the key.
            if (0 != accept.Count || 0 != clear.Count)
                ary.Add(key);
        }

        return ary;
    }

    /** enter script type id.
    */
    public string getEnterScriptTypeId(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.EnterScriptTypeId;
    }

    /** exit script type id.
    */
    public string getExitScriptTypeId(string key)
    {
        PoliticMissionTableOne table = getParam(key);
        if (null == table)
            return null;

        return table.ExitScriptTypeId;
    }

    //////////////////////////////////////////////////
    private class MissionTable : TableAccessorCore
    {
        //////////////////////////////
        // variable.
        //////////////////////////////
        // each table.
        private const string tableFilename_g = "politicMission";

        /// <summary>
        /// Also serves as the enabled flag: null means no file was chosen for the current
        /// container.
        /// </summary>
        string fileName_;   // file name.
        // vendor file list.
        System.Collections.Generic.Dictionary<Configs.ContainerType, string> vendorFile_;

        //////////////////////////////
        // function.
        //////////////////////////////
        /** ctor.
        */
        public MissionTable()
        {
            vendorFile_ = new System.Collections.Generic.Dictionary<Configs.ContainerType, string>();

            // Only one container type is mapped, so every other container leaves the vendor table
            // disabled.
            vendorFile_.Add(	Configs.ContainerType.ymbga	,	"politicMissionYahooMobage"		);
        }

        /** table enabled.
        */
        public bool IsEnable { get { return (null != fileName_) ? true : false; } }

        /** common setup.
        */
        public void setup()
        {
            // Uses the outer class's main filename, passing "politicMission" as the second reset
            // argument.
            fileName_ = PoliticMissionTableAccessor.tableFilename_g;

            reset(fileName_, tableFilename_g);
        }

        /** by kind of vendor.
        */
        public void setup(Configs.ContainerType container)
        {
            // An unmapped container clears fileName_ and returns without calling reset, so
            // IsEnable is false and the table is not loaded.
            if (!vendorFile_.ContainsKey(container))
            {
                fileName_ = null;
                return;
            }

            string filename = vendorFile_[container];

            // The mapped name gets ".json" appended for the file, while the bare name is passed as
            // reset's second argument.
            fileName_ = filename + ".json";
            reset(fileName_, filename);
        }
    }
}
