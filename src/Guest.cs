/*
 * Drives one store guest: it wanders along the floor on chained iTween moves, shows an order
 * bubble after two seconds, and, once WaitForFood is called, fills a wait meter until time runs
 * out, the player taps, or the ordered food is already at max level. On completion it sells the
 * food (or shows a failed bubble), may drop a tip, and walks out fast; the walk-out tween's
 * callback hands the guest back to the store and hides it. mElapsed, mIsWaiting and mIsComplete
 * are shared by Update, OnTap and SetPause. Tutorial guests walk to a fixed spot and advance
 * tutorial steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Melsanor;
using Protocol;

public class Guest : MonoBehaviour
{
	/// <summary>
	/// iTween speed, set by Reset to 0.4–0.6 times mAnimSpeed.
	/// </summary>
	private float mWalkSpeed = 0.5f;

	private float mWaitingTime = 5f;

	/// <summary>
	/// Counts two phases in turn: wandering time before the bubble, then waiting time.
	/// </summary>
	private float mElapsed;

	private Animator mAnimator;

	private Store mStore;

	private bool mIsComplete;

	private bool mIsWaiting;

	private MsgGuest mGuestInfo;

	private Image mImage;

	private Fx_Order mBubbleEffect;

	private MsgFood mFoodToOrder;

	private uint mFloor;

	private bool mIsPaused;

	/// <summary>
	/// Multiplier applied on the next Reset; RemoveFromParent sets it back to 1.
	/// </summary>
	private float mAnimSpeed = 1f;

	public bool IsTutorial;

	private GameUI mGameUI;

	/// <summary>
	/// Set by ShowBubble; while true, a waiting guest completes on its next Update.
	/// </summary>
	private bool mIsFoodMaxLevel;

	public float AnimSpeed
	{
		set
		{
			mAnimSpeed = value;
		}
	}

	public float Elapsed
	{
		get
		{
			return mElapsed;
		}
	}

	public float WaitingTime
	{
		get
		{
			return mWaitingTime;
		}
		set
		{
			mWaitingTime = value;
		}
	}

	public Store Store
	{
		set
		{
			mStore = value;
		}
	}

	public bool IsComplete
	{
		get
		{
			return mIsComplete;
		}
	}

	public bool IsWaiting
	{
		get
		{
			return mIsWaiting;
		}
	}

	public MsgGuest GuestInfo
	{
		set
		{
			mGuestInfo = value;
		}
	}

	public MsgFood Food
	{
		set
		{
			mFoodToOrder = value;
		}
	}

	public uint Floor
	{
		get
		{
			return mFloor;
		}
		set
		{
			mFloor = value;
		}
	}

	private void Awake()
	{
		mImage = transform.Find("Img").GetComponent<Image>();
		mAnimator = mImage.GetComponent<Animator>();
		mBubbleEffect = transform.Find("Fx_Bubble").GetComponent<Fx_Order>();
		mBubbleEffect.Parent = GetComponent<Guest>();
		mGameUI = GameObject.Find("UI Root").GetComponent<GameUI>();
	}

	private void Start()
	{
		useGUILayout = false;
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Walk restarts the tween because a running iTween keeps the speed it started with; a walk-out
	/// already under way keeps its old speed.
	/// </summary>
	public void IncreaseAnimationSpeed(float val)
	{
		mWalkSpeed *= val;
		mAnimator.speed *= val;
		if (!mIsComplete)
		{
			Walk();
		}
	}

	public void Reset()
	{
		mImage.transform.localScale = new Vector3(1f, 1f, 1f);
		transform.localPosition = new Vector3(0f, 0f, 0f);
		mIsComplete = false;
		mIsWaiting = false;
		mIsPaused = false;
		mElapsed = 0f;
		mWalkSpeed = Random.Range(0.4f, 0.6f) * mAnimSpeed;
		// Animator speed follows walk speed: with mAnimSpeed 1, walk 0.6 gives 1.1 and 0.4 gives
		// 0.9; with mAnimSpeed 2, walk 1.2 gives 2.2.
		mAnimator.speed = (1f + (mWalkSpeed / mAnimSpeed - 0.5f)) * mAnimSpeed;
		mAnimator.Play("Walk");
		Walk();
		mBubbleEffect.Reset();
	}

	private void Update()
	{
		if (!mIsComplete && !mIsPaused)
		{
			if (mIsWaiting)
			{
				// Both ratios are compared so the tutorial step fires only on the frame the wait
				// crosses 30%, e.g. at 1.5 s of a 5 s wait.
				float prevWaitRatio = mElapsed / mWaitingTime;
				mElapsed += Time.deltaTime;
				float waitRatio = mElapsed / mWaitingTime;
				mBubbleEffect.SetFillAmount(waitRatio);
				// FoodComplete sets mIsComplete, so this runs once.
				if (mElapsed >= mWaitingTime || mIsFoodMaxLevel)
				{
					FoodComplete();
				}

				if (IsTutorial && prevWaitRatio < 0.3f && waitRatio >= 0.3f)
				{
					mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_BUBBLE);
				}
			}
			else
			{
				mElapsed += Time.deltaTime;
				// The bubble is shown again every 2 seconds until WaitForFood switches to waiting.
				if (mElapsed >= 2f)
				{
					mElapsed = 0f;
					ShowBubble();
					if (IsTutorial)
					{
						mGameUI.StartTutorialStep(TUTORIAL_STEP.GUEST_ENTERED);
					}
				}
			}
		}
	}

	public void OnTap()
	{
		if (!mIsComplete)
		{
			// During the tutorial, taps count only in the TAP_BUBBLE step.
			if (IsTutorial)
			{
				if (mGameUI.GetTutorialStep() == TUTORIAL_STEP.TAP_BUBBLE)
				{
					mGameUI.StartTutorialStep(TUTORIAL_STEP.WAIT_FOR_GO_OUT);
				}
				else
				{
					return;
				}
			}
			// A tap before waiting starts does nothing.
			if (mIsWaiting)
			{
				FoodComplete();
			}
		}
	}

	private void Walk()
	{
		iTween.Stop(gameObject);
		// The tween's oncomplete calls Walk again, so each arrival picks a new target and the
		// guest keeps wandering.
		Vector3 target = (IsTutorial ? new Vector3(3f, 0f, 0f) : new Vector3(Random.Range(-1.88f, 3.75f), 0f, 0f));
		// A negative x scale mirrors the sprite to face left.
		if (target.x < transform.localPosition.x)
		{
			mImage.transform.localScale = new Vector3(-0.01f, 0.01f, 1f);
		}
		else
		{
			mImage.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		}
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", target);
		hashtable.Add("speed", mWalkSpeed);
		hashtable.Add("easetype", iTween.EaseType.linear);
		hashtable.Add("islocal", true);
		hashtable.Add("oncomplete", "Walk");
		hashtable.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, hashtable);
	}

	private void WalkOut()
	{
		iTween.Stop(gameObject);
		mImage.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
		Hashtable hashtable = new Hashtable();
		hashtable.Add("position", new Vector3(4.65f, 0f, 0f));
		// Walking out runs at six times walk speed; FoodComplete doubled the animation to match.
		hashtable.Add("speed", mWalkSpeed * 6f);
		hashtable.Add("easetype", iTween.EaseType.linear);
		hashtable.Add("islocal", true);
		hashtable.Add("oncomplete", "_Destroy");
		hashtable.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, hashtable);
	}

	private void ShowBubble()
	{
		int foodLevel = 1;
		MsgUserFood userFood = UserDataManager.instance.GetUserFoodByUid(mFoodToOrder.uid);
		if (userFood != null)
		{
			foodLevel = (int)userFood.lev;
		}
		// Max level when level equals the upgrade count, e.g. 3 upgrades at level 3; with no user
		// record, level 1 is assumed.
		mIsFoodMaxLevel = mFoodToOrder.upgrade_list.Count == foodLevel;

		mBubbleEffect.ShowBubble(mFoodToOrder.icon_small);
	}

	public void WaitForFood()
	{
		mElapsed = 0f;
		mIsWaiting = true;
		mStore.StartCook();
	}

	private void FoodComplete()
	{
		mIsComplete = true;
		mIsWaiting = false;
		MsgUserFood userFood = UserDataManager.instance.GetUserFoodByUid(mFoodToOrder.uid);
		// Without a user record there is no sale, no tip, only the fail bubble.
		if (userFood != null)
		{
			mStore.FoodSold(mFoodToOrder);
			mBubbleEffect.Pop();
			CheckTipDrop();
		}
		else
		{
			mBubbleEffect.Fail();
		}
		mAnimator.speed *= 2f;
		WalkOut();
	}

	private void CheckTipDrop()
	{
		// The guest kind's tip, dropped with its probability, is worth its rate times the sale
		// price; it falls in the store until tapped. A tutorial guest has no guest kind.
		MsgTip tip = (mGuestInfo != null) ? GameDataManager.instance.GetTip(mGuestInfo.tip) : null;
		if (tip != null && Random.Range(0f, 1f) <= tip.prob)
		{
			GameObject go = ResourceManager.instance.LoadAndInstantiate("UI/Tip", mStore.transform);
			go.transform.position = transform.position;
			// Example: sell price 100 and rate 0.2 give a tip of 20.
			go.GetComponent<Tip>().Amount = (ulong)((float)mStore.GetFoodSellPrice(false) * tip.rate);
		}
	}

	public void SetPause(bool pause)
	{
		mIsPaused = pause;
		// Stopping the tween is needed both ways; resuming starts a fresh tween from the current
		// position.
		iTween.Stop(gameObject);
		if (pause)
		{
			mBubbleEffect.Pause();
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		mBubbleEffect.Resume();
		if (mIsComplete)
		{
			WalkOut();
		}
		else
		{
			Walk();
		}
		// Cooking is started again for a guest still waiting.
		if (mIsWaiting)
		{
			mStore.StartCook();
		}
	}

	/// <summary>
	/// Called by name as the walk-out tween's oncomplete.
	/// </summary>
	private void _Destroy()
	{
		mStore.OnGuestMoveOut(gameObject);
		RemoveFromParent();
		if (IsTutorial)
		{
			mGameUI.StartTutorialStep(TUTORIAL_STEP.TAP_COLLECT_BTN);
			IsTutorial = false;
		}
	}

	/// <summary>
	/// The object is deactivated and hidden from the hierarchy rather than destroyed; Reset
	/// restores its position, scale and state.
	/// </summary>
	public void RemoveFromParent()
	{
		mFloor = 0u;
		iTween.Stop(gameObject);
		mBubbleEffect.Hide();
		gameObject.SetActive(false);
		mAnimSpeed = 1f;
		gameObject.hideFlags = HideFlags.HideInHierarchy;
	}
}

