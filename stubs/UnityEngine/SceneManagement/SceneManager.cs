// Stand-in for Unity's SceneManager and Scene (engine stand-in for running the game's scripts under .NET).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Host: the build index of the scene the game runs in.
        public static int activeSceneIndex = 0;

        public static Scene GetActiveScene() { return new Scene { buildIndex = activeSceneIndex }; }

        public static void ResetState() { activeSceneIndex = 0; }
    }
}
