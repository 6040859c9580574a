/*
 * Shows the intro screen. It enables downloaded data and uses the Korean logo on Korean systems.
 * It then starts the login manager's patch, shows its progress, and loads the Game scene
 * asynchronously when patching completes.
 */
using UnityEngine;
using Melsanor;

public class IntroScene : MonoBehaviour {	
	/// <summary>
	/// Time of the last Escape press; zero means no press yet.
	/// </summary>
	float mLastBackBtnTime = 0.0f;
	
	void Awake() {
		Constants.useDownloadData = true;
		
		if(Application.systemLanguage == SystemLanguage.Korean) {
			UITexture logo = GameObject.Find("UI Root/Logo").GetComponent<UITexture>();
			logo.mainTexture = Resources.Load("BG/Src/logo_kr") as Texture;			
			logo.MakePixelPerfect();
		}		
	}
	
	// Use this for initialization
	void Start () {
		UILabel txt = GameObject.Find("UI Root/RootProg/Txt").GetComponent<UILabel>();
		UISprite prog = GameObject.Find("UI Root/RootProg/Prog").GetComponent<UISprite>();
	
		LoginManager loginMgr = LoginManager.Instance;
		loginMgr.SetOnPatchProgress = (f)=>{
			txt.text = string.Format("{0} %", (int)Mathf.Ceil(f));
			// Patch progress comes as a percentage, so 42.3 shows "43 %" and fills 0.423 of the
			// bar.
			prog.fillAmount = f/100f;			
		};
		loginMgr.SetOnDownloadProgress = (f1,f2,msg)=>{
			// f1 is used directly as the fill fraction, without the division by 100 applied to
			// patch progress.
			prog.fillAmount = f1;
		};
		loginMgr.SetOnPatchCompleted = (ok)=>{
			SSUnityGameLib.SSUnityGamePush.RegisterPush();

			Application.LoadLevelAsync("Game");
		};
		loginMgr.StartPatch();				
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// A first press, or one more than two seconds after the last, only records the time; a
			// second press within two seconds quits.
			if(mLastBackBtnTime == 0.0f || Time.time-mLastBackBtnTime>2.0f) {				
				mLastBackBtnTime = Time.time;
			} else {
				Application.Quit();				
			}
		}
	}
}
