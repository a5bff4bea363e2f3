/*
 * Base for each item-use screen; toPrevMode handles the back action.
 */
using UnityEngine;

public abstract class DeckUseItem_itemViewMode : MonoBehaviour
{
	public abstract void toPrevMode();
}
