// Stand-in for the Unity engine (UnityEngine.SceneManagement, AsyncOperation): written for this
// project, not Unity's code.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public readonly string name;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool isLoaded;

        public SceneData(string name)
        {
            this.name = name;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; private set; }

        internal void Complete() => isDone = true;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here; Unity also has Additive, which keeps the scenes already loaded.
    /// </summary>
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.name;

        public bool isLoaded => _data != null && _data.isLoaded;

        public bool IsValid() => _data != null;

        public GameObject[] GetRootGameObjects() => _data == null ? new GameObject[0] : _data.roots.ToArray();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene);

        /// <summary>
        /// The load completes at the start of the next frame. Null for a scene not in the build.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!EngineHost.IsSceneRegistered(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }

            // The mode is not passed on here.
            return EngineHost.QueueSceneLoad(sceneName);
        }
    }
}
