// Stand-in for the game's Facebook wrapper: Facebook sign-in is not rebuilt, so Login answers
// OnLoginResult(false) and no friends' photos are ever loaded (OnLoadPhotoFinished never fires).
using UnityEngine;

public class FacebookManager
{
	public static FacebookManager instance = new FacebookManager();

	public delegate void deleOnLoginResult(bool succ);
	public delegate void deleOnLoadPhotoFinished();
	public deleOnLoginResult OnLoginResult;
	public deleOnLoadPhotoFinished OnLoadPhotoFinished;

	public void Login()
	{
		Debug.Log("FacebookManager.Login: Facebook sign-in not available");
		if (OnLoginResult != null)
		{
			OnLoginResult(false);
		}
	}
}
