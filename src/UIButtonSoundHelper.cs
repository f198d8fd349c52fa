/*
 * Plays a System-category sound effect with the chosen pitch when the OnHover, OnPress or OnClick
 * message arriving here matches the selected Trigger.
 */
using UnityEngine;

public class UIButtonSoundHelper : MonoBehaviour {
	
	public enum Trigger{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	public SoundHelper.eType soundType;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1.0f;
	public float pitch = 1.0f;

	private void OnHover(bool isOver){
		if( enabled )
			if( (isOver && trigger == Trigger.OnMouseOver) ||
			   (!isOver && trigger == Trigger.OnMouseOut) ){
				// Hover picks by its flag: OnMouseOver plays on OnHover(true), OnMouseOut on
				// OnHover(false).
				SoundHelper.SePlay( SoundHelper.eCategory.System, soundType, pitch );
			}
	}

	private void OnPress(bool isPressed){
		if( enabled )
			if( (isPressed && trigger == Trigger.OnPress) ||
			   (!isPressed && trigger == Trigger.OnRelease)){
				// OnPress plays on press-down, OnRelease on OnPress(false).
				SoundHelper.SePlay( SoundHelper.eCategory.System, soundType, pitch );
			}
	}
	
	private void OnClick(){
		if( enabled )
			if (trigger == Trigger.OnClick){
				SoundHelper.SePlay( SoundHelper.eCategory.System, soundType, pitch  );
			}
	}
}
