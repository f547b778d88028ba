// Stand-in for the Unity engine's coroutines and yield instructions (not the real engine): enumerators stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// Waits while keepWaiting is true, checked once a frame after Update.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public virtual void Reset() { }
	}

	/// Waits in unscaled time: Time.timeScale does not slow it.
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime { get; set; }
		float waitUntil = -1f;

		public WaitForSecondsRealtime(float time)
		{
			waitTime = time;
		}

		public override bool keepWaiting
		{
			get {
				if (waitUntil < 0f) {
					waitUntil = Time.realtimeSinceStartup + waitTime;
				}
				bool wait = Time.realtimeSinceStartup < waitUntil;
				if (!wait) {
					waitUntil = -1f;
				}
				return wait;
			}
		}

		public override void Reset() { waitUntil = -1f; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		internal int sceneIndex;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Phase phase;
		internal int yieldFrame;
		internal float resumeTime;
		internal object waitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			root = routine;
			stack.Push(routine);
			Coroutines.running.Add(this);
		}

		internal void Stop()
		{
			done = true;
			Coroutines.running.Remove(this);
			owner.coroutines.Remove(this);
		}
	}

	internal static class Coroutines
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		internal static readonly List<Coroutine> running = new List<Coroutine>();

		/// Runs the coroutine to its next yield; a nested enumerator runs inside it, the outer one goes on when it ends.
		internal static void Step(Coroutine co)
		{
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					Debug.LogException(e);
					co.Stop();
					return;
				}
				if (co.done) {
					return;
				}
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) {
						co.Stop();
						ResumeWaitersOf(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) {
					co.stack.Push((IEnumerator)y);
					continue;
				}
				Wait(co, y);
				return;
			}
		}

		static void Wait(Coroutine co, object y)
		{
			co.yieldFrame = Time.frameCount;
			co.waitingOn = null;
			co.phase = Phase.Update;
			co.resumeTime = float.MinValue;
			if (y is WaitForSeconds) {
				co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			} else if (y is WaitForFixedUpdate) {
				co.phase = Phase.Fixed;
			} else if (y is WaitForEndOfFrame) {
				// Such a coroutine resumes right after LateUpdate here, as nothing is drawn, while
				// in Unity it resumes after the frame's rendering and OnGUI.
				co.phase = Phase.EndOfFrame;
			} else if (y is Coroutine || y is AsyncOperation) {
				co.waitingOn = y;
			}
		}

		// As in Unity, a coroutine that yielded another one goes on as soon as that one ends.
		static void ResumeWaitersOf(Coroutine finished)
		{
			foreach (Coroutine co in running.ToArray()) {
				if (!co.done && co.waitingOn == finished) {
					co.waitingOn = null;
					Step(co);
				}
			}
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine co in running.ToArray()) {
				if (co.done || co.phase != phase) {
					continue;
				}
				if (co.owner.destroyed || !co.owner.m_GameObject.activeInHierarchy) {
					co.Stop();
					continue;
				}
				if (phase == Phase.Update) {
					if (Time.frameCount <= co.yieldFrame || Time.time < co.resumeTime) {
						continue;
					}
					var other = co.waitingOn as Coroutine;
					var op = co.waitingOn as AsyncOperation;
					if ((other != null && !other.done) || (op != null && !op.isDone)) {
						continue;
					}
				}
				Step(co);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in running.ToArray()) {
				co.Stop();
			}
		}
	}
}
