// Stand-in for the Unity engine (host): SceneManager, Scene, AsyncOperation (scenes are the ones EngineHost.RegisterScene made)
using System.Linq;

namespace UnityEngine {
    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Reads 0.9 until done, then 1, unlike Unity, where progress rises gradually from 0 while
        /// loading.
        /// </summary>
        public float progress => isDone ? 1f : 0.9f;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() => EngineHost.active;
        public static void LoadScene(int sceneBuildIndex) => EngineHost.LoadScene(sceneBuildIndex, null);
        public static void LoadScene(string sceneName) =>
            LoadScene(EngineHost.scenes.Where(s => s.Value.name == sceneName).Select(s => s.Key).DefaultIfEmpty(-1).First());
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) {
            AsyncOperation op = new AsyncOperation();
            EngineHost.LoadScene(sceneBuildIndex, op);
            return op;
        }
    }
}
