// Stand-in for the game's rewarded-video wrapper: the video ad network it wraps is not rebuilt, so no ad is
// ever ready or showing, and ShowVideoAd answers OnVideoResult(false) (not watched, nothing granted).
using UnityEngine;

public class VideoAdManager
{
	public static VideoAdManager instance = new VideoAdManager();

	public delegate void deleOnVideoResult(bool finished);
	public deleOnVideoResult OnVideoResult;

	public bool IsVideoAdReady()
	{
		return false;
	}

	public bool IsAdShowing()
	{
		return false;
	}

	public void ShowVideoAd()
	{
		Debug.Log("VideoAdManager.ShowVideoAd: no video ad available");
		if (OnVideoResult != null)
		{
			OnVideoResult(false);
		}
	}
}
