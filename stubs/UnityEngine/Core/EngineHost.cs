// Stand-in for the Unity engine: the player loop, scene loading and object bookkeeping that Unity
// runs natively. Written for this project, not Unity's code. The public members are the host
// surface that only the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<(SceneData scene, AsyncOperation operation)> _pendingLoads =
            new List<(SceneData, AsyncOperation)>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages =
            new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, int> _executionOrders = new Dictionary<Type, int>();
        private static readonly EngineSynchronizationContext _context = new EngineSynchronizationContext();

        private static SceneData _activeScene;
        private static SceneData _dontDestroyOnLoad;
        private static int _suspendMessages;

        /// <summary>
        /// Raised before a reset clears the engine, so other stand-ins can clear their own state.
        /// </summary>
        public static event Action Resetting;

        /// <summary>
        /// Raised whenever an AudioSource starts a clip, so a host can show what is heard.
        /// </summary>
        public static event Action<AudioSource, AudioClip> SoundStarted;

        public static bool QuitRequested { get; internal set; }

        static EngineHost()
        {
            Reset();
        }

        /// <summary>
        /// Drops every object, scene and pending task, and starts again with an empty scene.
        /// </summary>
        public static void Reset()
        {
            Resetting?.Invoke();

            foreach (GameObject gameObject in _gameObjects)
            {
                gameObject._destroyed = true;
                foreach (Component component in gameObject._components)
                    component._destroyed = true;
            }

            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _destroyQueue.Clear();
            _pendingLoads.Clear();
            _sceneBuilders.Clear();
            _context.Clear();
            _suspendMessages = 0;
            QuitRequested = false;
            Time.ResetClock();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Random.InitState(0);

            _dontDestroyOnLoad = new SceneData("DontDestroyOnLoad") { isLoaded = true };
            _activeScene = new SceneData("Untitled") { isLoaded = true };
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        /// <summary>
        /// Adds a scene to the build: the builder creates its objects and sets their fields.
        /// </summary>
        public static void RegisterScene(string sceneName, Action builder)
        {
            _sceneBuilders[sceneName] = builder ?? throw new ArgumentNullException(nameof(builder));
        }

        /// <summary>
        /// Loads a registered scene at once, in single mode.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            AsyncOperation operation = SceneManagement.SceneManager.LoadSceneAsync(sceneName);

            if (operation == null)
                throw new ArgumentException($"Scene '{sceneName}' is not registered.", nameof(sceneName));

            // The scene is built before this returns, while Unity's SceneManager.LoadScene only
            // completes its load in the next frame.
            CompletePendingLoads();
        }

        /// <summary>
        /// Runs one frame: pending loads, Start, Update, coroutines, LateUpdate, posted tasks, then
        /// the destructions queued during the frame.
        /// </summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            Time.Advance(deltaTime);
            CompletePendingLoads();

            MonoBehaviour[] snapshot = InExecutionOrder(_behaviours);

            foreach (MonoBehaviour behaviour in snapshot)
            {
                if (!behaviour._started && behaviour.isActiveAndEnabled)
                {
                    behaviour._started = true;
                    SendMessage(behaviour, "Start");
                }
            }

            // No FixedUpdate is sent anywhere in this loop, unlike Unity, which calls it on its
            // fixed-timestep steps ahead of Update.
            foreach (MonoBehaviour behaviour in snapshot)
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                    SendMessage(behaviour, "Update");
            }

            StepCoroutines();

            foreach (MonoBehaviour behaviour in snapshot)
            {
                if (behaviour._started && behaviour.isActiveAndEnabled)
                    SendMessage(behaviour, "LateUpdate");
            }

            _context.RunPosted();
            FlushDestroyQueue();
        }

        /// <summary>
        /// Runs 1/60 s frames until the given time has passed or the game quits.
        /// </summary>
        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / (1f / 60f)));

            for (int i = 0; i < frames && !QuitRequested; i++)
                RunFrame();
        }

        internal static void RaiseSoundStarted(AudioSource source, AudioClip clip) => SoundStarted?.Invoke(source, clip);

        internal static bool IsSceneRegistered(string sceneName) =>
            sceneName != null && _sceneBuilders.ContainsKey(sceneName);

        internal static SceneData ActiveScene => _activeScene;

        internal static AsyncOperation QueueSceneLoad(string sceneName)
        {
            var operation = new AsyncOperation();
            _pendingLoads.Add((new SceneData(sceneName), operation));
            return operation;
        }

        private static void CompletePendingLoads()
        {
            while (_pendingLoads.Count > 0)
            {
                (SceneData scene, AsyncOperation operation) = _pendingLoads[0];
                _pendingLoads.RemoveAt(0);

                foreach (GameObject root in _activeScene.roots.ToArray())
                    DestroyGameObject(root);

                _activeScene.isLoaded = false;
                _activeScene = scene;
                _suspendMessages++;

                try
                {
                    _sceneBuilders[scene.name]();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
                finally
                {
                    _suspendMessages--;
                }

                scene.isLoaded = true;

                foreach (GameObject root in scene.roots.ToArray())
                    RefreshActivation(root);

                operation.Complete();
            }
        }

        internal static IEnumerable<GameObject> ActiveGameObjects()
        {
            foreach (GameObject gameObject in _gameObjects.ToArray())
            {
                if (gameObject.activeInHierarchy)
                    yield return gameObject;
            }
        }

        internal static void Register(GameObject gameObject)
        {
            _gameObjects.Add(gameObject);
            gameObject._scene = _activeScene;
            gameObject._scene.roots.Add(gameObject);
        }

        internal static void Attach(GameObject gameObject, Component component)
        {
            component._gameObject = gameObject;
            gameObject._components.Add(component);

            if (component is MonoBehaviour behaviour)
                _behaviours.Add(behaviour);
        }

        /// <summary>
        /// Swaps in a RectTransform. It only comes through RequireComponent while an object is
        /// made or cloned, so the old transform has no parent, children or pose yet.
        /// </summary>
        internal static Component ReplaceTransform(GameObject gameObject, Transform replacement)
        {
            replacement._gameObject = gameObject;
            gameObject._components[0] = replacement;
            return replacement;
        }

        /// <summary>
        /// Puts a root object under a parent: the only move the game and the clones make.
        /// </summary>
        internal static void Reparent(Transform transform, Transform newParent)
        {
            GameObject gameObject = transform.gameObject;
            gameObject._scene.roots.Remove(gameObject);
            transform._parent = newParent;
            newParent._children.Add(transform);
            SetScene(transform, newParent.root.gameObject._scene);
            RefreshActivation(gameObject);
        }

        private static void SetScene(Transform transform, SceneData scene)
        {
            transform.gameObject._scene = scene;

            foreach (Transform child in transform._children)
                SetScene(child, scene);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            root._scene?.roots.Remove(root);
            SetScene(root.transform, _dontDestroyOnLoad);
            _dontDestroyOnLoad.roots.Add(root);
        }

        /// <summary>
        /// Sends Awake and OnEnable to what has become active and OnDisable to what has stopped
        /// being active, under the given object. Nothing is sent while a scene is being built.
        /// </summary>
        internal static void RefreshActivation(GameObject gameObject)
        {
            if (_suspendMessages > 0 || gameObject._destroyed)
                return;

            MonoBehaviour[] behaviours = gameObject.GetComponentsInChildren<MonoBehaviour>(true);

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._enabledSent && !behaviour.isActiveAndEnabled)
                {
                    behaviour._enabledSent = false;
                    SendMessage(behaviour, "OnDisable");
                }

                if (!behaviour.gameObject.activeInHierarchy)
                    StopCoroutines(behaviour);
            }

            foreach (MonoBehaviour behaviour in InExecutionOrder(behaviours))
            {
                if (behaviour._destroyed || !behaviour.gameObject.activeInHierarchy)
                    continue;

                if (!behaviour._awoken)
                {
                    behaviour._awoken = true;
                    SendMessage(behaviour, "Awake");
                }

                if (!behaviour._enabledSent && behaviour.isActiveAndEnabled)
                {
                    behaviour._enabledSent = true;
                    SendMessage(behaviour, "OnEnable");
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
                _destroyQueue.Add(obj);
        }

        private static void FlushDestroyQueue()
        {
            while (_destroyQueue.Count > 0)
            {
                Object obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                Object.DestroyImmediate(obj);
            }
        }

        internal static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject._destroyed)
                return;

            MonoBehaviour[] behaviours = gameObject.GetComponentsInChildren<MonoBehaviour>(true);

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._enabledSent)
                {
                    behaviour._enabledSent = false;
                    SendMessage(behaviour, "OnDisable");
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour._awoken && !behaviour._destroyed)
                    SendMessage(behaviour, "OnDestroy");
            }

            Transform transform = gameObject.transform;

            if (transform._parent != null)
                transform._parent._children.Remove(transform);
            else
                gameObject._scene?.roots.Remove(gameObject);

            MarkDestroyed(transform);
        }

        private static void MarkDestroyed(Transform node)
        {
            GameObject gameObject = node.gameObject;
            gameObject._destroyed = true;
            _gameObjects.Remove(gameObject);

            foreach (Component component in gameObject._components)
            {
                component._destroyed = true;

                if (component is MonoBehaviour behaviour)
                {
                    _behaviours.Remove(behaviour);
                    StopCoroutines(behaviour);
                }
            }

            foreach (Transform child in node._children)
                MarkDestroyed(child);
        }

        /// <summary>
        /// Copies an object with its children and components. References into the copied
        /// hierarchy are pointed at the copies, as Unity does; Awake runs once the copy is whole.
        /// </summary>
        internal static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            _suspendMessages++;
            GameObject clone;

            try
            {
                clone = CloneTree(original, map);
                clone.name = original.name + "(Clone)";

                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Value is Component component && !(component is Transform))
                        CopyFields(pair.Key, component, map);
                }

                if (parent != null)
                    Reparent(clone.transform, parent);
            }
            finally
            {
                _suspendMessages--;
            }

            RefreshActivation(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name) { layer = original.layer, tag = original.tag };
            clone.SetActive(original.activeSelf);
            map[original] = clone;

            if (original.transform is RectTransform)
                clone.AddComponent<RectTransform>();

            clone.transform.CopyPoseFrom(original.transform);
            map[original.transform] = clone.transform;

            foreach (Component component in original._components)
            {
                if (component is Transform)
                    continue;

                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                Attach(clone, copy);
                map[component] = copy;
            }

            foreach (Transform child in original.transform._children)
                Reparent(CloneTree(child.gameObject, map).transform, clone.transform);

            return clone;
        }

        private static void CopyFields(Object source, Component target, Dictionary<Object, Object> map)
        {
            // Unlike Unity's Instantiate, which copies only serialized fields and gives the copy
            // its own arrays and lists, this copies every field that is not readonly, private or
            // not, serialized or not, and shares arrays and lists by reference. The walk also
            // stops before Behaviour, so its enabled flag is never copied and a disabled
            // component's copy comes out enabled, where Unity keeps it disabled.
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) &&
                 type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                           BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly)
                        continue;

                    object value = field.GetValue(source);

                    if (value is Object reference && map.TryGetValue(reference, out Object mapped))
                        value = mapped;

                    field.SetValue(target, value);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new ArgumentNullException(nameof(routine));

            var coroutine = new Coroutine(owner, routine);

            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                coroutine._stopped = true;
                return coroutine;
            }

            owner._coroutines.Add(coroutine);
            _coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        private static void StopCoroutines(MonoBehaviour behaviour)
        {
            foreach (Coroutine coroutine in behaviour._coroutines)
                coroutine._stopped = true;

            behaviour._coroutines.Clear();
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (!coroutine.IsFinished && coroutine.IsReady())
                    coroutine.Step();
            }

            _coroutines.RemoveAll(coroutine =>
            {
                if (!coroutine.IsFinished)
                    return false;

                coroutine._owner._coroutines.Remove(coroutine);
                return true;
            });
        }

        /// <summary>
        /// A stable sort: behaviours of the same order keep the order they were given in.
        /// </summary>
        private static MonoBehaviour[] InExecutionOrder(IEnumerable<MonoBehaviour> behaviours) =>
            behaviours.OrderBy(ExecutionOrder).ToArray();

        private static int ExecutionOrder(MonoBehaviour behaviour)
        {
            Type type = behaviour.GetType();

            if (!_executionOrders.TryGetValue(type, out int order))
                _executionOrders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;

            return order;
        }

        /// <summary>
        /// Calls a message the way Unity does: by name, whatever its access, the most derived
        /// declaration once. An exception is logged and the loop goes on.
        /// </summary>
        private static void SendMessage(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);

            if (method == null)
                return;

            try
            {
                // A Start written to return IEnumerator only builds its iterator here, and the
                // result is dropped, so its body never runs; Unity runs such a Start as a
                // coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (_messages.TryGetValue((type, message), out MethodInfo cached))
                return cached;

            MethodInfo found = null;

            for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                found = current.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                   BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);

                if (found != null)
                    break;
            }

            _messages[(type, message)] = found;
            return found;
        }

        /// <summary>
        /// Unity's main-thread context: work posted during a frame runs in the next frame.
        /// </summary>
        private sealed class EngineSynchronizationContext : SynchronizationContext
        {
            private readonly object _lock = new object();
            private List<(SendOrPostCallback, object)> _posted = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                lock (_lock)
                    _posted.Add((callback, state));
            }

            public void Clear()
            {
                lock (_lock)
                    _posted = new List<(SendOrPostCallback, object)>();
            }

            public void RunPosted()
            {
                List<(SendOrPostCallback, object)> batch;

                lock (_lock)
                {
                    batch = _posted;
                    _posted = new List<(SendOrPostCallback, object)>();
                }

                foreach ((SendOrPostCallback callback, object state) in batch)
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }
    }
}
