// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture) and UIFont. As in NGUI 2 a
// widget covers the unit square of its transform, centred on its local origin: its size is its
// scale. Nothing is drawn; the widgets keep what is set on them.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// There is no atlas or font data to size from, so this only snaps position and size to whole
	// pixels (UI units under a pixel-perfect root).
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition, s = transform.localScale;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
		transform.localScale = new Vector3(Mathf.Max(1f, Mathf.Round(s.x)), Mathf.Max(1f, Mathf.Round(s.y)), s.z);
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = "";
	public UIFont font;
	public Color effectColor = Color.black;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
	public Shader shader;
}

// A bitmap font asset; only passed around.
public class UIFont : MonoBehaviour
{
}
