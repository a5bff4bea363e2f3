/*
 * Component that only holds references to the siege day, field and advantage sprites and to the
 * rest-time label.
 */
using UnityEngine;


public class vsSetting_SiegeSituation : MonoBehaviour {

	public PackedSprite day_;
	public PackedSprite dayField_;
	public PackedSprite fieldAdvantage_;
	public SpriteText restTime_;
}
