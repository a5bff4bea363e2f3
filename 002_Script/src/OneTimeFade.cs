/*
 * Update advances t and runs the current state: wait for waitTime, then fade, then destroy the
 * object. time <= 0 destroys at once, and waitTime <= 0 skips the wait.
 */
using UnityEngine;

public class OneTimeFade : MonoBehaviour 
{
	private float t;

	public float waitTime;
	public float time;

	private delegate void State();
	private State state;

	private void end()
	{
		Object.Destroy(gameObject);
	}

	private void wait()
	{
		if(t >= waitTime)
		{
			// t is reset so the fade measures from zero.
			t = 0;
			state = fade;
		}
	}

	private void fade()
	{
		if(t >= time)
		{
			state = end;
			return;
		}

		// Alpha falls linearly from 1 to 0, e.g. 0.5 halfway through.
		gameObject.renderer.material.color = new Color(0, 0, 0, 1 - (t/time));
	}

	private void Start()
	{
		if(time <= 0)
		{
			Object.Destroy(gameObject);
			state = end;
			return;
		}

		if(waitTime <= 0)
		{
			state = fade;
			return;
		}
		else
		{
			state = wait;
		}
	}

	private void Update()
	{
		t += Time.deltaTime;
		state();
	}
}
