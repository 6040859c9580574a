/*
 * Fills its "FullLabel" child with the localized slot-full message in Start; it has no other
 * behaviour.
 */
using UnityEngine;

using Protocol;
using Melsanor;

public class MenuChef_Full : MonoBehaviour 
{

	void Awake()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		transform.Find("FullLabel").GetComponent<UILabel>().text = StringTable.Get("str.slot.full");
	}
	
	void Update()
	{
		
	}
}
