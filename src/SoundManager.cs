using System.Collections.Generic;
using UnityEngine;
using Melsanor;

/// <summary>
/// Music and sound effects, from the clips "Sound/{BG}" and "Sound/{FX}". Each effect has its own
/// AudioSource, so a looping effect can be stopped by name. Muting follows user.is_muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static SoundManager mInstance;
	public static SoundManager instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new GameObject("SoundManager").AddComponent<SoundManager>();
				DontDestroyOnLoad(mInstance.gameObject);
			}
			return mInstance;
		}
	}

	private AudioSource mBG;
	private Dictionary<FX, AudioSource> mFx = new Dictionary<FX, AudioSource>();
	private bool mMuted;

	void Awake()
	{
		mMuted = UserDataManager.instance.user != null && UserDataManager.instance.user.is_muted;
		mBG = gameObject.AddComponent<AudioSource>();
		mBG.loop = true;
		mBG.mute = mMuted;
	}

	private AudioSource GetFxSource(FX fx)
	{
		AudioSource source;
		if (!mFx.TryGetValue(fx, out source))
		{
			source = gameObject.AddComponent<AudioSource>();
			source.clip = Resources.Load(string.Format("Sound/{0}", fx)) as AudioClip;
			source.mute = mMuted;
			mFx.Add(fx, source);
		}
		return source;
	}

	/// <summary>
	/// A looping effect plays until StopFx.
	/// </summary>
	public void PlayFx(FX fx, bool loop = false)
	{
		AudioSource source = GetFxSource(fx);
		source.loop = loop;
		source.Play();
	}

	public void PlayFxAfterDelay(FX fx, float delay)
	{
		AudioSource source = GetFxSource(fx);
		source.loop = false;
		source.PlayDelayed(delay);
	}

	public void StopFx(FX fx)
	{
		GetFxSource(fx).Stop();
	}

	public void PlayBG(BG bg)
	{
		mBG.clip = Resources.Load(string.Format("Sound/{0}", bg)) as AudioClip;
		mBG.Play();
	}

	public void SetMuted(bool muted)
	{
		mMuted = muted;
		mBG.mute = muted;
		foreach (AudioSource source in mFx.Values)
		{
			source.mute = muted;
		}
	}
}
