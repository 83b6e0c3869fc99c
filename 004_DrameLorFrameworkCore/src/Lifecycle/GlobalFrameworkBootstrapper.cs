/*
 * Persistent singleton that boots the framework. On Awake it keeps the first instance, destroys
 * the GameObjects of later copies, and starts a lifecycle over every FrameworkRoot in its
 * children, inactive ones included. InitializationTask lets other code await startup, and
 * destroying the active instance stops the lifecycle.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DrameLor.Framework.Core.Lifecycle
{
    public sealed class GlobalFrameworkBootstrapper : MonoBehaviour
    {
        private FrameworkLifecycle _lifecycle;
        public static GlobalFrameworkBootstrapper Instance { get; private set; }
        public FrameworkLifecycle Lifecycle => _lifecycle;
        public FrameworkContext Context => _lifecycle?.Context;
        public Task InitializationTask { get; private set; }
        public bool IsReady => _lifecycle != null &&
                               _lifecycle.State == FrameworkState.Running;

        private void Awake()
        {
            // A duplicate's own OnDestroy returns early, since it is not Instance, so it never
            // stops the active lifecycle.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            DontDestroyOnLoad(gameObject);

            InitializationTask = InitializeAsync();
        }

        private async Task InitializeAsync()
        {
            var roots = new List<FrameworkRoot>(
                GetComponentsInChildren<FrameworkRoot>(true));

            _lifecycle = new FrameworkLifecycle(roots);

            await _lifecycle.StartAsync();

            Debug.Log("[Framework] Global Roots initialized.");
        }

        /// <summary>
        /// It is async void because Unity calls it as a message, so errors from stopping are caught
        /// and logged here, where nothing else observes them.
        /// </summary>
        private async void OnDestroy()
        {
            if (Instance != this)
                return;

            Instance = null;

            if (_lifecycle == null)
                return;

            try
            {
                await _lifecycle.StopAsync();
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
