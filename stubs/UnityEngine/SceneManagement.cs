// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the host; a scene's
// path is the one a Unity project gives it, "Assets/Scenes/<name>.unity".
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		// Before the first scene is built, the active scene has an empty name and path.
		internal Scene(string sceneName)
		{
			name = sceneName ?? string.Empty;
			path = sceneName != null ? "Assets/Scenes/" + sceneName + ".unity" : string.Empty;
		}

		public string name { get; }
		public string path { get; }
	}

	public static class SceneManager
	{
		// Raised once the new scene's objects have had Awake and OnEnable, before their Start.
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeScene);
		}

		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName, false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.LoadScene(sceneName, true);
		}

		internal static void Loaded(string sceneName, LoadSceneMode mode)
		{
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler == null)
			{
				return;
			}
			try
			{
				handler(new Scene(sceneName), mode);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
