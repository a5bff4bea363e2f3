using UnityEngine;

public class BattleTextColor : MonoBehaviour
{
	public Color color = new Color( 0, 0, 0, 1 );
	// Use this for initialization
	void Start()
	{
		GUIText text = gameObject.GetComponent<GUIText>();

		if ( text != null ) {
			// Sets the color on the font's shared material, so other text using that font changes
			// too.
			text.font.material.color = color;
		}
	}

	// Update is called once per frame
	void Update()
	{
	}
}
