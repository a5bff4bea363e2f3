/*
 * Shows a filling timer icon over a parent object. Call play first, then stop with a callback.
 * Update fills the icon over half a second. Once stop has been called and more than 0.5 s has
 * passed, each renderer gets the shared shader and iTween fades alpha from 1 to 0 over 0.25 s.
 * After the fade, the callback runs and the object is destroyed. The shader is loaded once into a
 * static and stays cached until release clears it.
 */
using System.Collections;
using UnityEngine;

public class PoliticWaitingIcon : MonoBehaviour
{
	private const float defaultWaitTime_g = 0.5f;
	private const float defaultOffset_g = -1000.0f;
	private static Shader endEffectShader_ = null;
	
	private TimerIcon waitingIcon_ = null;
	private bool isStop_ = false;
	private float accumurateTime_ = 0.0f;

	public delegate void Callback();
	private Callback callback_ = null;
	private bool isFinish_ = false;
	
	void Start()
	{
		if(null == endEffectShader_)
		{
			Material material = SceneResources.load<Material>("GUITextMtl");
			endEffectShader_ = material.shader;
		}
	}
	
	void OnDestroy()
	{
		MeshRenderer[] renderers = waitingIcon_.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers)
		{
			// Reading renderer.material creates per-renderer material instances, so they are
			// destroyed explicitly.
			DestroyImmediate(renderer.material);
		}
		Destroy(waitingIcon_);
	}

	public static void release()
	{
		endEffectShader_ = null;
	}

	public void play(Camera viewCamera, Transform parent, Quaternion rotate)
	{
		waitingIcon_ = ((GameObject)Instantiate(SceneResources.load<GameObject>("WaitingIcon"))).GetComponent<TimerIcon>();
		waitingIcon_.setTimerRatio(defaultWaitTime_g);

		Camera cameraTmp = viewCamera;
		// Projects the parent to screen space at depth 1 and back, so the icon appears one unit in
		// front of the camera over the parent.
		Vector3 screenPoint = cameraTmp.WorldToScreenPoint(parent.transform.position);
		screenPoint.z = 1.0f;
		Vector3 worldPoint = cameraTmp.ScreenToWorldPoint(screenPoint);
		
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = rotate;

		waitingIcon_.transform.parent = transform;
		waitingIcon_.transform.localRotation = Quaternion.identity;
		waitingIcon_.transform.position = worldPoint;

		isStop_ = false;
		accumurateTime_ = 0.0f;
	}

	public void stop(Callback callback)
	{
		isStop_ = true;
		callback_ = callback;
	}

	private void playEndEffect()
	{
		// Setting isFinish_ first stops Update, so the fade starts only once.
		isFinish_ = true;
		MeshRenderer[] renderers = waitingIcon_.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers)
		{
			Material material = renderer.material;
			material.shader = endEffectShader_;
		}

		Hashtable hash = iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"time", 0.25f,
			"onupdate", "onUpdateEndEffect",
			"oncomplete", "onEndEffect"
		);
		iTween.ValueTo(gameObject, hash);
	}

	void onUpdateEndEffect(float value)
	{
		MeshRenderer[] renderers = waitingIcon_.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers)
		{
			Material material = renderer.material;
			material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, value));
		}
	}

	void onEndEffect()
	{
		// callback_ is called without a null check, so stop must have supplied one.
		callback_();
		Destroy(gameObject);
	}

	void Update()
	{
		if(null == waitingIcon_)
		{
			return;
		}

		if(isFinish_)
		{
			return;
		}

		accumurateTime_ += Time.deltaTime;
		// Fill ratio: 0.25 s gives 0.5, and anything from 0.5 s on stays at 1.
		waitingIcon_.setTimerRatio(Mathf.Clamp(accumurateTime_, 0f, 0.5f) / 0.5f);

		if(isStop_)
		{
			if(0.5f < accumurateTime_)
			{
				playEndEffect();
			}
		}
	}
}
