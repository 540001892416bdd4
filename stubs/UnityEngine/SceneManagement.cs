// Stand-in for Unity's scene manager: the scenes are those the host registered with Engine.AddScene, in build
// order; a load happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) }; }
        public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }
    }
}
