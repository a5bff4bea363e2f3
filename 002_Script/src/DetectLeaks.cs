/*
 * On every GUI pass, counts all loaded objects by runtime type name and draws one label per type,
 * with the highest count first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour
{
	void OnGUI()
	{
		var objects = FindObjectsOfType(typeof(Object));
		var dict = new Dictionary<string, int>();
		foreach (var loaded in objects)
		{
			var typeName = loaded.GetType().ToString();
			if (dict.ContainsKey(typeName))
				dict[typeName]++;
			else
				dict[typeName] = 1;
		}
		var sortedCounts = new List<KeyValuePair<string, int>>(dict);
		sortedCounts.Sort(delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
		{
				// Comparing the second pair to the first sorts in descending order of count.
				return nextPair.Value.CompareTo(firstPair.Value);
		});
		foreach (var entry in sortedCounts)
			GUILayout.Label(entry.Key + ": " + entry.Value);
	}
}
