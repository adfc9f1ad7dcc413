// Stand-in for Unity's UnityEngine.Object, ScriptableObject, Component, Behaviour and MonoBehaviour (engine): destroyed objects compare equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string m_Name = "";

		public virtual string name { get => m_Name; set => m_Name = value; }

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		/// <summary>
		/// Two distinct destroyed objects compare equal here because neither is alive, while Unity
		/// compares their instance IDs and keeps them unequal; null against a destroyed object is
		/// true in both.
		/// </summary>
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Serializer.Instantiate(original, null, true, null, null);
		public static Object Instantiate(Object original, Transform parent) => Serializer.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Serializer.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Serializer.Instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Serializer.Instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

		// Carried out at the end of the frame in which t seconds of game time have passed.
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj is not null) Host.destroys.Add((obj, Host.time + t));
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.dontDestroy;
		}

		// Like Unity: objects inactive in the hierarchy only with includeInactive; prefabs never.
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type type, bool includeInactive = false)
		{
			var found = new List<Object>();
			foreach (var go in Host.objects.ToArray())
			{
				if (go.destroyed || (includeInactive ? go.isAsset : !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
		public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
		public static Object FindObjectOfType(Type type, bool includeInactive = false) => FindObjectsOfType(type, includeInactive).FirstOrDefault();
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serializer.ApplyDefaults(so);
			Host.Call(so, "Awake");
			Host.Call(so, "OnEnable");
			return so;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		internal bool awoken, started, enabledCalled; // lifecycle state, kept by Host
		public bool enabled
		{
			get => m_Enabled;
			set { if (m_Enabled == value) return; m_Enabled = value; Host.Refresh(this); }
		}
		public bool isActiveAndEnabled => enabledCalled;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => Host.StartCoroutine(this, (IEnumerator)Host.Method(GetType(), methodName).Invoke(this, null), methodName);
		public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(c => c == routine);
		public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.routine == routine);
		public void StopCoroutine(string methodName) => Host.StopCoroutines(c => ReferenceEquals(c.owner, this) && c.method == methodName);
		public void StopAllCoroutines() => Host.StopCoroutines(c => ReferenceEquals(c.owner, this));

		public void Invoke(string methodName, float time) => Host.invokes.Add((this, methodName, Host.time + time));

	}
}
