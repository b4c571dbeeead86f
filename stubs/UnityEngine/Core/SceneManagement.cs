// Stand-in for UnityEngine.SceneManagement (Unity is not rebuilt here): scenes of the build list the host registers.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
		public int buildIndex { get; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Host.SceneCount; } }
		public static Scene GetActiveScene() { return Host.activeScene; }
		/// <summary>The scene loads at the end of this frame.</summary>
		public static void LoadScene(int sceneBuildIndex) { Host.RequestLoad(sceneBuildIndex); }
		public static void LoadScene(string sceneName) { Host.RequestLoad(sceneName); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Host.RequestLoadAsync(sceneBuildIndex); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.RequestLoadAsync(sceneName); }
	}
}
