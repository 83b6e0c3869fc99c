// Stand-in for the Unity engine (UnityEngine.GameObject): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal SceneData _scene;
        private bool _activeSelf = true;

        /// <summary>
        /// Any int is stored here; Unity's layer setter accepts only 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted here and CompareTag only compares strings, unlike Unity, whose
        /// tag setter throws for a tag not defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.Attach(this, new Transform());
            EngineHost.Register(this);

            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        public SceneManagement.Scene scene => new SceneManagement.Scene(transform.root.gameObject._scene);

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;

            _activeSelf = value;
            EngineHost.RefreshActivation(this);
        }

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            }

            if (type == typeof(RectTransform) && !(transform is RectTransform))
                return EngineHost.ReplaceTransform(this, new RectTransform());

            if (typeof(Transform).IsAssignableFrom(type))
                return transform;

            var component = (Component)Activator.CreateInstance(type, true);
            EngineHost.Attach(this, component);
            EngineHost.RefreshActivation(this);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component) && component != null)
                    return component;
            }

            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();

            foreach (Component component in _components)
            {
                if (component is T typed && component != null)
                    found.Add(typed);
            }

            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy)
                return;

            found.AddRange(node.gameObject.GetComponents<T>());

            foreach (Transform child in node._children)
                Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform node = transform; node != null; node = node.parent)
            {
                if (!includeInactive && !node.gameObject.activeInHierarchy)
                    continue;

                T component = node.gameObject.GetComponent<T>();

                if (component != null)
                    return component;
            }

            return default;
        }

        internal override void DestroyNow() => EngineHost.DestroyGameObject(this);
    }
}
