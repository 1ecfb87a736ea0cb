// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the host.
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
		internal Scene(string name)
		{
			this.name = name;
			path = "Assets/Scenes/" + name + ".unity";
		}

		public string name { get; private set; }
		public string path { get; private set; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void RaiseSceneLoaded(Scene scene)
		{
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, LoadSceneMode.Single);
			}
		}

		public static Scene GetActiveScene()
		{
			return Engine.activeScene;
		}

		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName, false);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.LoadScene(sceneName, true);
		}
	}
}
