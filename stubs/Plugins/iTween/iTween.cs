// Stand-in for iTween: tweens an object's position or scale over time. Each tween is an iTween
// component added to the tweened object; it runs in Update with Time.deltaTime and removes itself
// at the end. Keys: position, y, scale, islocal, time, delay, easetype, looptype, oncomplete,
// oncompletetarget (default: the tweened object), oncompleteparams.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeOutExpo, easeInCubic, easeOutCubic, easeOutQuart, easeInBack, easeInCirc, easeOutBounce }
	public enum LoopType { none, pingPong }

	enum Kind { Move, Scale, Punch }

	Kind kind;
	Hashtable args;
	bool local, begun, reverse, done;
	Vector3 start, end;
	float time = 1f, delay, elapsed;
	EaseType ease = EaseType.easeOutExpo;   // iTween's default curve
	LoopType loop = LoopType.none;

	// Builds a Hashtable from alternating keys and values.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }

	// Shakes the scale by up to `amount` around where it is and settles back there.
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), Kind.Punch, false);
	}

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		// A new tween of the same kind replaces one still running on the object.
		foreach (iTween old in target.GetComponents<iTween>())
		{
			if (old.kind == kind && !old.done) { old.done = true; Destroy(old); }
		}
		iTween tw = target.AddComponent<iTween>();
		tw.kind = kind;
		tw.args = args;
		tw.local = args.Contains("islocal") && (bool)args["islocal"];
		if (args.Contains("time")) tw.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tw.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) tw.ease = (EaseType)args["easetype"];
		if (args.Contains("looptype")) tw.loop = (LoopType)args["looptype"];
		if (from)
		{
			// Set the start at once; the tween ends where the object was.
			tw.end = tw.Current();
			tw.start = tw.Target(tw.end);
			tw.Apply(tw.start);
			tw.begun = true;
		}
	}

	Vector3 Current()
	{
		if (kind == Kind.Move) return local ? transform.localPosition : transform.position;
		return transform.localScale;
	}

	void Apply(Vector3 v)
	{
		if (kind != Kind.Move) transform.localScale = v;
		else if (local) transform.localPosition = v;
		else transform.position = v;
	}

	// The value named by the arguments: a whole vector, or y replacing that part of `basis`.
	Vector3 Target(Vector3 basis)
	{
		string key = kind == Kind.Move ? "position" : kind == Kind.Scale ? "scale" : "amount";
		if (args.Contains(key)) return (Vector3)args[key];
		if (args.Contains("y")) basis.y = Convert.ToSingle(args["y"]);
		return basis;
	}

	void Update()
	{
		if (done) return;
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!begun)
		{
			begun = true;
			start = Current();
			end = Target(start);
		}
		float p = time > 0f ? Mathf.Min(1f, (elapsed - delay) / time) : 1f;
		float f = reverse ? 1f - p : p;
		if (kind == Kind.Punch) Apply(start + end * Punch(f));
		else Apply(start + (end - start) * Ease(ease, f));
		if (p < 1f) return;

		if (loop == LoopType.none)
		{
			done = true;
			Destroy(this);
		}
		else
		{
			// pingPong: the next pass runs backwards, keeping the time past this one.
			elapsed = delay + (elapsed - delay - time);
			reverse = !reverse;
		}
		if (args.Contains("oncomplete"))
		{
			GameObject to = args["oncompletetarget"] as GameObject;
			if (to == null) to = gameObject;
			to.SendMessage((string)args["oncomplete"], args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	// A damped swing that starts and ends at zero.
	static float Punch(float t)
	{
		if (t <= 0f || t >= 1f) return 0f;
		return Mathf.Sin(t * Mathf.PI * 4f) * (1f - t);
	}

	// Eased progress for t in 0..1: 0 at the start, 1 at the end.
	static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: { float u = 1f - t; return 1f - u * u * u; }
			case EaseType.easeOutQuart: { float u = 1f - t; return 1f - u * u * u * u; }
			case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
			case EaseType.easeOutBounce: return Bounce(t);
			default: return t;
		}
	}

	// Falls and bounces three times, each bounce lower, to rest at 1.
	static float Bounce(float t)
	{
		const float k = 7.5625f, d = 2.75f;
		if (t < 1f / d) return k * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
		t -= 2.625f / d; return k * t * t + 0.984375f;
	}
}
