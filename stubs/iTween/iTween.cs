// Stand-in for the iTween tweening plugin (MoveTo, MoveBy, Stop). Nothing is animated: a tween with a looptype
// never ends, so the object stays where it is; any other tween sets the end position at once ("position" for
// MoveTo, the position plus "amount" for MoveBy; local with "islocal" for MoveTo) and, once its "time" has passed,
// sends "oncomplete" (to "oncompletetarget", or the moved object, with "oncompleteparams") from the tween's own
// Update, so a completion that starts a new tween does not recurse. Keys are read case-insensitively. Stop removes
// the object's pending tweens.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeOutCubic }
	public enum LoopType { loop, pingPong }

	float mTime, mElapsed;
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
		if (args.Contains("looptype")) return;
		Transform tr = target.transform;
		if (by) tr.position += (Vector3)args["amount"];
		else if (args["islocal"] is bool local && local) tr.localPosition = (Vector3)args["position"];
		else tr.position = (Vector3)args["position"];
		iTween tw = target.AddComponent<iTween>();
		tw.mTime = Convert.ToSingle(args["time"]);
		tw.mOnComplete = args["oncomplete"] as string;
		tw.mCompleteTarget = args["oncompletetarget"] as GameObject;
		tw.mCompleteParams = args["oncompleteparams"];
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < mTime) return;
		enabled = false;
		Destroy(this);
		if (string.IsNullOrEmpty(mOnComplete)) return;
		(mCompleteTarget != null ? mCompleteTarget : gameObject).SendMessage(mOnComplete, mCompleteParams);
	}
}
