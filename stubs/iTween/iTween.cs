// Stand-in for the iTween tweening plugin (MoveTo, MoveBy, Stop). Nothing is animated: the end position
// is set at once; a looping tween (it has no end) leaves the object where it is. A tween that does not
// loop sends its "oncomplete" message (to "oncompletetarget", or the moved object, with
// "oncompleteparams") once its time has passed (time, or distance / speed; default 1s), from the tween's
// own Update, so a completion that starts a new tween does not recurse. Keys are read case-insensitively.
// Stop removes the object's pending tweens.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeOutCubic }
	public enum LoopType { none, loop, pingPong }

	float mTime, mElapsed;
	bool mRealTime;
	string mOnComplete;
	GameObject mCompleteTarget;
	object mCompleteParams;

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, true); }

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) { t.mOnComplete = null; t.enabled = false; Destroy(t); }
	}

	static void Launch(GameObject target, Hashtable raw, bool by)
	{
		Hashtable args = new Hashtable();
		foreach (DictionaryEntry e in raw) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
		Transform tr = target.transform;
		bool local = !by && args["islocal"] is bool l && l;
		Vector3 from = local ? tr.localPosition : tr.position;
		Vector3 to = by ? from + (args["amount"] is Vector3 a ? a : Vector3.zero) : (args["position"] is Transform pt ? pt.position : args["position"] is Vector3 p ? p : from);
		if (args.Contains("x")) to.x = (by ? from.x : 0f) + Convert.ToSingle(args["x"]);
		if (args.Contains("y")) to.y = (by ? from.y : 0f) + Convert.ToSingle(args["y"]);
		if (args.Contains("z")) to.z = (by ? from.z : 0f) + Convert.ToSingle(args["z"]);
		if (args["looptype"] is LoopType loop && loop != LoopType.none) return;
		if (local) tr.localPosition = to; else tr.position = to;
		iTween tw = target.AddComponent<iTween>();
		tw.mTime = args.Contains("time") ? Convert.ToSingle(args["time"]) : args.Contains("speed") ? Vector3.Distance(from, to) / Convert.ToSingle(args["speed"]) : 1f;
		tw.mRealTime = args["ignoretimescale"] is bool rt && rt;
		tw.mOnComplete = args["oncomplete"] as string;
		tw.mCompleteTarget = args["oncompletetarget"] as GameObject;
		tw.mCompleteParams = args["oncompleteparams"];
	}

	void Update()
	{
		mElapsed += mRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (mElapsed < mTime) return;
		enabled = false;
		Destroy(this);
		if (string.IsNullOrEmpty(mOnComplete)) return;
		GameObject to = mCompleteTarget != null ? mCompleteTarget : gameObject;
		if (mCompleteParams != null) to.SendMessage(mOnComplete, mCompleteParams, SendMessageOptions.DontRequireReceiver);
		else to.SendMessage(mOnComplete, SendMessageOptions.DontRequireReceiver);
	}
}
