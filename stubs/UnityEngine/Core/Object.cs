// Stand-in for the Unity engine (UnityEngine.Object): written for this project, not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId;

        private int _instanceId = ++_nextInstanceId;
        private string _name = string.Empty;
        internal bool _destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;

        internal virtual void SetName(string value) => _name = value ?? string.Empty;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);

            if (aNull || bNull)
                return aNull && bNull;

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object obj) => !IsNull(obj);

        public override bool Equals(object other) => other is Object obj ? this == obj : other == null && IsNull(this);

        public override int GetHashCode() => _instanceId;

        /// <summary>
        /// Only the short type name is shown here; Unity writes the full one, as in "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;

        /// <summary>
        /// Destroys the object at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                EngineHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
                obj.DestroyNow();
        }

        /// <summary>
        /// A component passed here throws an invalid cast, and a child object moves its whole root;
        /// Unity also takes components, acting on their GameObject, and works only on root objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) =>
            EngineHost.MoveToDontDestroyOnLoad(((GameObject)target).transform.root.gameObject);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");

            if (original is GameObject gameObject)
                return (T)(Object)EngineHost.CloneGameObject(gameObject, parent);

            Object copy = original.CloneObject();
            copy._name = original.name + "(Clone)";
            return (T)copy;
        }

        /// <summary>
        /// Copies a plain object for Instantiate. Types holding nested objects override this.
        /// </summary>
        protected virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = ++_nextInstanceId;
            return copy;
        }

        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static T[] FindObjectsByType<T>() where T : Object
        {
            var found = new List<T>();

            // Only components are searched here, so T as GameObject gives an empty array, while
            // Unity returns the active GameObjects.
            foreach (GameObject gameObject in EngineHost.ActiveGameObjects())
                found.AddRange(gameObject.GetComponents<T>());

            return found.ToArray();
        }

        public static T FindAnyObjectByType<T>() where T : Object
        {
            T[] found = FindObjectsByType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }
}
