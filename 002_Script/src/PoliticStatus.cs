/*
 * PoliticUserName always reads empty and ignores writes; processAction always returns true.
 */
using UnityEngine;

public class PoliticStatus : MonoBehaviour
{
	public string PoliticUserName {
		get {
			return string.Empty;
		}
		set {
		}
	}
	
	public bool processAction()
	{
		return true;
	}
	
	public void recovery()
	{
	}
}
