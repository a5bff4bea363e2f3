using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour
{
	void OnGUI()
	{
		// Counts every loaded object on each GUI event, which is costly and meant only for
		// debugging.
		var objects = FindObjectsOfType(typeof(Object));
		var dict = new Dictionary<string, int>();
		foreach (var o in objects)
		{
			var t = o.GetType().ToString();
			if (dict.ContainsKey(t))
				dict[t]++;
			else
				dict[t] = 1;
		}
		var apt = new List<KeyValuePair<string, int>>(dict);
		// Sorts by count, highest first.
		apt.Sort(delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
		{
				return nextPair.Value.CompareTo(firstPair.Value);
		});
		foreach (var k in apt)
			GUILayout.Label(k.Key + ": " + k.Value);
	}
}
