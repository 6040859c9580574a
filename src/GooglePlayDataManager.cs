// Stand-in for the game's Google Play saved-games wrapper: the cloud save is not rebuilt, so
// ReadSavedGame answers OnReadComplete(null) (no cloud data) and WriteSavedGame keeps nothing.
using UnityEngine;
using Protocol;

public class GooglePlayDataManager
{
	public static GooglePlayDataManager instance = new GooglePlayDataManager();

	public delegate void deleOnReadComplete(MsgUser userdata);
	public deleOnReadComplete OnReadComplete;

	public void ReadSavedGame(string name)
	{
		Debug.Log(string.Format("GooglePlayDataManager.ReadSavedGame({0}): no cloud save available", name));
		if (OnReadComplete != null)
		{
			OnReadComplete(null);
		}
	}

	// Called from the save worker thread, so it touches nothing of the engine.
	public void WriteSavedGame(byte[] data)
	{
	}
}
