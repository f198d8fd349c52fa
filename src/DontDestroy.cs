/*
 * Keeps its GameObject alive across scene loads once it wakes.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour
{
	void Awake ()
	{
		DontDestroyOnLoad(gameObject);
	}
}
