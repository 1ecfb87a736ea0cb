// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are built by the host.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public static class SceneManager
	{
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
