/*
 * Sizes, colours and places an object through its assigned SimpleSprite base_g, which setSize and
 * setColor require.
 */
using UnityEngine;

public class CommonItemBase : MonoBehaviour
{
	public SimpleSprite base_g;

	public void setSize(float width, float height)
	{
		base_g.width = width;
		base_g.height = height;
	}

	public void setPos(float x, float y, float z)
	{
		transform.localPosition = new Vector3(x, y, z);
	}

	public void setColor(Color col)
	{
		base_g.SetColor(col);
	}
}
