/*
 * Inspector pairing of a skill-enable type with the sprite that shows it.
 */
using UnityEngine;

[System.Serializable]
public class typeObj
{
	public CharacterConflatePreviewSkillType.vsSkilEnableType type_;
	public PackedSprite typeSprite_ = null;
}
