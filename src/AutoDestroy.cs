/*
 * Counts Timer down each frame and destroys its GameObject when it reaches zero.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
	float m_fRemainTime;
	public float Timer{
		get{ return m_fRemainTime; }
		set{ m_fRemainTime=value; }
	}
	void Update(){
		m_fRemainTime -= Time.deltaTime;
		if( m_fRemainTime <= 0 ){
			Destroy( gameObject );
		}
	}
}
