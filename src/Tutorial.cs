/*
 * Runs a step-by-step tutorial overlay. Each call to Proceed freezes or resumes game time, shows a
 * text box with a string-table line, and points an animated arrow at the UI element or scene
 * object for the current step. Start shows the first step after one second. Later steps come only
 * through GoToStep, which sets the step and calls Proceed, because Proceed itself never changes
 * mStep. Targets are found by hierarchy path, and objects seen by Camera.main are mapped through
 * the UI camera so the arrow lines up with them.
 */
using UnityEngine;
using System.Collections;
using Melsanor;

public class Tutorial : MonoBehaviour {
	private GameScene mGameScene;
	private TUTORIAL_STEP mStep;
	private GameObject mGuestObject;
	private UILabel mText;
	private Transform mRootText;
	private UISprite mArrow;

	private string mString;

    private void Awake()
    {
		// Each lookup here throws if the named object or child is missing, so this object needs
		// TextBox, TextBox/Txt and Arrow children.
		mGameScene = GameObject.Find("MainGameObject").GetComponent<GameScene>();
		mRootText = transform.Find("TextBox");
		mArrow = transform.Find("Arrow").GetComponent<UISprite>();
		mText = transform.Find("TextBox/Txt").GetComponent<UILabel>();

		// Both start hidden, and nothing shows until Proceed runs.
		mArrow.gameObject.SetActive(false);
		mRootText.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start () {
		mStep = TUTORIAL_STEP.FIRST_COMMENT;

		// Invoke counts scaled time, so this delay only passes while Time.timeScale is above zero.
		Invoke("Proceed", 1);
    }

	// Update is called once per frame
	void Update () {
	
	}

	void Proceed()
	{
		// Time is frozen by default for every step; a step that sets resumeTime lets it run
		// again.
		Time.timeScale = 0;
		mArrow.gameObject.SetActive(false);

		// The defaults show the text at the top and the arrow unflipped, with time left frozen.
		// Each branch overrides only what differs.
		bool resumeTime = false;
		bool showText = true;
		bool showArrow = true;
		bool alignTop = true;
		bool rotateArrow = false;

        // Steps that set no position leave the arrow at this origin. With position zero and scale
        // one, InverseTransformPoint on the arrow itself also gives coordinates usable as its
        // localPosition, provided the arrow has no local rotation.
        mArrow.transform.localPosition = new Vector3(0, 0, 0);
        mArrow.transform.localScale = new Vector3(1, 1, 1);

        if (mStep == TUTORIAL_STEP.FIRST_COMMENT)
		{
			mString = StringTable.Get("str.tutorial.1");
			showArrow = false;
		}
		else if (mStep == TUTORIAL_STEP.WAIT_FOR_GUEST)
		{
			resumeTime = true;
			showText = false;
			showArrow = false;

			// The spawned guest is kept for TAP_BUBBLE, which points the arrow at it. Reaching
			// that step with no guest from here or from SetGuestObject throws.
			mGuestObject = mGameScene.SpawnGuestForTutorial();
		}
		else if (mStep == TUTORIAL_STEP.GUEST_ENTERED)
		{
			mString = StringTable.Get("str.tutorial.2");
			showArrow = false;
		}
		else if (mStep == TUTORIAL_STEP.WAIT_FOR_BUBBLE)
		{
			resumeTime = true;
			showText = false;
			showArrow = false;
		}
		else if (mStep == TUTORIAL_STEP.TAP_BUBBLE)
		{
			mString = StringTable.Get("str.tutorial.3");
			// Maps the guest's world position under Camera.main to the same viewport spot under
			// the UI camera, then into arrow space. The +30 and +60 offsets shift the arrow up and
			// to the right of that spot.
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(mGuestObject.transform.position);
			Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
			Vector3 localPos = mArrow.transform.InverseTransformPoint(pos);
			mArrow.transform.localPosition = new Vector3(localPos.x + 30, localPos.y + 60, 0);
		}
		else if (mStep == TUTORIAL_STEP.WAIT_FOR_GO_OUT)
		{
			resumeTime = true;
			showText = false;
			showArrow = false;
        }
		else if (mStep == TUTORIAL_STEP.TAP_COLLECT_BTN)
		{
			mString = StringTable.Get("str.tutorial.4");
			// The target is under UI Root, so its world position is used as is, with no camera
			// mapping.
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMoney/BtnCollect").transform.position;
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.WAIT_FOR_COLLECT)
		{
			// Time stays frozen and the text stays up during this step. Only a GoToStep call moves
			// past it.
			showArrow = false;
		}
		else if (mStep == TUTORIAL_STEP.TAP_FOOD_MENU_1)
		{
			resumeTime = true;
			showArrow = true;
            mString = StringTable.Get("str.tutorial.5");
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMenuBtn/BtnMenuFood").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.TAP_FOOD_UPGRADE)
		{
			resumeTime = true;
			alignTop = false;
			mString = StringTable.Get("str.tutorial.6");
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_FOOD_UPGRADE2)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.30");
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_STORE_MENU)
		{
			mString = StringTable.Get("str.tutorial.7");
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMenuBtn/BtnMenuStore").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.TAP_STORE_UPGRADE)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.8");
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_FOOD_MENU_2)
		{
			mString = StringTable.Get("str.tutorial.9");
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMenuBtn/BtnMenuFood").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.TAP_FOOD_LEARN)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.10");
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_CHEF_MENU)
		{
			mString = StringTable.Get("str.tutorial.11");
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMenuBtn/BtnMenuChef").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.TAP_CHEF_TO_HIRE)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.12");
		}
		else if (mStep == TUTORIAL_STEP.TAP_NEGOTIATE_BTN)
		{
			mString = StringTable.Get("str.tutorial.13");
			mArrow.transform.position = GameObject.Find("UI Root/MenuPanel_Chef/RootHire/RootSelectedChefInfo/BtnNego").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.SLIDE_TO_MAX)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.14");
		}
		else if (mStep == TUTORIAL_STEP.TAP_NEGOTIATE_CONFIRM)
		{
            mString = StringTable.Get("str.tutorial.16");
			rotateArrow = true;
        }
		else if (mStep == TUTORIAL_STEP.WAIT_FOR_NEGO_RESULT)
		{
			alignTop = false;
            mString = StringTable.Get("str.tutorial.17");
			showArrow = false;
        }
		else if (mStep == TUTORIAL_STEP.TAP_CHEF_LOCATE_BTN)
		{
			mString = StringTable.Get("str.tutorial.18");
		}
		else if (mStep == TUTORIAL_STEP.TAP_STORE_TO_LOCATE)
		{
            mString = StringTable.Get("str.tutorial.19");
			Transform locBtn = mGameScene.GetStoreInfo(1, GameDataManager.instance.regions[0]).transform.Find("BtnLocate");

			// Uses the same camera mapping as TAP_BUBBLE but with no offset. The log line prints
			// each stage of the conversion.
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(locBtn.position);
			Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
			Vector3 localPos = mArrow.transform.InverseTransformPoint(pos);
			Debug.Log(string.Format("p {0} / wp {1} / lp {2} / {3}", viewportPos, pos, localPos, mArrow.transform.localPosition));
			mArrow.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_BUILD_BTN)
		{
			mString = StringTable.Get("str.tutorial.20");

			// This button is under Canvas rather than UI Root, and like the scene objects it is
			// mapped through Camera.main and the UI camera.
			Transform buildBtn = GameObject.Find("Canvas/Panel/ScrollRect/RectTransform/RootExpand/BtnExpand").transform;
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(buildBtn.position);
			Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
			Vector3 localPos = mArrow.transform.InverseTransformPoint(pos);
			Debug.Log(string.Format("p {0} / wp {1} / lp {2} / {3}", viewportPos, pos, localPos, mArrow.transform.localPosition));
			mArrow.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
		}
		else if (mStep == TUTORIAL_STEP.TAP_BUILD_CONFIRM)
		{
			alignTop = false;
			mString = StringTable.Get("str.tutorial.21");
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_SKILL_SWAP_BTN)
		{
			mString = StringTable.Get("str.tutorial.22");
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/BtnSwap").transform.position;
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_SKILL_USE_BTN1)
		{
			mString = StringTable.Get("str.tutorial.23");
			resumeTime = true;
			rotateArrow = true;
		}
		else if (mStep == TUTORIAL_STEP.TAP_SKILL_USE_BTN2)
		{
            mString = StringTable.Get("str.tutorial.24");
			resumeTime = true;
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootSkillBtn/Btn2").transform.position;
			rotateArrow = true;
        }
		else if (mStep == TUTORIAL_STEP.TAP_SKILL_SWAP_BTN2)
		{
            mString = StringTable.Get("str.tutorial.25");
			resumeTime = true;
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/BtnSwap").transform.position;
			rotateArrow = true;
        }
		else if (mStep == TUTORIAL_STEP.EXPLAIN_SKILL_MENU)
		{
            mString = StringTable.Get("str.tutorial.26");
			resumeTime = true;
		}
		else if (mStep == TUTORIAL_STEP.EXPLAIN_QUEST_MENU)
		{
            mString = StringTable.Get("str.tutorial.27");
			resumeTime = true;
			mArrow.transform.position = GameObject.Find("UI Root/BottomMenu/RootMenuBtn/BtnMenuQuest").transform.position;
		}
		else if (mStep == TUTORIAL_STEP.TAP_BALLON)
		{
			mGameScene.SpawnBallon();
			mString = StringTable.Get("str.tutorial.28");
			resumeTime = true;

			// The arrow targets the first child of the store's Kitchen by index, so the child
			// order under Kitchen decides what it points at.
			Transform oven = mGameScene.GetStoreInfo(1, GameDataManager.instance.regions[0]).transform.Find("Kitchen").GetChild(0);
			Vector3 viewportPos = Camera.main.WorldToViewportPoint(oven.position);
			Vector3 pos = UICamera.mainCamera.ViewportToWorldPoint(viewportPos);
			Vector3 localPos = mArrow.transform.InverseTransformPoint(pos);
			mArrow.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
        }
		else if (mStep == TUTORIAL_STEP.LAST_COMMENT)
		{
            mString = StringTable.Get("str.tutorial.29");
			resumeTime = true;
			showArrow = false;
        }

		if (resumeTime)
		{
			Time.timeScale = 1;
		}

		mRootText.gameObject.SetActive(showText);

		if (showText)
		{
			// The text box sits at local y 420 near the top, or at -250 when alignTop is false.
			mRootText.transform.localPosition = new Vector3(0, alignTop ? 420 : -250, 0);
            mText.text = mString;
		}

		// Flipping both axes turns the arrow 180 degrees, so it points the opposite way from the
		// same spot.
		mArrow.transform.localScale = new Vector3(rotateArrow ? -1 : 1, rotateArrow ? -1 : 1, 1);
		mArrow.gameObject.SetActive(showArrow);

        if (showArrow)
        {
            // ignoretimescale keeps both arrow animations running while timeScale is 0.
            if (mStep == TUTORIAL_STEP.SLIDE_TO_MAX)
            {
                // On the slider step, the arrow moves 0.3 units along local x and then restarts
                // from its start point, over and over.
                Hashtable moveBy = new Hashtable();
                moveBy.Add("x", 0.3f);
                moveBy.Add("speed", 0.4f);
                moveBy.Add("easetype", iTween.EaseType.linear);
                moveBy.Add("islocal", true);
                moveBy.Add("loopType", iTween.LoopType.loop);
                moveBy.Add("ignoretimescale", true);
                iTween.MoveBy(mArrow.gameObject, moveBy);

            }
            else
            {
                // Other arrows bob 0.05 units diagonally back and forth. The sign is mirrored when
                // rotateArrow is set, matching the flipped sprite.
                Hashtable moveBy = new Hashtable();
                moveBy.Add("x", rotateArrow ? -0.05f : 0.05f);
                moveBy.Add("y", rotateArrow ? 0.05f : -0.05f);
                moveBy.Add("speed", 0.2f);
                moveBy.Add("easetype", iTween.EaseType.linear);
                moveBy.Add("islocal", true);
                moveBy.Add("loopType", iTween.LoopType.pingPong);
                moveBy.Add("ignoretimescale", true);
                iTween.MoveBy(mArrow.gameObject, moveBy);
            }
        }
    }

	/// <summary>
	/// Lets outside code supply the guest that TAP_BUBBLE points at.
	/// </summary>
	public void SetGuestObject(GameObject obj)
	{
		mGuestObject = obj;
	}

	/// <summary>
	/// Call this after GoToStep, because Proceed resets the arrow to its local origin.
	/// </summary>
	public void SetArrowPosition(Vector3 pos)
	{
		mArrow.transform.position = pos;
	}

	/// <summary>
	/// Proceed applies the new step's freeze, text and arrow at once, whatever timeScale is.
	/// </summary>
	public void GoToStep(TUTORIAL_STEP step)
	{
		mStep = step;
		Proceed();
	}

	public TUTORIAL_STEP GetStep()
	{
		return mStep;
	}

	/// <summary>
	/// Overrides the visibility Proceed chose, until the next Proceed call.
	/// </summary>
	public void SetArrowActive(bool show)
	{
		mArrow.gameObject.SetActive(show);
	}

	public void SetTextBoxActive(bool show)
	{
		mRootText.gameObject.SetActive(show);
	}
}
