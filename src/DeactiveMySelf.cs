/*
 * Switches its GameObject off Delay seconds after each time it is enabled.
 */
using UnityEngine;

public class DeactiveMySelf : MonoBehaviour {
	public float Delay = 0;

	void OnEnable()
	{
		Invoke("Deactive", Delay);
	}
	
	void Deactive()
	{
		gameObject.SetActive(false);
	}
}
