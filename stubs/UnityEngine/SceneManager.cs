// Stand-in for UnityEngine.SceneManagement.SceneManager and Scene (Unity engine): scenes by name from
// the host's registry (Engine.Scenes); loads happen at the end of the frame, as Application's.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Application.LoadLevelAsync(sceneName); }

		public static Scene GetActiveScene() { return new Scene(Application.loadedLevelName); }
	}

	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name) { m_Name = name; }

		public string name { get { return m_Name; } }
	}
}
