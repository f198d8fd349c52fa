using UnityEngine;

public class iOS_StoreKitEventListener : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		// The object removes itself on Awake, so this listener never stays in a scene.
		Destroy(gameObject);
	}
}
