// Stand-in for the Unity engine: coroutines and what they wait for (null: the next frame, WaitForSeconds on scaled
// time, WaitForEndOfFrame, a WWW until its download ends, a nested IEnumerator run in place).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }

	// what LoadLevelAsync gives back; nothing here waits on it
	public class AsyncOperation { }

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour mOwner;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		float mWaitUntil;
		int mYieldFrame;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mStack.Push(routine);
		}

		internal bool WaitsForEndOfFrame { get { return mWait is WaitForEndOfFrame; } }

		// whether the routine may go on in this frame's coroutine pass
		internal bool Ready()
		{
			if (mDone || Time.frameCount <= mYieldFrame || mWait is WaitForEndOfFrame) return false;
			if (mWait is WaitForSeconds) return Time.time >= mWaitUntil;
			return !(mWait is WWW www) || www.isDone;
		}

		// runs the routine until its next yield
		internal void Step()
		{
			while (!mDone)
			{
				IEnumerator top = mStack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (mDone) return;
				if (!moved)
				{
					mStack.Pop();
					if (mStack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { mStack.Push(nested); continue; }
				mWait = y;
				mYieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) mWaitUntil = Time.time + w.mSeconds;
				return;
			}
		}

		internal void Stop()
		{
			mDone = true;
			mOwner.mCoroutines.Remove(this);
		}
	}
}
