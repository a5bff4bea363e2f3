// Stand-in for the iTween tweening plug-in: MoveTo, ScaleTo, ColorTo, ValueTo and ShakePosition
// with Hashtable arguments. Each tween is an iTween component on the object that runs frame by
// frame (after its delay, over its time, eased, looped if asked) and then sends its oncomplete.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeOutExpo, easeInBack, easeOutBack, easeOutBounce }
	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	float time, elapsed;
	EaseType ease;
	LoopType loop;
	bool began, backward, stopped;
	Vector3 from, to;
	Vector3[] path;
	float fromValue, toValue;
	Renderer[] renderers;
	Color[] fromColors;

	/// <summary>Pairs of key and value into a Hashtable.</summary>
	public static Hashtable Hash (params object[] args)
	{
		Hashtable h = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch (target, "MoveTo", args); }
	public static void ScaleTo (GameObject target, Hashtable args) { Launch (target, "ScaleTo", args); }
	public static void ScaleTo (GameObject target, Vector3 scale, float time) { Launch (target, "ScaleTo", Hash ("scale", scale, "time", time)); }
	public static void ColorTo (GameObject target, Hashtable args) { Launch (target, "ColorTo", args); }
	public static void ValueTo (GameObject target, Hashtable args) { Launch (target, "ValueTo", args); }
	public static void ShakePosition (GameObject target, Hashtable args) { Launch (target, "ShakePosition", args); }

	static void Launch (GameObject target, string kind, Hashtable given)
	{
		Hashtable a = new Hashtable ();
		foreach (DictionaryEntry e in given)
			a[e.Key.ToString ().ToLowerInvariant ()] = e.Value;
		iTween t = target.AddComponent<iTween> ();
		t.kind = kind;
		t.args = a;
		t.time = a.ContainsKey ("time") ? Convert.ToSingle (a["time"]) : 1f;
		t.elapsed = a.ContainsKey ("delay") ? -Convert.ToSingle (a["delay"]) : 0f;
		t.ease = a.ContainsKey ("easetype") ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
		t.loop = a.ContainsKey ("looptype") ? (LoopType)a["looptype"] : LoopType.none;
	}

	/// <summary>Stops every tween on the object.</summary>
	public static void Stop (GameObject target) { Stop (target, null); }

	/// <summary>Stops the tweens of one kind ("MoveTo", "ValueTo"…) on the object.</summary>
	public static void Stop (GameObject target, string kind)
	{
		foreach (iTween t in target.GetComponents<iTween> ())
			if (kind == null || string.Equals (t.kind, kind, StringComparison.OrdinalIgnoreCase))
				t.Dispose ();
	}

	/// <summary>The number of tweens running on the object.</summary>
	public static int Count (GameObject target)
	{
		int n = 0;
		foreach (iTween t in target.GetComponents<iTween> ())
			if (!t.stopped)
				n++;
		return n;
	}

	void Dispose ()
	{
		stopped = true;
		Destroy (this);
	}

	float Arg (string key, float fallback) { return args.ContainsKey (key) ? Convert.ToSingle (args[key]) : fallback; }

	Vector3 Axes (Vector3 v)
	{
		return new Vector3 (Arg ("x", v.x), Arg ("y", v.y), Arg ("z", v.z));
	}

	void Begin ()
	{
		switch (kind) {
		case "MoveTo":
			from = transform.position;
			path = args["path"] as Vector3[];
			// Only x, y and z are read here; a position argument, which iTween's MoveTo accepts,
			// is ignored in this stub.
			to = Axes (from);
			break;
		case "ScaleTo":
			from = transform.localScale;
			to = args.ContainsKey ("scale") ? (Vector3)args["scale"] : Axes (from);
			break;
		case "ShakePosition":
			from = transform.position;
			to = new Vector3 (Arg ("x", 0f), Arg ("y", 0f), Arg ("z", 0f));
			break;
		case "ValueTo":
			fromValue = Arg ("from", 0f);
			toValue = Arg ("to", 0f);
			break;
		case "ColorTo":
			renderers = GetComponentsInChildren<Renderer> ();
			fromColors = new Color[renderers.Length];
			for (int i = 0; i < renderers.Length; i++)
				fromColors[i] = renderers[i].material.color;
			break;
		}
	}

	void Apply (float p)
	{
		switch (kind) {
		case "MoveTo":
			// Path points are joined by straight segments in this stub, while iTween runs a curve
			// through them.
			if (path != null && path.Length > 1) {
				float s = p * (path.Length - 1);
				int i = Math.Min ((int)s, path.Length - 2);
				transform.position = path[i] + (path[i + 1] - path[i]) * (s - i);
			} else {
				transform.position = from + (to - from) * p;
			}
			break;
		case "ScaleTo":
			transform.localScale = from + (to - from) * p;
			break;
		case "ShakePosition":
			float left = 1f - p;
			transform.position = from + new Vector3 (to.x * left * UnityEngine.Random.Range (-1f, 1f), to.y * left * UnityEngine.Random.Range (-1f, 1f), to.z * left * UnityEngine.Random.Range (-1f, 1f));
			break;
		case "ValueTo":
			// Only ValueTo sends onupdate here, and onstart is never sent, unlike iTween, which
			// sends both for every kind of tween.
			Send ("onupdate", fromValue + (toValue - fromValue) * p);
			break;
		case "ColorTo":
			for (int i = 0; i < renderers.Length; i++) {
				Color c = fromColors[i];
				// Only r, g, b and a are read; a color argument, which iTween's ColorTo accepts,
				// is ignored in this stub.
				renderers[i].material.color = new Color (c.r + (Arg ("r", c.r) - c.r) * p, c.g + (Arg ("g", c.g) - c.g) * p, c.b + (Arg ("b", c.b) - c.b) * p, c.a + (Arg ("a", c.a) - c.a) * p);
			}
			break;
		}
	}

	void Send (string callback, object value)
	{
		string method = args[callback] as string;
		if (method == null)
			return;
		GameObject target = args[callback + "target"] as GameObject;
		if (target == null)
			target = gameObject;
		target.SendMessage (method, value, SendMessageOptions.DontRequireReceiver);
	}

	void Update ()
	{
		if (stopped)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < 0f)
			return;
		if (!began) {
			began = true;
			Begin ();
		}
		float t = time > 0f ? Mathf.Clamp01 (elapsed / time) : 1f;
		Apply (Ease (backward ? 1f - t : t));
		if (t < 1f)
			return;
		if (loop == LoopType.none) {
			if (kind == "ShakePosition")
				transform.position = from;
			Dispose ();
			// The completion message carries no value in this stub; iTween passes oncompleteparams
			// along, which is never read here.
			Send ("oncomplete", null);
			return;
		}
		if (loop == LoopType.pingPong)
			backward = !backward;
		elapsed = 0f;
	}

	float Ease (float t)
	{
		const float s = 1.70158f;
		switch (ease) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeInCubic: return t * t * t;
		case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow (2f, -10f * t);
		case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
		case EaseType.easeOutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
		default: return t;
		}
	}
}
