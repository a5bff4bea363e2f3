/*
 * Each frame copies this object's renderer material alpha onto the assigned SpriteText, so the
 * text fades along with it.
 */
using UnityEngine;

/// <summary>
/// SpriteTextがBlink対応してなかったので、材料になるSpriteより薄く描く。これで代わりに…。
/// </summary>
public class StrategyTextBlink : MonoBehaviour
{
	public SpriteText spriteText_;

	public void Update()
	{
		if (null == spriteText_)
		{
			return;
		}
		
		Color c = spriteText_.Color;
		c.a = renderer.material.color.a;
		spriteText_.Color = c;
	}
}
