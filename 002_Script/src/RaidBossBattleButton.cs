/*
 * Shows the first friend button group when first is true, otherwise the second group.
 */
using UnityEngine;

public class RaidBossBattleButton : MonoBehaviour 
{
	public GameObject firstFriendButtons_;
	public GameObject secondFriendButtons_;
	
	public void setUp ( bool first )
	{
		firstFriendButtons_.SetActiveRecursively( first );
		secondFriendButtons_.SetActiveRecursively( !first );
	}
}
