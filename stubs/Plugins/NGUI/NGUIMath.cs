// Stand-in for NGUI's NGUIMath and Localization.
using UnityEngine;

public static class NGUIMath
{
	// World bounds of the widgets on active objects at and under t: each widget covers the unit
	// square of its transform. With no widget: t's position. Callers read only the centre.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
	{
		UIWidget[] ws = t.GetComponentsInChildren<UIWidget>();
		if (ws.Length == 0) return new Bounds { center = t.position };
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in ws)
		{
			for (int c = 0; c < 4; c++)
			{
				Vector3 p = w.transform.TransformPoint(new Vector3((c & 1) == 0 ? -0.5f : 0.5f, (c & 2) == 0 ? -0.5f : 0.5f, 0f));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		return new Bounds { center = (min + max) * 0.5f };
	}
}

// Language selection holder. The game reads its own string tables, so only the chosen
// language's name is kept.
public class Localization : MonoBehaviour
{
	static Localization mInst;

	public string currentLanguage;

	// Made on first use on a kept object named "Localization" (no scene holds one).
	public static Localization instance
	{
		get
		{
			if (mInst == null)
			{
				GameObject go = new GameObject("Localization");
				DontDestroyOnLoad(go);
				mInst = go.AddComponent<Localization>();
			}
			return mInst;
		}
	}
}
