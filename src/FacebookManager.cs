// Stand-in for the game's Facebook wrapper: Facebook sign-in and sharing are not rebuilt, so Login
// answers OnLoginResult(false), Share answers OnShareResult(false) (not shared) and no friends'
// photos are ever loaded (OnLoadPhotoFinished never fires).
using UnityEngine;

public class FacebookManager
{
	public static FacebookManager instance = new FacebookManager();

	public delegate void deleOnLoginResult(bool succ);
	public delegate void deleOnLoadPhotoFinished();
	public delegate void deleOnShareResult(bool shared);
	public deleOnLoginResult OnLoginResult;
	public deleOnLoadPhotoFinished OnLoadPhotoFinished;
	public deleOnShareResult OnShareResult;

	public void Login()
	{
		Debug.Log("FacebookManager.Login: Facebook sign-in not available");
		if (OnLoginResult != null)
		{
			OnLoginResult(false);
		}
	}

	public void Share(string caption)
	{
		Debug.Log("FacebookManager.Share: Facebook sharing not available: " + caption);
		if (OnShareResult != null)
		{
			OnShareResult(false);
		}
	}
}
