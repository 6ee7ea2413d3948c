// Stand-in for Unity's scene management (UnityEngine.SceneManagement): there are no scene
// files, so loading only makes a scene the active one; nothing is unloaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;
        static readonly List<(AsyncOperation operation, int index)> loading = new List<(AsyncOperation, int)>();

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Active at once with an empty name, unlike Unity, which finishes the load in the next
        /// frame and names the scene.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => active = new Scene { buildIndex = sceneBuildIndex, name = "" };

        /// <summary>
        /// Build index -1 here; Unity gives the scene's index in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName) => active = new Scene { buildIndex = -1, name = sceneName };

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            loading.Add((operation, sceneBuildIndex));
            return operation;
        }

        // Each step progress climbs to 0.9, waits there while activation is held back, then loads.
        internal static void Advance()
        {
            foreach (var (operation, index) in loading.ToArray())
            {
                if (operation.progress < 0.9f)
                {
                    operation.progress = Mathf.Clamp(operation.progress + 0.3f, 0, 0.9f);
                }
                else if (operation.allowSceneActivation)
                {
                    LoadScene(index);
                    operation.progress = 1;
                    operation.isDone = true;
                    loading.Remove((operation, index));
                }
            }
        }

        internal static void Clear()
        {
            active = new Scene { buildIndex = 0, name = "" };
            loading.Clear();
        }
    }
}
