// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// AddListener with a named method of a UnityEngine.Object is kept as an inspector-wired call
	/// (serialized: Instantiate copies it, pointed at the clone's object); lambdas stay runtime-only.
	[Serializable]
	public class UnityEvent
	{
		[Serializable]
		public class PersistentCall
		{
			public Object target;
			public string method;
		}

		[SerializeField] List<PersistentCall> m_Calls = new List<PersistentCall>();
		[NonSerialized] List<UnityAction> runtimeCalls;

		public void AddListener(UnityAction call)
		{
			if (call.Target is Object o && !call.Method.Name.Contains("<"))
				(m_Calls ??= new List<PersistentCall>()).Add(new PersistentCall { target = o, method = call.Method.Name });
			else
				(runtimeCalls ??= new List<UnityAction>()).Add(call);
		}

		public void Invoke()
		{
			foreach (var c in m_Calls?.ToArray() ?? new PersistentCall[0])
				((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c.target, c.method))();
			foreach (var a in runtimeCalls?.ToArray() ?? new UnityAction[0])
				a();
		}
	}
}
