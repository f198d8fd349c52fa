// Stand-in for NGUI's UIPanel (alpha, clipRange) and UIAnchor (keeps its object on a side of the
// screen seen by the UI camera, offset by a fraction of the screen).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	// Clip centre (x, y) and size (z = width, w = height) in the panel's units.
	public Vector4 clipRange;
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;

	void Update()
	{
		UICamera uc = transform.root.GetComponentInChildren<UICamera>();
		Camera cam = uc != null ? uc.GetComponent<Camera>() : null;
		if (cam == null) return;
		float fx = 0.5f, fy = 0.5f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) fx = 0f;
		if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) fx = 1f;
		if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) fy = 0f;
		if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) fy = 1f;
		Vector3 sp = new Vector3((fx + relativeOffset.x) * Screen.width, (fy + relativeOffset.y) * Screen.height, 0f);
		Vector3 w = cam.ScreenToWorldPoint(sp);
		w.z = transform.position.z;
		transform.position = w;
	}
}
