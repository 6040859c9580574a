// Stand-in for the Unity engine: coroutines and yield instructions (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour mOwner;
		internal readonly IEnumerator mRoot;
		readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		object mWait;
		float mWaitUntil;
		int mYieldFrame;
		internal bool mDone;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			mOwner = owner;
			mRoot = routine;
			mStack.Push(routine);
		}

		internal bool WaitsForEndOfFrame { get { return mWait is WaitForEndOfFrame; } }

		internal bool Ready()
		{
			if (mDone || Time.frameCount <= mYieldFrame) return false;
			switch (mWait)
			{
				case WaitForSeconds _: return Time.time >= mWaitUntil;
				case WaitForEndOfFrame _: return false;
				case Coroutine other: return other.mDone;
				case CustomYieldInstruction custom: return !custom.keepWaiting;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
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
				if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { mStack.Push(nested); continue; }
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
