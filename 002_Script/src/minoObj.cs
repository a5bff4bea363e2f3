/*
 * Moves the object inside moveRect_ at velocity force_. Whenever a step leaves the rectangle, it
 * turns 90 degrees and steps again.
 */
using System;
using UnityEngine;

public class minoObj : MonoBehaviour
{
	public Rect moveRect_;
	public Vector3 force_;

	private void Start()
	{
		// The start point is inset by one frame's travel on each axis. The heading is then turned
		// by a random whole angle from -30 to 29 degrees.
		float mx = Mathf.Abs(this.force_.x) * Time.smoothDeltaTime;
		float my = Mathf.Abs(this.force_.y) * Time.smoothDeltaTime;
		base.transform.localPosition = new Vector2(UnityEngine.Random.Range(this.moveRect_.x + mx, this.moveRect_.x + this.moveRect_.width - mx), UnityEngine.Random.Range(this.moveRect_.y + my, this.moveRect_.y + this.moveRect_.height - my));
		this.force_ = Quaternion.AngleAxis((float)UnityEngine.Random.Range(-30, 30), Vector3.forward) * this.force_;
	}

	private void Update()
	{
		float deltaT = Time.smoothDeltaTime;
		base.transform.Translate(this.force_ * deltaT);
		// Keeps turning and stepping until the position is back inside the rectangle.
		while (!this.moveRect_.Contains(base.transform.localPosition))
		{
			this.force_ = Quaternion.AngleAxis(90f, Vector3.forward) * this.force_;
			base.transform.Translate(this.force_ * deltaT);
		}
	}
}
