using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades Img's colour from FromColor to ToColor over Duration seconds once StartFade is called, then
/// removes itself (GameScene adds one to the background for each region change).
/// </summary>
public class FadeColor : MonoBehaviour
{
	public Color FromColor;
	public Color ToColor;
	public float Duration;
	public Image Img;

	private bool mFading = false;
	private float mElapsed = 0f;

	public void StartFade()
	{
		mFading = true;
		mElapsed = 0f;
		Img.color = FromColor;
	}

	void Update()
	{
		if (!mFading)
			return;

		mElapsed += Time.deltaTime;
		Img.color = Color.Lerp(FromColor, ToColor, mElapsed / Duration);
		if (mElapsed >= Duration)
		{
			Destroy(this);
		}
	}
}
