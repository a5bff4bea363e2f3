/*
 * Labels a UIButton with a concept string; on a value change it passes that string to the callback
 * and closes the SortFilterRoot it is parented under, if any.
 */
using UnityEngine;

public class SnapshotConceptButton : MonoBehaviour
{
	public delegate void Callback(string text);
	private string concept_;


	public void setUp(string concept, Callback callback)
	{
		UIButton button = GetComponent<UIButton>();
		button.Text = concept;
		concept_ = concept;

		button.SetValueChangedDelegate(delegate(IUIObject obj){
			if(callback != null){
				callback(concept_);
				// The parent is a SortFilterRoot only while SnapshotUploadDialog.CreateConcept has
				// moved the button under that popup.
				SortFilterRoot sortFilter = transform.parent.GetComponent<SortFilterRoot>();
				if(sortFilter){
					sortFilter.onClose();
				}
			}
		});
	}
}
