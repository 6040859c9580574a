using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Order bubble over a guest (child "Fx_Bubble" of the guest prefab, with an Animator and the
/// children "Icon" and "Gauge", both Images). Showing it places the order, so the guest starts
/// waiting for the food; the gauge then shows how long the guest has waited.
/// </summary>
public class Fx_Order : MonoBehaviour
{
	public Guest Parent;

	public void ShowBubble(string iconSmall)
	{
		gameObject.SetActive(true);
		transform.Find("Icon").GetComponent<Image>().sprite = Resources.Load(string.Format("Food/Src/{0}", iconSmall), typeof(Sprite)) as Sprite;
		SetFillAmount(0f);
		GetComponent<Animator>().Play("Show");
		Parent.WaitForFood();
	}

	public void SetFillAmount(float amount)
	{
		transform.Find("Gauge").GetComponent<Image>().fillAmount = amount;
	}

	public void Pop()
	{
		GetComponent<Animator>().Play("Pop");
	}

	public void Fail()
	{
		GetComponent<Animator>().Play("Fail");
	}

	public void Pause()
	{
		GetComponent<Animator>().speed = 0f;
	}

	public void Resume()
	{
		GetComponent<Animator>().speed = 1f;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Clears the bubble for a guest that is coming in; it stays hidden until the guest orders.
	/// </summary>
	public void Reset()
	{
		SetFillAmount(0f);
		Resume();
		Hide();
	}
}
