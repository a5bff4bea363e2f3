/*
 * Forwards a click to the scene's first active RankingPicker, if one exists.
 */
using UnityEngine;

public class RankingPickerButton : MonoBehaviour {

	public void onClick(){
		RankingPicker rankingPicker = FindObjectOfType (typeof(RankingPicker)) as RankingPicker;

		if (null != rankingPicker) {
			rankingPicker.onClick();
		}
	}

}
