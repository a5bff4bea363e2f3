/*
 * Reads lucky-count reward tiers, each with a count threshold, a reward and contribution points,
 * and returns the next tiers not yet reached. The first getSortedData call builds a list sorted by
 * count and caches it for later calls. A binary search finds the first tier whose count exceeds
 * the current count. Up to maxCount tiers from that point are returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GiganticLuckyCountTableAccessor : TableAccessorCore
{
    public class Data
    {
        public int count;
        public string reward;
        public int contributePoint;
    }

    private const string tableName_g = "giganticLuckyCount";
    private const string tableFilename_g = "giganticLuckyCount.json";
    private List<Data> dataList = new List<Data>();

    public GiganticLuckyCountTableAccessor()
    {
        setup();
    }

    public void setup()
    {
        reset(tableFilename_g, tableName_g);
    }

    /// <summary>
    /// A missing key gives 0; otherwise the value is parsed from its text form.
    /// </summary>
    public int getCount(string key)
    {
        Hashtable hash = get(key);
        if (null == hash) { return 0; }
        return int.Parse(hash["count"].ToString());
    }

    public string getReward(string key)
    {
        Hashtable hash = get(key);
        if (null == hash) { return string.Empty; }
        return hash["reward"].ToString();
    }

    public int getContributePoint(string key)
    {
        Hashtable hash = get(key);
        if (null == hash) { return 0; }
        return int.Parse(hash["contributePoint"].ToString());
    }

    public List<Data> getSortedData(int curCount, int maxCount)
    {
        if (dataList.Count == 0)
        {
            foreach (string key in Keys)
            {
                Data data = new Data();

                data.count = getCount(key);
                data.reward = getReward(key);
                data.contributePoint = getContributePoint(key);

                dataList.Add(data);
            }

            dataList.Sort( delegate(Data l, Data r) {
                if (l.count < r.count) { return -1; }
                else if (l.count > r.count) { return 1; }
                else { return 0; }
            });
        }

        List<Data> returnList = new List<Data>();
        if (dataList.Count == 0)
        {
            return returnList;
        }

        int st = 0;
        int ed = dataList.Count - 1;
        // If the only tier has already been reached, st moves past the end and the list comes back
        // empty.
        if (ed == st && dataList[st].count <= curCount)
        {
            st = ed + 1;
        }

        if (ed > st)
        {
            while (true)
            {
                // Example with counts 10, 20, 30, 40 and curCount 25. First, i is 1 and r = 20 <
                // 25, so st becomes 1. Next, i is 2 with l = 20 and r = 30, so st is 2. Tiers are
                // returned from count 30.
                int i = st + (ed - st) / 2;
                // Reaching index 0 means only the first two tiers remain, so they are compared
                // directly.
                if (i == 0)
                {
                    // For counts 10 and 20 with curCount 15, index 0 is reached but index 1 is
                    // not, so st is 1. If both are reached, st is 2.
                    st = dataList[0].count > curCount ? 0 : (dataList[1].count > curCount ? 1 : 2);
                    break;
                }
                else if (i >= ed)
                {
                    st = ed;
                    break;
                }
                int l = dataList[i - 1].count;
                int r = dataList[i].count;
                // Once only two neighbours remain, st picks the first whose count exceeds
                // curCount, or moves past ed if neither does.
                if (ed - st <= 1)
                {
                    l = dataList[st].count;
                    r = dataList[ed].count;
                    if (l > curCount)
                    {
                        st = st;
                    }
                    else if (r > curCount)
                    {
                        st = ed;
                    }
                    else
                    {
                        st = ed + 1;
                    }
                    break;
                }
                else if (l > curCount)
                {
                    ed = i;
                    continue;
                }
                else if (r < curCount)
                {
                    st = i;
                    continue;
                }
                else if (r == curCount)
                {
                    // A tier whose count equals curCount counts as reached, so the result starts
                    // after it.
                    st = i + 1;
                    break;
                }
                else
                {
                    st = i;
                    break;
                }
            }
        }

        // Returns at most maxCount tiers from st; a maxCount of zero or less gives an empty list.
        for (int i = st; i < dataList.Count && i < st + maxCount; i++)
        {
            returnList.Add(dataList[i]);
        }
        return returnList;
    }
}
