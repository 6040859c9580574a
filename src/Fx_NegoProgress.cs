using UnityEngine;

/// <summary>
/// The negotiating effect on Dialog_Nego's RootProgress. StartAnim plays it for Duration seconds of
/// real time (the tutorial holds time at 0 while it waits for the result), then OnAnimationEnd is
/// called once. The result itself is shown afterwards by the dialog that follows.
/// </summary>
public class Fx_NegoProgress : MonoBehaviour
{
	public delegate void AnimationEndDelegate();
	public AnimationEndDelegate OnAnimationEnd;

	public float Duration = 2f;

	private bool mPlaying = false;
	private float mElapsed = 0f;

	public void StartAnim(bool isSucc)
	{
		mPlaying = true;
		mElapsed = 0f;
	}

	void Update()
	{
		if (!mPlaying)
			return;

		mElapsed += Time.unscaledDeltaTime;
		if (mElapsed >= Duration)
		{
			mPlaying = false;
			if (OnAnimationEnd != null)
			{
				OnAnimationEnd();
			}
		}
	}
}
