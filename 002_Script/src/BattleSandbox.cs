/*
 * Holds scene test routines that Start can run: test01 renders a server texture onto an enlarged
 * plane through BattleTextureCreator, and test02 spawns a sprite-text object from the "font"
 * resource.
 */
using System.Collections.Generic;

using UnityEngine;

public class BattleSandbox : MonoBehaviour
{
	void test01()
	{
		List<GameObject> targetObjects = new List<GameObject>();
		targetObjects.Add( GameObject.CreatePrimitive( PrimitiveType.Plane ) );
		targetObjects[0].transform.localScale = new Vector3( 50, 50, 50 );
		// Turns the plane 90 degrees about X so it faces along the Z axis instead of up.
		targetObjects[0].transform.Rotate( 90, 0, 0 );

		BattleTextureCreator texCreator = new BattleTextureCreator();
		// The size is 256, and "dummy" matches no bust-up type, so the deck prefab is used; the
		// finish callback is empty.
		texCreator.createFromServer( "pict01", "test", string.Empty,
																targetObjects, 256, "dummy", delegate() {
		} );
	}

	private static BattleTextureCreator.LoadFinishCallback finishCallback;
	private void test02()
	{
		GameObject fontObj = SceneResources.load<GameObject>( "font" );
		GameObject font = (GameObject)Object.Instantiate( fontObj );
		font.name = "dummyFont";
		SpriteText spriteText = font.GetComponent<SpriteText>();
		spriteText.Text = "This is a test !";
		spriteText.characterSize = 100.0f;
	}
	private void test03()
	{
	}

	void Start()
	{
		test03();
	}

	// Update is called once per frame
	void Update()
	{
	}
}
