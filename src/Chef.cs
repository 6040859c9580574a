using UnityEngine;

/// <summary>
/// The chef shown in a store's kitchen; Store plays "Cook" while guests wait and "Idle" after.
/// </summary>
public class Chef : MonoBehaviour
{
	public void PlayAnim(string anim)
	{
		GetComponent<Animator>().Play(anim);
	}
}
