/*
 * Animates an area button once a selection is made. The selected button glides linearly to x 0
 * over 1.5 seconds and then invokes the callback. After a 0.5-second delay it grows to 1.5 scale
 * while its meshes fade out. Other buttons get an impulse away from a point half a screen height
 * below the origin and fall under gravity until Update deactivates them below y -10000.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestSelectAreaButtonAnimation : MonoBehaviour
{
	public delegate void Callback();

	private QuestSelectAreaButtonAnimation.Callback callback_;

	public void play(bool isSelection, QuestSelectAreaButtonAnimation.Callback callback)
	{
		if (!isSelection)
		{
			Rigidbody body = base.gameObject.GetComponent<Rigidbody>();
			body.useGravity = true;
			Configs configs = ServiceLocator<Configs>.Instance;
			// The direction runs from that point below the origin out to the button, so buttons
			// scatter outward from it; a 300 impulse is applied along it.
			Vector3 direction = base.gameObject.transform.position - new Vector3(0f, -configs.screenHeight_ * 0.5f, 0f);
			direction.Normalize();
			body.AddForce(direction * 300f, ForceMode.Impulse);
			return;
		}
		this.callback_ = callback;
		// Stops any running move so the new MoveTo tween does not compete with it.
		iTween.Stop(base.gameObject, "MoveTo");
		// The button's world y minus its local y.
		float targetY = base.gameObject.transform.position.y - base.gameObject.transform.localPosition.y;
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			0,
			"y",
			targetY,
			"time",
			1.5f,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"onMoveEnd"
		});
		iTween.MoveTo(base.gameObject, args);
	}

	private void onMoveEnd()
	{
		// callback_ is set only on the selection path, which is the only path that schedules
		// onMoveEnd.
		this.callback_.Invoke();
		this.fadeout();
	}

	private void fadeout()
	{
		float fadeTime = 0.375f;
		// The scale and alpha tweens share the 0.375-second duration and 0.5-second delay, so they
		// run together.
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			1.5,
			"y",
			1.5,
			"time",
			fadeTime,
			"easetype",
			iTween.EaseType.linear,
			"delay",
			0.5f
		});
		iTween.ScaleTo(base.gameObject, args);
		MeshRenderer[] meshRenderers = base.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[i];
			GameObject rendererObject = meshRenderer.gameObject;
			args = iTween.Hash(new object[]
			{
				"a",
				0f,
				"time",
				fadeTime,
				"delay",
				0.5f
			});
			iTween.ColorTo(rendererObject, args);
		}
	}

	private void Update()
	{
		Rigidbody body = base.gameObject.GetComponent<Rigidbody>();
		// Deactivating the object far below the screen stops the fall.
		if (base.transform.position.y < -10000f)
		{
			body.useGravity = false;
			base.gameObject.active = false;
		}
	}
}
