// Stand-in for Unity's UnityEngine.SceneManagement (engine): scenes are builders the host registers by name and build index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene : IEquatable<Scene>
	{
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
		public string name { get; }
		public int buildIndex { get; }
		/// <summary>
		/// In this stub, scenes are equal when their names match, while Unity's Scene compares its
		/// internal handle, so two additive loads of one scene are distinct in Unity but equal
		/// here.
		/// </summary>
		public bool Equals(Scene o) => name == o.name;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => name?.GetHashCode() ?? 0;
		public static bool operator ==(Scene a, Scene b) => a.Equals(b);
		public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
	}

	public static class SceneManager
	{
		static readonly List<(Scene scene, Action build)> registered = new List<(Scene, Action)>();
		internal static readonly Scene dontDestroy = new Scene("DontDestroyOnLoad", -1);
		static Scene active = new Scene("", -1);
		static Scene? building;
		// The scene new objects belong to: the one being built, else the active one.
		internal static Scene creating => building ?? active;

		public static Scene GetActiveScene() => active;

		public static void Register(string name, int buildIndex, Action build) => registered.Add((new Scene(name, buildIndex), build));

		static (Scene scene, Action build) Get(Func<Scene, bool> match, object key)
		{
			foreach (var r in registered) if (match(r.scene)) return r;
			throw new ArgumentException($"Scene '{key}' couldn't be loaded because it has not been added to the build settings");
		}

		/// <summary>
		/// This stub builds the scene at once, inside this call, while Unity's LoadScene loads the
		/// scene in the next frame.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(Get(s => s.name == sceneName, sceneName), mode);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load(Get(s => s.buildIndex == sceneBuildIndex, sceneBuildIndex), mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadAsync(Get(s => s.name == sceneName, sceneName), mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadAsync(Get(s => s.buildIndex == sceneBuildIndex, sceneBuildIndex), mode);

		// Single unloads every root object not kept by DontDestroyOnLoad, then builds; Additive builds beside the rest.
		static void Load((Scene scene, Action build) s, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in Host.objects.Where(g => g.transform.parent is null && !g.asset && g.m_Scene != dontDestroy).ToList()) Host.DestroyNow(go);
				active = s.scene;
			}
			var outer = building;
			building = s.scene;
			try { s.build(); }
			finally { building = outer; }
		}

		// Progress rises 0.1 a frame, holds at 0.9 until allowSceneActivation, then the scene loads and the operation is done.
		static AsyncOperation LoadAsync((Scene scene, Action build) s, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			int steps = 0;
			void Tick()
			{
				if (op.m_Progress < 0.9f) op.m_Progress = Math.Min(0.9f, ++steps * 0.1f);
				else if (op.allowSceneActivation)
				{
					Load(s, mode);
					op.Complete();
					return;
				}
				Host.Later(Tick);
			}
			Host.Later(Tick);
			return op;
		}

		internal static void Reset()
		{
			registered.Clear();
			active = new Scene("", -1);
			building = null;
		}
	}
}
