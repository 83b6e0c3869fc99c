/*
 * Holds the roots and services of one framework scope and falls back to an optional parent scope
 * for lookups. Roots are fixed at construction; services are keyed by the exact registration type,
 * resolved locally first and then through the parent chain. DisposeServices disposes owned
 * services in reverse of the dictionary's enumeration order, after which lookup and registration
 * methods throw ObjectDisposedException while the snapshot methods do not check. Several local
 * roots matching one type are treated as ambiguous rather than resolved by picking one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// Container for Framework roots and services (DI context).
    /// </summary>
    public sealed class FrameworkContext
    {
        /// <summary>
        /// Copied from the constructor argument, so later changes to the caller's collection do not
        /// reach this context.
        /// </summary>
        private readonly List<FrameworkRoot> _roots;
        /// <summary>
        /// Keyed by the registration type T, not the instance's runtime type, so one instance can
        /// sit under several keys.
        /// </summary>
        private readonly Dictionary<Type, ServiceRegistration>
            _services = new Dictionary<Type, ServiceRegistration>();
        private bool _disposed;

        internal FrameworkContext(IEnumerable<FrameworkRoot> roots, FrameworkContext parent = null)
        {
            if (roots == null)
                throw new ArgumentNullException(nameof(roots));

            _roots = new List<FrameworkRoot>(roots);
            Parent = parent;
        }

        public FrameworkContext Parent { get; }

        public bool IsDisposed => _disposed;

        public IReadOnlyList<FrameworkRoot> GetLocalRootsSnapshot()
        {
            // Returns a copy, so callers cannot change the context's list.
            return Array.AsReadOnly(_roots.ToArray());
        }

        public IReadOnlyList<FrameworkServiceInfo> GetLocalServicesSnapshot()
        {
            var snapshot = new List<FrameworkServiceInfo>(_services.Count);

            foreach (var kvp in _services)
            {
                ServiceRegistration registration = kvp.Value;

                // Each entry pairs the registration key with the instance's runtime type and its
                // ownership flag, e.g. ILogService, LogService, owned.
                snapshot.Add(new FrameworkServiceInfo(
                    kvp.Key,
                    registration.Instance.GetType(),
                    registration.Owned));
            }

            return snapshot.AsReadOnly();
        }

        public T GetRoot<T>() where T : FrameworkRoot
        {
            ThrowIfDisposed();

            // A local match wins; the parent is consulted only when no local root of type T
            // exists.
            int count = FindLocalRoot<T>(out T result);

            // Two local roots of type T fail here even if the parent holds exactly one.
            if (count > 1)
                throw new InvalidOperationException(
                    $"Multiple roots of type {typeof(T).Name} found.");

            if (count == 1)
                return result;

            if (Parent != null)
                return Parent.GetRoot<T>();

            throw new InvalidOperationException(
                $"Root {typeof(T).Name} was not found.");
        }

        public bool TryGetRoot<T>(out T result) where T : FrameworkRoot
        {
            ThrowIfDisposed();

            int count = FindLocalRoot(out result);

            // Unlike GetRoot, ambiguity returns false instead of throwing, and the parent is not
            // tried.
            if (count > 1)
            {
                result = default;
                return false;
            }

            if (count == 1)
                return true;

            if (Parent != null)
                return Parent.TryGetRoot(out result);

            result = default;
            return false;
        }

        /// <summary>
        /// Counts every local root assignable to T, subclasses included, and returns the first one
        /// only when it is unique; e.g. two roots derived from T give count 2 and a null result.
        /// </summary>
        private int FindLocalRoot<T>(out T result) where T : FrameworkRoot
        {
            result = null;

            int count = 0;

            for (int i = 0; i < _roots.Count; i++)
            {
                if (_roots[i] is not T typedRoot)
                    continue;

                count++;

                if (count == 1)
                    result = typedRoot;
            }

            if (count > 1)
                result = null;

            return count;
        }
        internal bool ContainsRoot(Type rootType)
        {
            ThrowIfDisposed();

            if (rootType == null)
                throw new ArgumentNullException(nameof(rootType));

            int count = 0;

            for (int i = 0; i < _roots.Count; i++)
            {
                FrameworkRoot root = _roots[i];

                // Null entries are skipped; rootType.IsInstanceOfType would return false for them
                // anyway.
                if (root == null)
                    continue;

                if (rootType.IsInstanceOfType(root))
                    count++;
            }

            // Unlike TryGetRoot, ambiguity here throws.
            if (count > 1)
                throw new InvalidOperationException(
                    $"Multiple roots matching {rootType.Name} found.");

            if (count == 1)
                return true;

            // Searches up the parent chain, and each ancestor applies the same ambiguity rule.
            return Parent != null && Parent.ContainsRoot(rootType);
        }

        public void RegisterService<T>(T service, bool owned = true)
            where T : class
        {
            ThrowIfDisposed();

            if (service == null)
                throw new ArgumentNullException(nameof(service));

            Type type = typeof(T);

            // Only the exact key is checked, so one instance can be registered under several
            // different types.
            if (_services.ContainsKey(type))
                throw new InvalidOperationException(
                    $"Service '{type.Name}' is already registered.");

            // An instance under several keys must carry one ownership flag, so every key agrees on
            // whether DisposeServices disposes it.
            foreach (ServiceRegistration registration in _services.Values)
            {
                if (ReferenceEquals(registration.Instance, service)
                    && registration.Owned != owned)
                {
                    throw new InvalidOperationException(
                        "The same service instance cannot have different ownership settings.");
                }
            }

            _services.Add(type, new ServiceRegistration(service, owned));
        }

        public T GetService<T>() where T : class
        {
            ThrowIfDisposed();

            if (TryGetService<T>(out T service))
                return service;

            throw new InvalidOperationException(
                $"Service '{typeof(T).Name}' is not registered.");
        }

        public bool TryGetService<T>(out T service) where T : class
        {
            ThrowIfDisposed();

            // Lookup uses typeof(T) exactly; a service registered as ILogService is not found by
            // asking for LogService.
            if (_services.TryGetValue(typeof(T), out ServiceRegistration registration))
            {
                // The cast holds because RegisterService stored the instance under its own T.
                service = (T)registration.Instance;

                return true;
            }

            // A local registration shadows a parent registration with the same key.
            if (Parent != null)
                return Parent.TryGetService(out service);

            service = null;
            return false;
        }

        public bool HasService<T>() where T : class
        {
            return TryGetService<T>(out _);
        }

        public bool UnregisterService<T>() where T : class
        {
            ThrowIfDisposed();

            // Removes only the local key and does not dispose the instance; returns false when the
            // key is not registered locally, even if a parent has it.
            return _services.Remove(typeof(T));
        }

        internal void DisposeServices()
        {
            // A second call does nothing.
            if (_disposed)
                return;

            // Set before disposing, so a service that calls back into the context from Dispose
            // gets ObjectDisposedException.
            _disposed = true;

            // Identity comparison keeps an instance registered under several keys from being
            // disposed twice, whatever its Equals does.
            var disposedInstances = new HashSet<object>(
                ReferenceEqualityComparer.Instance);

            // Copied into a list so it can be walked backwards by index.
            var registrations =
                new List<ServiceRegistration>(_services.Values);

            // Walked from last to first, so later entries are disposed before earlier ones.
            for (int i = registrations.Count - 1; i >= 0; i--)
            {
                ServiceRegistration registration = registrations[i];

                // Services registered with owned: false are left to whoever created them.
                if (!registration.Owned)
                    continue;

                object instance = registration.Instance;

                if (!disposedInstances.Add(instance))
                    continue;

                if (instance is IDisposable disposable)
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception exception)
                    {
                        // A failing Dispose is logged and the loop continues, so the remaining
                        // services are still disposed.
                        Debug.LogException(exception);
                    }
                }
            }

            // Cleared including unowned entries, so the context keeps no references after
            // disposal.
            _services.Clear();
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(
                    nameof(FrameworkContext));
            }
        }

        private sealed class ServiceRegistration
        {
            public ServiceRegistration(object instance, bool owned)
            {
                Instance = instance;
                Owned = owned;
            }

            public object Instance { get; }
            public bool Owned { get; }
        }

        /// <summary>
        /// Compares by identity and hashes by identity, ignoring any Equals or GetHashCode
        /// overrides on services.
        /// </summary>
        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance =
                new ReferenceEqualityComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
