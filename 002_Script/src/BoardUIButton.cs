/*
 * Adds no members: it is a UIButton under its own type name.
 */
using UnityEngine;

public class BoardUIButton : UIButton {
}
