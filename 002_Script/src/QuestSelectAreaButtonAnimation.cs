using System;
using System.Collections;
using UnityEngine;

public class QuestSelectAreaButtonAnimation : MonoBehaviour
{
	public delegate void Callback();

	private QuestSelectAreaButtonAnimation.Callback callback_;

	/// <summary>
	/// Unselected buttons are flung away by physics; the selected one moves to the centre, runs the
	/// callback, then scales up and fades out.
	/// </summary>
	public void play(bool isSelection, QuestSelectAreaButtonAnimation.Callback callback)
	{
		if (!isSelection)
		{
			Rigidbody component = base.gameObject.GetComponent<Rigidbody>();
			component.useGravity = true;
			Configs instance = ServiceLocator<Configs>.Instance;
			// Pushes the button in the direction from a point half a screen height above the
			// origin to the button, so it flies away from that point.
			Vector3 vector = base.gameObject.transform.position - new Vector3(0f, -instance.screenHeight_ * 0.5f, 0f);
			vector.Normalize();
			component.AddForce(vector * 300f, ForceMode.Impulse);
			return;
		}
		this.callback_ = callback;
		iTween.Stop(base.gameObject, "MoveTo");
		// Target y is the parent's world y, which places the button at its parent's origin.
		float num = base.gameObject.transform.position.y - base.gameObject.transform.localPosition.y;
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			0,
			"y",
			num,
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
		this.callback_.Invoke();
		this.fadeout();
	}

	private void fadeout()
	{
		float num = 0.375f;
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			1.5,
			"y",
			1.5,
			"time",
			num,
			"easetype",
			iTween.EaseType.linear,
			"delay",
			0.5f
		});
		iTween.ScaleTo(base.gameObject, args);
		MeshRenderer[] componentsInChildren = base.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			MeshRenderer meshRenderer = componentsInChildren[i];
			GameObject gameObject = meshRenderer.gameObject;
			args = iTween.Hash(new object[]
			{
				"a",
				0f,
				"time",
				num,
				"delay",
				0.5f
			});
			iTween.ColorTo(gameObject, args);
		}
	}

	private void Update()
	{
		Rigidbody component = base.gameObject.GetComponent<Rigidbody>();
		// Once far below the screen the button is deactivated and gravity stopped, so the fall
		// does not go on for ever.
		if (base.transform.position.y < -10000f)
		{
			component.useGravity = false;
			base.gameObject.active = false;
		}
	}
}
