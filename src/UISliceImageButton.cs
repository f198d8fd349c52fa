using UnityEngine;

/// <summary>
/// Swaps background and label colours to the R variants while pressed and restores the colours
/// captured in Awake on release.
/// </summary>
public class UISliceImageButton : MonoBehaviour {

	public Color buttonColorR = Color.yellow;
	/// Whether the button's text will show a different color when it gets hovered over.
	public bool isEnableTextColorChange = true;
	public Color textColorR = Color.white;
	public Color outlineColorR = Color.black;

	// Get the text object
	UILabel label;
	// Get the sprite object
	UISprite background;
	
	// Get the parameter and store the value
	Color buttonColor;
	Color textColor;
	Color outlineColor;
	
	public bool isEnableButtonColorChange;
	public bool isAutoButtonColor;
	public bool isAutoTextColor;

	/// Returns whether the button is enabled or not.
	bool isEnabled { get { return true; } }

	/* ------------------ */
	void Awake()
	{
		Debug.Log ("UISlicesImageButton::Awake ");
		
		// Get the sprite object
		background = gameObject.GetComponentInChildren<UISprite> ();
		if (background != null) {
			buttonColor = background.color;
			// When change is off, the R colour equals the normal one, so pressing shows no
			// difference.
			if( !isEnableButtonColorChange ){
				buttonColorR = buttonColor;
			}else if( isAutoButtonColor ){
				buttonColorR = calcReverseColor( buttonColor );
			}
		}
		// Get the text object
		label = gameObject.GetComponentInChildren<UILabel> ();
		if (label != null) {
			textColor = label.color;
			outlineColor = label.effectColor;
			if( !isEnableTextColorChange ){
				textColorR = textColor;
				outlineColorR = outlineColor;
			}else if( isAutoTextColor ){
				textColorR = calcReverseColor( textColor );
				outlineColorR = calcReverseColor( outlineColor );
			}
		}
	}
	
	void	OnEnable(){
		Debug.Log ("UISlicesImageButton::OnEnable ");
		UpdateColor();
	}

	void	UpdateColor()
	{
		if (label != null) 
		{
			setColor(!isEnabled);
		}
	}
	
	/* ------------------ */
	void OnHover (bool isOver)
	{
		Debug.Log ("UISlicesImageButton::OnHover " + isOver);
	}
	
	/* ------------------ */
	void OnPress (bool pressed)
	{
		Debug.Log ("UISlicesImageButton::OnPress " + pressed);
		setColor (pressed);
	}
	
	/* ------------------ */
	private void setColor(bool p_bIsReverse)
	{
		// It is displayed when the color of the sprite object is the normal color and it is pressed
		if (background != null)
		{
			if( p_bIsReverse ){
				background.color = buttonColorR;
			}else{
				background.color = buttonColor;
			}
		}
		
		// Displayed when the text object is a normal color and pressed
		if (label != null)
		{
			if( p_bIsReverse ){
				label.color = textColorR;
				label.effectColor = outlineColorR;
			}else{
				label.color = textColor;
				label.effectColor = outlineColor;
			}
		}
	}
	
	/* ------------------ */
	private Color calcReverseColor( Color p_Color ){
		float r, g, b, a;
		r = p_Color.r;
		g = p_Color.g;
		b = p_Color.b;
		a = p_Color.a;
		
		float sum = 0.0f;
		// sum is the largest channel plus the smallest.
		if( r > g ){
			sum += Mathf.Max( r, b );
			if( g < b ){
				sum += g;
			}else{
				sum += b;
			}
		}else{
			sum += Mathf.Max( g, b );
			if( r < b ){
				sum += r;
			}else{
				sum += b;
			}
		}
		
		return new Color( sum-r, sum-g, sum-b, a);
	}
}
