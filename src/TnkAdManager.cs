// Stand-in for the game's wrapper of the Tnk offerwall: the offerwall is not rebuilt, so ShowOfferWall
// opens nothing and grants nothing.
using UnityEngine;

public class TnkAdManager
{
	public static TnkAdManager instance = new TnkAdManager();

	public void ShowOfferWall(string title)
	{
		Debug.Log(string.Format("TnkAdManager.ShowOfferWall({0}): no offerwall available", title));
	}
}
