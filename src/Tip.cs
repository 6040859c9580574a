/*
 * Animates a tip token that falls under gravity inside fixed bounds and bounces off the floor and
 * side walls. After it comes to rest, it blinks with shortening gaps and is destroyed three
 * seconds later. Tapping it credits Amount to the game UI and spawns a floating gain label in its
 * place.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Melsanor;

public class Tip : MonoBehaviour {
	bool mStop = false;
	ulong mAmount;
	float mSpeedX = 1;
	float mSpeedY = 1;
	float mGravity = 6.3f;
	float mBottomEdge = -1.12f;
	float mLeftEdge = -3.03f;
	float mRightEdge = 3.03f;
	float mElasticity = 0.5f;
	float mDestoryTime = 3;
	float mBlinkInterval = 0.75f;

    Image mImage;

	public ulong Amount
	{
		set { mAmount = value; }
	}

	void Awake()
	{
		mSpeedX = UnityEngine.Random.Range(1f, 1.2f);
		mSpeedY = UnityEngine.Random.Range(1.2f, 1.4f);
		mImage = GetComponent<Image>();

		// Half the time the token starts moving left.
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			mSpeedX *= -1;
		}
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Gravity keeps acting after mStop, but the position no longer changes; the floor check
        // below keeps clamping it.
        mSpeedY -= mGravity * Time.deltaTime;
        float dx = Time.deltaTime * mSpeedX;
        float dy = Time.deltaTime * mSpeedY;

        if (!mStop) {
            transform.localPosition += new Vector3(dx, dy, 0);
        }

        // Half the rect height is subtracted so the image's lower edge, not its position, meets
        // mBottomEdge.
        if (transform.localPosition.y - mImage.rectTransform.rect.height/2 <= mBottomEdge)
		{
            transform.localPosition = new Vector3(transform.localPosition.x, mBottomEdge + mImage.rectTransform.rect.height/2, transform.localPosition.z);

            // Example: landing at -2 gives 1 upward and halves mSpeedX. Once a bounce leaves less
            // than 0.4, meaning an impact under 0.8, the token stops.
            mSpeedY = -(mSpeedY * mElasticity);
			mSpeedX = mSpeedX * mElasticity;

			if (!mStop && Mathf.Abs(mSpeedY) < 0.4f)
			{
				mStop = true;
                Blink();
                Invoke("_Destroy", mDestoryTime);
            }
		}

		if (transform.localPosition.x - mImage.rectTransform.rect.width / 2 < mLeftEdge)
		{
            transform.localPosition = new Vector3((mLeftEdge + mImage.rectTransform.rect.width/2), transform.localPosition.y, transform.localPosition.z);
			// Side walls keep 80% of the horizontal speed, while the floor keeps 50%.
			mSpeedX *= -0.8f;
		}
		else if (transform.localPosition.x + mImage.rectTransform.rect.width / 2 > mRightEdge)
		{
            transform.localPosition = new Vector3((mRightEdge - mImage.rectTransform.rect.width / 2), transform.localPosition.y, transform.localPosition.z);
			mSpeedX *= -0.8f;
		}
    }

    void Blink()
    {
        Invoke("Hide", mBlinkInterval);
        
    }

    void Hide()
    {
        gameObject.SetActive(false);
        Invoke("Show", 0.1f);
    }

    void Show()
    {
        gameObject.SetActive(true);
        // Visible spells shrink each cycle: 0.75, 0.5625, then 0.421875 seconds.
        mBlinkInterval *= 0.75f;
        Blink();
    }

    void _Destroy()
    {
        Destroy(gameObject);
    }

	public void OnTap()
	{
        // Cancels the pending blink and destroy calls before the object goes away.
        CancelInvoke();
		GameObject.Find("UI Root").GetComponent<GameUI>().GainMoney(mAmount);
        GameObject go = ResourceManager.instance.LoadAndInstantiate("UI/TipGainText", transform.parent);
        go.transform.localPosition = transform.localPosition;
        go.GetComponent<TipGainText>().SetAmount(mAmount);

        Destroy(gameObject);
    }
}
