/*
 * Marks a scene object as the arrival point for the listed resource types, as seen through
 * camera_.
 */
using UnityEngine;

public class PoliticGainResourceTarget : MonoBehaviour
{
	public ResourceType[] type;
	public Camera camera_;
}
