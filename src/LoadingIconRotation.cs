/*
 * Spins its object by 45 degrees around z every 0.1 seconds for as long as it lives.
 */
using UnityEngine;
using System.Collections;

/**
 * アイコンを回すアレ
 */
public class LoadingIconRotation : MonoBehaviour 
{
	private float m_RZ = 0.0f;
	
	private IEnumerator Start()
	{
		Vector3 rot = Vector3.zero;
		
		while(true) {
			rot.z -= 45.0f; 
			transform.localRotation = Quaternion.Euler(rot);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
