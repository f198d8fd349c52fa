// Stand-in for NGUI's tweens: UITweener (the timing) and TweenColor, TweenScale, TweenAlpha (what
// they change). A tween runs in Update with Time.deltaTime over `duration` seconds.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseOut }
	public enum Style { Once, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;

	float mFactor = 0f;   // position along the tween, 0..1
	float mDir = 1f;      // +1 forward, -1 backward

	void Update()
	{
		mFactor += mDir * (duration > 0f ? Time.deltaTime / duration : 1f);
		if (style == Style.PingPong)
		{
			// Bounce off either end, reversing direction.
			if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDir = -mDir; }
			else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDir = -mDir; }
		}
		else if (mFactor > 1f || mFactor < 0f)
		{
			// Once: stops at the end it reached.
			mFactor = Mathf.Clamp01(mFactor);
			enabled = false;
		}
		Sample(mFactor);
	}

	void Sample(float f)
	{
		f = Mathf.Clamp01(f);
		if (method == Method.EaseOut) f = Mathf.Sin(f * Mathf.PI * 0.5f);
		OnUpdate(f);
	}

	// Applies the tween at eased position f (0 = from, 1 = to).
	protected abstract void OnUpdate(float f);

	// Runs the tween forward (towards `to`) or backward from where it is now.
	public void Play(bool forward)
	{
		mDir = forward ? 1f : -1f;
		enabled = true;
	}

	// The tween of type T on go (added if missing), restarted from its beginning.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T t = go.GetComponent<T>();
		if (t == null) t = go.AddComponent<T>();
		t.mFactor = 0f;
		t.mDir = 1f;
		t.duration = duration;
		t.enabled = true;
		return t;
	}
}

// Tweens the colour of the widget on its object.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = Color.Lerp(from, to, f);
	}
}

// Tweens its transform's local scale.
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f)
	{
		transform.localScale = Vector3.Lerp(from, to, f);
	}
}

// Tweens the alpha of the widget on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float f)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = Mathf.Lerp(from, to, f);
	}

	// Fades the widget on go from its present alpha to `alpha` over `duration` seconds.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		UIWidget w = go.GetComponent<UIWidget>();
		t.from = w != null ? w.alpha : 1f;
		t.to = alpha;
		return t;
	}
}
