// Stand-in for Unity's UnityEngine.GameObject (engine): components, activation, tags and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool m_Active = true;
		internal SceneManagement.Scene m_Scene;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// Every object starts with a RectTransform as its transform component, where Unity
			// gives a plain Transform to objects outside UI.
			this.components.Add(new RectTransform { go = this });
			m_Scene = SceneManagement.SceneManager.creating;
			Host.objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public SceneManagement.Scene scene => transform.root.gameObject.m_Scene;
		public bool activeSelf => m_Active;
		public bool activeInHierarchy => !destroyed && m_Active && (transform.parent is null ? !asset : transform.parent.gameObject.activeInHierarchy);
		internal bool asset; // a prefab root (Host.Prefab): its hierarchy gets no lifecycle and no lookup finds it
		internal bool isAsset => transform.root.gameObject.asset;

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			Host.ActivationChanged(this, was);
		}


		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t) return t;
			return default;
		}
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		// Depth first, this object first; inactive objects only when includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			void Walk(Transform t)
			{
				if (!includeInactive && !t.gameObject.activeInHierarchy) return;
				found.AddRange(t.gameObject.components.OfType<T>());
				foreach (var c in t.children) Walk(c);
			}
			Walk(transform);
			return found.ToArray();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			Serializer.ApplyDefaults(c);
			components.Add(c);
			if (c is Behaviour b)
			{
				Host.behaviours.Add(b);
				Host.Activate(b);
			}
			return c;
		}

		public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		/// <summary>
		/// Any tag string is matched as it is, and an unknown one gives an empty array; Unity
		/// throws for a tag not defined in its tag list.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}
}
