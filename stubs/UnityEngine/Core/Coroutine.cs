// Stand-in for UnityEngine (Unity is not rebuilt here): coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal object target;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Phase { Update, EndOfFrame }

		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object wait;
		float resumeAt;
		int frame, tick;
		internal bool done;

		Coroutine(MonoBehaviour owner) { this.owner = owner; }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			// An inactive object starts none: logged, and null is handed back.
			if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine not started: '" + owner.name + "' is inactive"); return null; }
			var c = new Coroutine(owner);
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			Host.coroutines.Add(c);
			c.Advance();
			// A routine that ends within its first step gives null here, while Unity still returns
			// a Coroutine.
			return c.done ? null : c;
		}

		internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
			Host.coroutines.Remove(this);
		}

		internal bool Ready(Phase phase)
		{
			if (done || !owner || !owner.gameObject.activeInHierarchy) return false;
			switch (wait)
			{
				case WaitForEndOfFrame _: return phase == Phase.EndOfFrame && Host.phaseTick > tick;
				case WaitForSeconds _: return phase == Phase.Update && Time.time >= resumeAt && Time.frameCount > frame;
				case Coroutine other: return phase == Phase.Update && other.done;
				case AsyncOperation op: return phase == Phase.Update && op.isDone;
				default: return phase == Phase.Update && Time.frameCount > frame;
			}
		}

		internal void Advance()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Stop(); Host.Report(e); return; }
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					Wait(null);
					return;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				Wait(y);
				return;
			}
		}

		void Wait(object instruction)
		{
			wait = instruction;
			frame = Time.frameCount;
			tick = Host.phaseTick;
			if (instruction is WaitForSeconds w) resumeAt = Time.time + w.seconds;
		}
	}
}
