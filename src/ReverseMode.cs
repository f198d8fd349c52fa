/*
 * Turns a UI object upside down whenever the shared static isReverse changes, comparing it each
 * frame with the value this instance last applied. On a change it sets the z rotation to 180 or 0,
 * mirrors any UIAnchor, and sends onChangeMethod to onChangeTarget.
 */
using UnityEngine;

public class ReverseMode : MonoBehaviour 
{
	public static bool isReverse = false;

	public GameObject onChangeTarget;
	public string onChangeMethod;

	private bool m_bCurrentReverse = false;

	void Start()
	{

	}

	void Update()
	{
		if(m_bCurrentReverse != isReverse) {
			Vector3 rot = gameObject.transform.localEulerAngles;
			if(isReverse) {
				rot.z = 180.0f;
			} else {
				rot.z = 0.0f;
			}
			gameObject.transform.localEulerAngles = rot;
			UIAnchor anc = GetComponent<UIAnchor>();
			if(anc != null) {
				if(gameObject.GetComponent<UIPanel>() == null) {
					// Negating both axes mirrors the offset, e.g. (0.1, -0.2) becomes (-0.1, 0.2);
					// objects that also hold a UIPanel keep theirs.
					Vector2 offset = anc.relativeOffset;
					offset.x = offset.x * -1.0f;
					offset.y = offset.y * -1.0f;
					anc.relativeOffset = offset;
				}
				
				// Each side maps to its opposite, e.g. TopLeft to BottomRight; Center stays.
				UIAnchor.Side side = UIAnchor.Side.Center;
				
				switch (anc.side) {
				case UIAnchor.Side.TopLeft:			side = UIAnchor.Side.BottomRight;	break;
				case UIAnchor.Side.Top:				side = UIAnchor.Side.Bottom;		break;
				case UIAnchor.Side.TopRight:		side = UIAnchor.Side.BottomLeft;	break;
				case UIAnchor.Side.Right:			side = UIAnchor.Side.Left;			break;
				case UIAnchor.Side.BottomRight:		side = UIAnchor.Side.TopLeft;		break;
				case UIAnchor.Side.Bottom:			side = UIAnchor.Side.Top;			break;
				case UIAnchor.Side.BottomLeft:		side = UIAnchor.Side.TopRight;		break;
				case UIAnchor.Side.Left:			side = UIAnchor.Side.Right;			break;
				case UIAnchor.Side.Center:			side = UIAnchor.Side.Center;		break;
				}
				
				anc.side = side;
			}
			if(onChangeTarget != null && onChangeMethod != null) {
				onChangeTarget.SendMessage(onChangeMethod, SendMessageOptions.DontRequireReceiver);
			}
			
			m_bCurrentReverse = isReverse;
		}
	}
}
