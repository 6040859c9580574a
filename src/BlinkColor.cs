using UnityEngine;

/// <summary>
/// Blinks the colour of the widget on this object (the collect button) between its own colour and
/// BlinkTo, one full blink every Interval seconds of real time, from StartAnim until Stop.
/// Stop(true) leaves it at BlinkTo, Stop(false) at its own colour.
/// </summary>
public class BlinkColor : MonoBehaviour
{
	public Color BlinkTo = new Color(1f, 0.5f, 0.5f);
	public float Interval = 0.6f;

	private UIWidget mWidget;
	private Color mColor;
	private bool mBlinking = false;
	private float mTime = 0f;

	void Awake()
	{
		mWidget = GetComponent<UIWidget>();
		mColor = mWidget.color;
	}

	public void StartAnim()
	{
		mBlinking = true;
	}

	public void Stop(bool toBlinkColor)
	{
		mBlinking = false;
		mTime = 0f;
		mWidget.color = toBlinkColor ? BlinkTo : mColor;
	}

	void Update()
	{
		if (!mBlinking)
			return;

		mTime += Time.unscaledDeltaTime;
		mWidget.color = Color.Lerp(mColor, BlinkTo, Mathf.PingPong(mTime * 2f / Interval, 1f));
	}
}
