// Stand-in for NGUI's UIRoot and UICamera. UIRoot scales its transform each frame by 2/activeHeight,
// so that a UI camera of orthographic size 1 shows activeHeight units from bottom to top.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	// Every root of the game is fixed-size: its height is manualHeight whatever the screen.
	public enum Scaling { FixedSize }

	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	// Only kept as set: a fixed-size root does not clamp to them.
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	void Awake() { Rescale(); }
	void Update() { Rescale(); }

	void Rescale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

// The camera that NGUI takes its input through. The player raycasts and sends the NGUI input
// messages (OnHover, OnPress, OnClick) to the tapped object itself.
public class UICamera : MonoBehaviour
{
	// The game has no text input fields, so none can hold the focus.
	public static bool inputHasFocus { get { return false; } }
}
