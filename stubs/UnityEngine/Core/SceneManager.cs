// Stand-in for UnityEngine.SceneManagement.SceneManager: a scene is built by StandIn.LoadScene; a load asked for
// during a frame happens at the end of that frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => StandIn.LoadScene(sceneName);
	}
}
