// Stand-in for NGUI's controls: UIButtonMessage, UICheckbox, UISlider, UIScrollBar, UIImageButton
// and UIGrid. They react to the input messages that the player delivers to a tapped object
// (OnPress(true), OnPress(false), OnClick).
using UnityEngine;

// Sends functionName, with its own object as the argument, to target (or itself) on its trigger.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject to = target != null ? target : gameObject;
		to.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// A click toggles it.
public class UICheckbox : MonoBehaviour
{
	public bool isChecked;

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}

// Value 0..1; with numberOfSteps > 1 it snaps to the nearest of that many even steps.
public class UISlider : MonoBehaviour
{
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			rawValue = v;
		}
	}
}

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] float rawValue = 0f;

	public float scrollValue
	{
		get { return rawValue; }
		set { rawValue = Mathf.Clamp01(value); }
	}
}

// A button that swaps its sprite on hover and press; nothing is drawn, so it only marks the button.
public class UIImageButton : MonoBehaviour
{
}

// Lays its active children out in cells, in child order: maxPerLine children down a column
// (cellHeight apart, downward), then the next column cellWidth to the right. maxPerLine 0 means
// one column. Repositions at Start and on the first Update after repositionNow is set.
public class UIGrid : MonoBehaviour
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			int row = maxPerLine > 0 ? n % maxPerLine : n, col = maxPerLine > 0 ? n / maxPerLine : 0;
			t.localPosition = new Vector3(cellWidth * col, 0f - cellHeight * row, t.localPosition.z);
			n++;
		}
	}
}
