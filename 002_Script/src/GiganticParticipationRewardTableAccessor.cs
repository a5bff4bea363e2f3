/*
 * Reads participation reward tiers given as count ranges. Starting from the tier that contains the
 * current count, it returns up to maxCount tiers in order of range start. The tier list is built
 * on the first getSortedData call, normalized, sorted by min and then cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GiganticParticipationRewardTableAccessor : TableAccessorCore
{
    public class Data
    {
        public int min;
        public int max;
        public string reward;
        public bool bLast;
    }

    private const string tableName_g = "giganticParticipationReward";
    private const string tableFilename_g = "giganticParticipationReward.json";
    private List<Data> dataList = new List<Data>();

    public GiganticParticipationRewardTableAccessor()
    {
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, tableName_g);
    }

    public ArrayList getRange(string key)
    {
        Hashtable hash = get(key);
        if (null == hash) { return null; }
        // The range is read as min at index 0 and max at index 1. A missing key gives null.
        return (ArrayList)hash["range"];
    }

    public string getReward(string key)
    {
        Hashtable hash = get(key);
        if (null == hash) { return string.Empty; }
        return hash["rewardId"].ToString();
    }

    public List<Data> getSortedData(int curCount, int maxCount)
    {
        if (dataList.Count == 0)
        {
            foreach (string key in Keys)
            {
                Data data = new Data();

                ArrayList range = getRange(key);
                data.min = int.Parse(range[0].ToString());
                data.max = int.Parse(range[1].ToString());
                // A min of -1 means open start; a max of -1 marks the last tier, covering min
                // and above. Otherwise max is exclusive, so [10,20] becomes 10..19.
                if (data.min == -1) { data.min = 0; }
                if (data.max == -1) { data.max = data.min; data.bLast = true; }
                else { data.max--; }
                data.reward = getReward(key);

                dataList.Add(data);
            }

            // List.Sort is not stable, so tiers with equal min values keep no guaranteed order.
            dataList.Sort(delegate(Data l, Data r) {
                if (l.min < r.min) { return -1; }
                else if (l.min > r.min) { return 1; }
                else { return 0; }
            });
        }

        List<Data> returnList = new List<Data>();
        if (dataList.Count == 0)
        {
            return returnList;
        }

        int ix = 0;
        // With no tier containing curCount, ix ends at Count and an empty list results.
        foreach (Data data in dataList)
        {
            // Example with ranges [0,10], [10,20] and [20,-1], which become 0..9, 10..19 and 20
            // onward. A curCount of 15 stops at the second tier. A curCount of 500 stops at the
            // last tier, because bLast ignores max.
            if (data.min <= curCount &&
                (data.bLast || curCount <= data.max))
            {
                break;
            }
            ix++;
        }

        for (int i = ix; i < dataList.Count && i < ix + maxCount; i++)
        {
            returnList.Add(dataList[i]);
        }
        return returnList;
    }
}
