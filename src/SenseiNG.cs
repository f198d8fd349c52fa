/*
 * Shows its GameObject for 2.5 seconds per Appeal, then runs the stored callback and hides the
 * object again; Start hides it at first.
 */
using UnityEngine;
using System.Collections;


public class SenseiNG : MonoBehaviour {
	//コールバックデリゲータ
	public delegate void OnCompleted( );
	OnCompleted m_OnCompleted;
	
	bool m_bAppealStart;
	
	public OnCompleted onCompleted{set{m_OnCompleted=value;}}
	
	// Use this for initialization
	void Start () {
		m_bAppealStart = false;
		gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if( m_bAppealStart ){
			// The request is handled here, and because the coroutine restarts, a second Appeal
			// during the wait starts the 2.5 seconds over.
			StopCoroutine( "Appeal_Exec" );
			StartCoroutine( "Appeal_Exec" );
			m_bAppealStart = false;
		}
	}
	//アピールの開始
	public void Appeal( OnCompleted p_OnCompleted ){
		m_OnCompleted = p_OnCompleted;
		gameObject.SetActive(true);
		m_bAppealStart = true;
	}
	IEnumerator Appeal_Exec()
	{
		yield return new  WaitForSeconds(2.5f);
		if( m_OnCompleted != null ){
			m_OnCompleted();
		}
		gameObject.SetActive(false);
	}
}
