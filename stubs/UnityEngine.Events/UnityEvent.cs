// Stand-in for UnityEngine.Events (not the real one): runtime listeners only, no persistent (inspector) calls.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase<TAction> where TAction : class
	{
		// Runtime listeners are not serialized: Instantiate gives the copy an event without them, as Unity does.
		[System.NonSerialized]
		List<TAction> m_Calls;

		List<TAction> m_Listeners { get { return m_Calls ?? (m_Calls = new List<TAction>()); } }

		public void AddListener(TAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		// Listeners added or removed while invoking take effect from the next Invoke, as in Unity.
		protected TAction[] Snapshot()
		{
			return m_Listeners.ToArray();
		}
	}

	[System.Serializable]
	public class UnityEvent : UnityEventBase<UnityAction>
	{
		public void Invoke()
		{
			foreach (var call in Snapshot()) {
				call();
			}
		}
	}

	[System.Serializable]
	public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
	{
		public void Invoke(T0 arg0)
		{
			foreach (var call in Snapshot()) {
				call(arg0);
			}
		}
	}
}
