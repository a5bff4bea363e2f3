/*
 * Declares a ShopUpdate subclass with no members of its own.
 */
using UnityEngine;

public class ShopUpdateBuildRecommended : ShopUpdate {
}
