using UnityEngine;
using System.Collections;


/// <summary>
/// Shows the teacher's approval stamp: the sprites stay hidden until Appeal is called, and the
/// callback runs 3 seconds after the start.
/// </summary>
public class SenseiComp : MonoBehaviour {
	public UISprite senseiSp;
	public UISprite stampSp;
	//コールバックデリゲータ
	public delegate void OnCompleted( );
	OnCompleted m_OnCompleted;
	
	bool m_bAppealStart;
	Vector3 m_StampScale;
	
	public OnCompleted onCompleted{set{m_OnCompleted=value;}}
	
	// Use this for initialization
	void Start () {
		m_bAppealStart = false;
		m_StampScale = stampSp.transform.localScale;
		VisibilitySet( false );
	}
	
	// Update is called once per frame
	void Update () {
		// The restart is delayed to Update, and Stop comes before Start so that a repeated Appeal
		// restarts the timer instead of firing the callback twice.
		if( m_bAppealStart ){
			StopCoroutine( "Appeal_Exec" );
			StartCoroutine( "Appeal_Exec" );
			m_bAppealStart = false;
		}
	}
	//アピールの開始
	public void Appeal( OnCompleted p_OnCompleted ){
		m_OnCompleted = p_OnCompleted;
		m_bAppealStart = true;
	}
	IEnumerator Appeal_Exec()
	{
		VisibilitySet( true );
		// A repeated Appeal starts again from the stamp's own size, not from where the last tween was.
		stampSp.transform.localScale = m_StampScale;
		iTween.ScaleFrom(stampSp.gameObject, 
			iTween.Hash("scale", stampSp.transform.localScale * 2.0f, "time", 2, "easetype", iTween.EaseType.easeInCirc, "looptype", iTween.LoopType.none));
		// Alpha is set to zero first so the fade runs from invisible up to full over one second
		// while the stamp shrinks from double size over two seconds.
		stampSp.alpha = 0;
		TweenAlpha.Begin(stampSp.gameObject, 1.0f, 1);


		yield return new  WaitForSeconds(3.0f);
		if( m_OnCompleted != null ){
			m_OnCompleted();
		}
	}
	void VisibilitySet(bool p_bVisible){
		UISprite[] coms = GetComponentsInChildren<UISprite>();
		foreach(UISprite sp in coms){
			sp.enabled = p_bVisible;
		}
	}
}
