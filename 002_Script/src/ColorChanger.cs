/*
 * Fades a color from a start to a target over a set time: changeColor arms the fade, update
 * advances it by the frame time and must be called every frame, and NowColor reads the current
 * blend.
 */
using UnityEngine;

public class ColorChanger {

	private bool	active_;

	private float	timer_;
	private float	nowTimer_;

	public Color	lastColor_;
	public Color	finishColor_;
	public Color	nowColor_;

	public ColorChanger() {
		active_			= false;
		timer_			= 0.0f;
		nowTimer_		= 0.0f;
		lastColor_		= Color.white;
		finishColor_	= Color.white;
		nowColor_		= Color.white;
	}

	public bool update() {
		if (false == active_) {
			return false;
		}

		nowTimer_ += Time.deltaTime;
		// Once elapsed time passes the duration it is clamped and the fade stops, so this call
		// still returns true and the next returns false.
		if (nowTimer_ > timer_) {
			nowTimer_ = timer_;
			active_ = false;
		}

		// A duration of zero or less goes to the else branch, so there is no division by zero;
		// duration 2 at 0.5 s gives rate 0.25.
		if (nowTimer_ < timer_) {
			float rate = nowTimer_ / timer_;
			nowColor_ = Color.Lerp(lastColor_, finishColor_, rate);
		}
		else {
			nowColor_ = finishColor_;
		}
		return true;
	}

	public void changeColor(Color lastColor, Color nextColor, float time) {
		active_			= true;

		timer_			= time;
		nowTimer_		= 0.0f;

		lastColor_		= lastColor;
		finishColor_	= nextColor;
		nowColor_		= lastColor_;
	}

	public Color NowColor {
		get {
			return nowColor_;
		}
	}

	public bool IsOriginal {
		get {
			bool isReturn = false;
			do {
				if (nowColor_.r != Color.white.r) {
					break;
				}

				if (nowColor_.g != Color.white.g) {
					break;
				}

				if (nowColor_.b != Color.white.b) {
					break;
				}

				if (nowColor_.a != Color.white.a) {
					break;
				}

				isReturn = true;
			} while (false);
			return isReturn;
		}
	}
}
