using UnityEngine;

/// <summary>
/// One pooled coin of the collect effect, under UI Root/RootCoin. Reset starts its flight from where
/// it was placed to the gold label, taking Duration seconds; then it is deactivated, which frees it
/// for the pool. ShowFx turns its sparkle (child "Fx") on or off.
/// </summary>
public class Fx_Coin : MonoBehaviour
{
	public float Duration = 0.5f;

	private Transform mTarget;
	private Vector3 mFrom;
	private float mElapsed = 0f;

	public bool ShowFx
	{
		set { transform.Find("Fx").gameObject.SetActive(value); }
	}

	void Awake()
	{
		mTarget = GameObject.Find("UI Root/BottomMenu/RootMoney").transform;
	}

	public void Reset()
	{
		mFrom = transform.position;
		mElapsed = 0f;
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		transform.position = Vector3.Lerp(mFrom, mTarget.position, mElapsed / Duration);
		if (mElapsed >= Duration)
		{
			gameObject.SetActive(false);
		}
	}
}
