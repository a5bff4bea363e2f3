/*
 * Copies the text of a target SysFontText into this object's SysFontText whenever it changes and
 * draws it in black; setTarget takes the target from a transform.
 */
using UnityEngine;

public class BattleTextBack : MonoBehaviour
{
	public SysFontText target;
	private SysFontText me;

	// Use this for initialization
	void Start()
	{
		me = gameObject.GetComponent<SysFontText>();
		if ( me != null ) {
			me.FontColor = Color.black;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if ( target == null || me == null ) {
			return;
		}

		if ( target.Text != me.Text ) {
			me.Text = target.Text;
		}
	}

	public void setTarget ( Transform tg )
	{
		target = tg.GetComponent<SysFontText>();
		// Start runs again so the component is found even when setTarget is called before Unity's
		// Start.
		Start();

	}
}
