// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). A scene has no content of its own: the
// host may register StandIn.SceneLoaders[name] to create a scene's objects. LoadScene takes effect on the next frame
// (single mode first destroys every object not marked DontDestroyOnLoad); then sceneLoaded fires and OnLevelWasLoaded is
// sent to every active script.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public enum UnloadSceneOptions
	{
		None = 0,
		UnloadAllEmbeddedSceneObjects = 1,
	}

	public struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		public int handle { get { return m_Handle; } }

		SceneManager.SceneData Data { get { return SceneManager.DataOf(m_Handle); } }

		public string name { get { SceneManager.SceneData d = Data; return d == null ? null : d.Name; } }
		public string path { get { SceneManager.SceneData d = Data; return d == null ? null : "Assets/Scenes/" + d.Name + ".unity"; } }
		public int buildIndex { get { SceneManager.SceneData d = Data; return d == null ? -1 : d.BuildIndex; } }
		public bool isLoaded { get { SceneManager.SceneData d = Data; return d != null && d.Loaded; } }
		public bool isDirty { get { return false; } }
		public int rootCount { get { return SceneManager.RootsOf(m_Handle).Count; } }

		public bool IsValid() { return Data != null; }

		public GameObject[] GetRootGameObjects() { return SceneManager.RootsOf(m_Handle).ToArray(); }

		public void GetRootGameObjects(List<GameObject> rootGameObjects)
		{
			rootGameObjects.Clear();
			rootGameObjects.AddRange(SceneManager.RootsOf(m_Handle));
		}

		public static bool operator ==(Scene lhs, Scene rhs) { return lhs.m_Handle == rhs.m_Handle; }
		public static bool operator !=(Scene lhs, Scene rhs) { return lhs.m_Handle != rhs.m_Handle; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
		public bool Equals(Scene other) { return other.m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
	}

	public class SceneManager
	{
		internal sealed class SceneData
		{
			public int Handle;
			public string Name;
			public int BuildIndex;
			public bool Loaded;
		}

		internal const int DontDestroyOnLoadHandle = -1;

		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly SceneData s_DontDestroy = new SceneData { Handle = DontDestroyOnLoadHandle, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true };
		static int s_NextHandle = 1;
		static int s_Active;
		// While a scene's loader runs, new objects go to that scene.
		static int s_Loading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static void ResetAll()
		{
			s_Scenes.Clear();
			s_Active = 0;
			s_Loading = 0;
		}

		static void EnsureFirstScene()
		{
			if (s_Active != 0) return;
			string first = StandIn.SceneNames.Count > 0 ? StandIn.SceneNames[0] : "Main";
			SceneData d = NewScene(first);
			s_Active = d.Handle;
		}

		static SceneData NewScene(string name)
		{
			SceneData d = new SceneData();
			d.Handle = s_NextHandle++;
			d.Name = name;
			d.BuildIndex = StandIn.SceneNames.IndexOf(name);
			d.Loaded = true;
			s_Scenes.Add(d);
			return d;
		}

		internal static int ActiveHandle
		{
			get
			{
				if (s_Loading != 0) return s_Loading;
				EnsureFirstScene();
				return s_Active;
			}
		}

		internal static SceneData DataOf(int handle)
		{
			if (handle == DontDestroyOnLoadHandle) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
				if (d.Handle == handle) return d;
			return null;
		}

		internal static Scene SceneFromHandle(int handle) { return new Scene(handle); }

		internal static List<GameObject> RootsOf(int handle) { return StandIn.Runtime.RootsOfScene(handle); }

		public static int sceneCount
		{
			get
			{
				EnsureFirstScene();
				int n = 0;
				foreach (SceneData d in s_Scenes) if (d.Loaded) n++;
				return n;
			}
		}

		public static int sceneCountInBuildSettings { get { return StandIn.SceneNames.Count; } }

		public static Scene GetActiveScene()
		{
			EnsureFirstScene();
			return new Scene(s_Active);
		}

		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = DataOf(scene.m_Handle);
			if (d == null || !d.Loaded || d.Handle == DontDestroyOnLoadHandle) return false;
			Scene previous = GetActiveScene();
			s_Active = d.Handle;
			if (previous.m_Handle != d.Handle && activeSceneChanged != null) activeSceneChanged(previous, scene);
			return true;
		}

		public static Scene GetSceneAt(int index)
		{
			EnsureFirstScene();
			int n = 0;
			foreach (SceneData d in s_Scenes)
			{
				if (!d.Loaded) continue;
				if (n++ == index) return new Scene(d.Handle);
			}
			throw new ArgumentException("Index out of range");
		}

		public static Scene GetSceneByName(string name)
		{
			EnsureFirstScene();
			foreach (SceneData d in s_Scenes)
				if (d.Loaded && (d.Name == name || "Assets/Scenes/" + d.Name + ".unity" == name)) return new Scene(d.Handle);
			return new Scene(0);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			EnsureFirstScene();
			foreach (SceneData d in s_Scenes)
				if (d.Loaded && d.BuildIndex == buildIndex) return new Scene(d.Handle);
			return new Scene(0);
		}

		static bool Exists(string name)
		{
			return name != null && (StandIn.SceneNames.Contains(name) || StandIn.SceneLoaders.ContainsKey(name));
		}

		static string NameOf(int index)
		{
			if (index < 0 || index >= StandIn.SceneNames.Count) return null;
			return StandIn.SceneNames[index];
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneName, mode);
		}

		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			LoadSceneAsync(sceneBuildIndex, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Exists(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.m_OnFinish = delegate { DoLoad(sceneName, mode); };
			StandIn.Runtime.AddPendingOperation(op, true);
			return op;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			string name = NameOf(sceneBuildIndex);
			if (name == null)
			{
				Debug.LogError("Scene with build index: " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			return LoadSceneAsync(name, mode);
		}

		static void DoLoad(string name, LoadSceneMode mode)
		{
			EnsureFirstScene();
			Scene previousActive = new Scene(s_Active);
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in StandIn.Runtime.RootsOfAll())
					if (root.m_SceneHandle != DontDestroyOnLoadHandle) Object.DestroyImmediate(root);
				foreach (SceneData old in s_Scenes.ToArray())
				{
					old.Loaded = false;
					s_Scenes.Remove(old);
					if (sceneUnloaded != null) sceneUnloaded(new Scene(old.Handle));
				}
				Time.s_LevelLoadTime = Time.s_Time;
			}
			SceneData d = NewScene(name);
			if (mode == LoadSceneMode.Single) s_Active = d.Handle;
			Action loader;
			if (StandIn.SceneLoaders.TryGetValue(name, out loader) && loader != null)
			{
				int before = s_Loading;
				s_Loading = d.Handle;
				try
				{
					loader();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					s_Loading = before;
				}
			}
			Scene scene = new Scene(d.Handle);
			if (mode == LoadSceneMode.Single && activeSceneChanged != null) activeSceneChanged(previousActive, scene);
			if (sceneLoaded != null) sceneLoaded(scene, mode);
			StandIn.Runtime.SendLevelWasLoaded(d.BuildIndex);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			SceneData d = DataOf(scene.m_Handle);
			if (d == null || !d.Loaded || d.Handle == DontDestroyOnLoadHandle || sceneCount <= 1)
			{
				Debug.LogError("Unloading the last loaded scene " + scene.name + ", is not supported. Please use SceneManager.LoadScene()/EditorSceneManager.OpenScene() to switch to another scene.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.m_OnFinish = delegate { DoUnload(d); };
			StandIn.Runtime.AddPendingOperation(op, false);
			return op;
		}

		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(string sceneName)
		{
			SceneData d = DataOf(GetSceneByName(sceneName).m_Handle);
			if (d == null) return false;
			DoUnload(d);
			return true;
		}

		static void DoUnload(SceneData d)
		{
			if (!d.Loaded) return;
			foreach (GameObject root in RootsOf(d.Handle)) Object.DestroyImmediate(root);
			d.Loaded = false;
			s_Scenes.Remove(d);
			if (s_Active == d.Handle)
			{
				Scene previous = new Scene(d.Handle);
				s_Active = s_Scenes.Count > 0 ? s_Scenes[0].Handle : 0;
				if (s_Active != 0 && activeSceneChanged != null) activeSceneChanged(previous, new Scene(s_Active));
			}
			if (sceneUnloaded != null) sceneUnloaded(new Scene(d.Handle));
		}
	}
}
