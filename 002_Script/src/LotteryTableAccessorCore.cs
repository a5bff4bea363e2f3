/*
 * Loads a lottery table through TableAccessorCore and prepares weight data for it. The constructor
 * calls setup. setup resets the base table from the file names the subclass returns, reads each
 * row's weight and secondSort, sums the weights, and sorts the keys by ascending weight, then
 * ascending secondSort. getProbability divides a row's weight by that sum. The two
 * *FromWeightOrder methods look entries up by position in the sorted list.
 */
using System.Collections;
using System.Collections.Generic;

public class LotteryTableAccessorCore : TableAccessorCore
{
	// Inner Class
	// ///////////////////////////////////////////
	public class Val
	{
		public int w;
		public int order;
	}

	public class KeyPair<T>
	{
	    public string key;
	    public T val;

	    public KeyPair(string key, T val) { this.key = key; this.val = val; }
	}

	// Property
	// ///////////////////////////////////////////
	private int sum = 0;

	private List<KeyPair<Val> > weightSortedList = new List<KeyPair<Val>>();

	// public
	// ///////////////////////////////////////////
	public LotteryTableAccessorCore() : base()
	{
		// The overrides are called here, before the subclass constructor body runs, so they can
		// only return fixed values, as each subclass does.
		this.setup();
	}

	// virtual
	protected virtual string getJSONTableFileName()
	{
		return string.Empty;
	}

	protected virtual string getFileBaseName()
	{
		return string.Empty;
	}


	// public
	// ///////////////////////////////////////////
	public void setup()
	{
		this.reset(this.getJSONTableFileName(), this.getFileBaseName());

		string[] keys = this.Keys;
		foreach (string key in keys)
		{
			var row = this.get(key);
			if (row == null)
				continue;

			var val = new Val();
			// Values go through ToString and int.Parse, so a row missing weight or secondSort, or
			// holding a non-integer in either, throws.
			val.w = int.Parse(row["weight"].ToString());
			val.order = int.Parse(row["secondSort"].ToString());

			this.weightSortedList.Add(new KeyPair<Val> (key, val));

			// 経過ウエイトを用意
			this.sum += val.w;
		}
		// Index 0 holds the smallest weight; equal weights are ordered by secondSort.
		this.weightSortedList.Sort((x,y) => {
			if (x.val.w < y.val.w) {
				return -1;
			} else if (x.val.w > y.val.w) {
				return 1;
			}
			if (x.val.order < y.val.order) {
				return -1;
			} else if (x.val.order > y.val.order) {
				return 1;
			}
			return 0;
			});
	}

	public int getAmount(string key)
	{
		System.Collections.Hashtable values = this.get(key);
		if (values == null)
		{
			return 0;
		}
		return int.Parse(values["amount"].ToString());
	}

	public float getProbability(string key)
	{
		Hashtable values = this.get(key);
		if (values == null)
		{
			return 0f;
		}
		int weight = int.Parse(values["weight"].ToString());
		if (this.sum == 0)
		{
			return 0f;
		}
		// Weights 1 and 3 give a sum of 4, so the first row gets 0.25.
		return ((float)weight / this.sum);
	}

	public string getKeyFromWeightOrder(int order)
	{
		// An order past either count returns an empty key rather than throwing.
		if (Count <= order || this.weightSortedList.Count <= order)
		{
			return string.Empty;
		}
		return this.weightSortedList[order].key;
	}
	public float getProbFromWeightOrder(int order)
	{
		if (Count <= order || this.weightSortedList.Count <= order)
		{
			return 0f;
		}
		string key = this.weightSortedList[order].key;
		return this.getProbability(key);
	}
}
