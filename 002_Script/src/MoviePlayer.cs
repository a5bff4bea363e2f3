/*
 * An empty MonoBehaviour with only a parameterless constructor and no behaviour.
 */
using UnityEngine;

public class MoviePlayer : MonoBehaviour
{	
	
	public MoviePlayer()
	{}
}
