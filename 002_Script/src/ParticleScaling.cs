/*
 * Before each camera renders this object, passes its world position, lossy scale, and that
 * camera's view matrix and inverse to the material.
 */
using UnityEngine;

public class ParticleScaling : MonoBehaviour
{
	public void OnWillRenderObject()
	{
		renderer.material.SetVector( "_Center", transform.position );
		renderer.material.SetVector( "_Scaling", transform.lossyScale );
		renderer.material.SetMatrix( "_Camera", Camera.current.worldToCameraMatrix );
		renderer.material.SetMatrix( "_CameraInv", Camera.current.worldToCameraMatrix.inverse );
	}
}
