/*
 * Loads the habit table and groups its row ids by category. The constructor maps the table's
 * category strings to the Category enum, and setup then rebuilds one sorted id list per mapped
 * category. getName and getCategory look up a single row, and getCategoryArray hands out the
 * prebuilt list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HabitTableAccessor : TableAccessorCore {
	
	private const string tableFilename_g = "habit.json";

	public enum Category {
		Invalid = -1,

		None = 0,
		Place,
		BushouType,
		Camp,
		PlayStyle,
		Communication,
		CastleTown,
		TimeZone,
	}
	
	private Dictionary<string, Category> categoryDic;
	private Dictionary<Category, ArrayList> category_;

	public HabitTableAccessor() {

		categoryDic = new Dictionary<string, Category> {
			{ "none", Category.None },
			{ "place", Category.Place },
			{ "bushouType", Category.BushouType },
			{ "camp", Category.Camp },
			{ "playStyle", Category.PlayStyle },
			{ "communication", Category.Communication },
			{ "castleTown", Category.CastleTown },
			{ "timeZone", Category.TimeZone },
		};

		category_ = new Dictionary<Category, ArrayList>();
		setup();
	}

	public void setup() {
		reset(tableFilename_g, "habit");
		// Clearing first lets setup run again without Add throwing on a duplicate category.
		category_.Clear();
		foreach(KeyValuePair<string, Category> pair in categoryDic) {
			category_.Add(pair.Value, createCategoryList(pair.Value));
		}
	}

	private ArrayList createCategoryList(Category category) {
		ArrayList result = new ArrayList();
		foreach(string key in Keys) {
			Hashtable hash = get(key);

			// A category string that is not in categoryDic throws KeyNotFoundException here and in
			// getCategory.
			if (category != categoryDic[hash["category"].ToString()]) {
				continue;
			}

			result.Add(hash["id"].ToString());
		}
		result.Sort();
		return result;
	}

	public string getName(string key) {

		Hashtable hash = get(key);

		if (hash == null) {
			return string.Empty;
		}

		return hash["name"].ToString();
	}

	public Category getCategory(string key) {

		Hashtable hash = get(key);

		if (hash == null) {
			// A missing row reports None; Invalid is never returned here and has no list, so
			// getCategoryArray throws for it.
			return Category.None;
		}

		return categoryDic[hash["category"].ToString()];
	}

	public ArrayList getCategoryArray(Category category) {
		return category_[category];
	}
}
