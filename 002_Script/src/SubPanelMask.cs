/*
 * A MonoBehaviour whose Start and Update are empty; it only holds a GameObject reference in
 * dispObj_, which other code or the Inspector can set.
 */
using UnityEngine;

//------------------------------------------------------------------------------
//
// キャラ、背景のマスク対応
//
//------------------------------------------------------------------------------
public class SubPanelMask : MonoBehaviour
{
	public GameObject dispObj_;

	//==========================================================================
	void Start()
	{
	}

	//==========================================================================
	// Update
	void Update()
	{
	}
}
