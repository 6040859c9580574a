/*
 * Shows a "+amount" label that shrinks to one-hundredth scale and drifts up 0.2 units over one
 * second with a cubic ease-out. When iTween calls _Destroy at the end, it removes itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TipGainText : MonoBehaviour {
    // Use this for initialization
    void Start () {
        transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        Hashtable moveBy = new Hashtable();
        moveBy.Add("amount", new Vector3(0, 0.2f, 0));
        moveBy.Add("time", 1);
        moveBy.Add("easetype", iTween.EaseType.easeOutCubic);
        moveBy.Add("onComplete", "_Destroy");
        moveBy.Add("oncompletetarget", gameObject);
        iTween.MoveBy(gameObject, moveBy);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

	void _Destroy()
	{
		Destroy(gameObject);
	}

	public void SetAmount(ulong amount)
	{
		GetComponent<Text>().text = "+" + Utils.ConvertToStringWithComma(amount, 8, true);
	}
}
