/*
 * Runs the framework for one scene. On Start it collects the active FrameworkRoot components of
 * its own scene, waits for the global bootstrapper if one exists and takes its context as parent,
 * then builds a FrameworkLifecycle and starts it. StopAsync, which OnDestroy also calls, cancels
 * the shared lifetime token, stops the lifecycle and then waits out any initialization still in
 * flight. InitializationStarted lets callers wait until Start has run before reading
 * InitializationTask, which before then reports an already completed task. The execution order
 * attribute puts this component's callbacks ahead of components with a higher order.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrameLor.Framework.Core.Lifecycle
{
    /// <summary>
    /// Scene bootstrapper for DI-based Framework.
    /// Discovers all FrameworkRoot components in the scene, composes them,
    /// resolves dependencies, and runs lifecycle.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    public sealed class FrameworkBootstrapper : MonoBehaviour
    {
        private FrameworkLifecycle _lifecycle;
        private Task _initializationTask;
        private Task _stopTask;
        private bool _destroyed;
        private bool _stopRequested;
        /// <summary>
        /// Cancelled by StopAsync; both the wait for the global bootstrapper and the lifecycle
        /// start observe its token. It is disposed only after the destroy-time stop has finished.
        /// </summary>
        private readonly CancellationTokenSource _lifetimeCts = new CancellationTokenSource();
        /// <summary>
        /// Completed right after Start assigns _initializationTask; continuations run
        /// asynchronously so awaiting code does not run inline inside Start.
        /// </summary>
        private readonly TaskCompletionSource<bool> _initializationStarted =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public FrameworkLifecycle Lifecycle => _lifecycle;

        /// <summary>
        /// Turns false as soon as destruction or a stop begins, even while the lifecycle still
        /// reports Running.
        /// </summary>
        public bool IsReady =>
            !_destroyed &&
            !_stopRequested &&
            _lifecycle != null &&
            _lifecycle.State == FrameworkState.Running;

        /// <summary>
        /// Before Start runs this returns a completed task, so awaiting it alone cannot tell
        /// whether initialization happened; await InitializationStarted first.
        /// </summary>
        public Task InitializationTask =>
            _initializationTask ?? Task.CompletedTask;

        public Task InitializationStarted =>
            _initializationStarted.Task;

        private void Start()
        {
            _initializationTask = InitializeAsync();
            _initializationStarted.TrySetResult(true);
        }

        private async Task InitializeAsync()
        {
            CancellationToken cancellationToken = _lifetimeCts.Token;

            try
            {
                List<FrameworkRoot> roots = DiscoverRoots();

                FrameworkContext parentContext = null;

                GlobalFrameworkBootstrapper global =
                        GlobalFrameworkBootstrapper.Instance;

                if (global != null)
                {
                    // The global task takes no token, so this helper polls the lifetime token
                    // while waiting, letting a stop end the wait.
                    await AwaitWithCancellation(
                        global.InitializationTask,
                        cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();

                    // A global bootstrapper that finished without becoming ready is treated as an
                    // error, not as a reason to run without a parent.
                    if (!global.IsReady)
                        throw new InvalidOperationException(
                            "Global Framework is not ready.");

                    parentContext = global.Context;
                }

                cancellationToken.ThrowIfCancellationRequested();

                _lifecycle = new FrameworkLifecycle(roots, parentContext);
                _lifecycle.StateChanged += OnStateChanged;

                await _lifecycle.StartAsync(cancellationToken);

                cancellationToken.ThrowIfCancellationRequested();

                // Rechecked so the completion message appears only for a scene that is still
                // running and not being torn down.
                if (!_destroyed &&
                    !_stopRequested &&
                    _lifecycle.State == FrameworkState.Running)
                {
                    Debug.Log("[EVRARIA Framework] Initialization complete.");
                }
            }
            catch (OperationCanceledException)
                when (cancellationToken.IsCancellationRequested)
            {
                // Only cancellation from this bootstrapper's own token lands here; an
                // OperationCanceledException from elsewhere falls to the general handler and is
                // logged as an exception.
                Debug.Log("[EVRARIA Framework] Initialization cancelled.");
                throw;
            }
            catch (Exception exception)
            {
                // Logged and rethrown so InitializationTask faults and awaiting callers, such as a
                // scene transition, see the failure.
                Debug.LogException(exception);
                throw;
            }
        }

        private static async Task AwaitWithCancellation(
            Task task,
            CancellationToken cancellationToken)
        {
            // A null global task is treated as an error rather than as nothing to wait for.
            if (task == null)
                throw new InvalidOperationException(
                    "Global initialization task is missing.");

            // Checks the token on every resumption after Task.Yield until the task has finished.
            while (!task.IsCompleted)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await Task.Yield();
            }

            cancellationToken.ThrowIfCancellationRequested();
            // Awaiting the finished task rethrows its exception or cancellation.
            await task;
        }
        private List<FrameworkRoot> DiscoverRoots()
        {
            List<FrameworkRoot> roots = new List<FrameworkRoot>();

            Scene scene = gameObject.scene;
            // Only this bootstrapper's own scene is searched; other loaded scenes contribute no
            // roots.
            GameObject[] rootObjects = scene.GetRootGameObjects();

            foreach (GameObject rootObj in rootObjects)
            {
                // Passing true includes inactive objects in the search, but the check below keeps
                // only active, enabled components, in scene root order and then hierarchy order.
                FrameworkRoot[] components = rootObj.GetComponentsInChildren<FrameworkRoot>(true);
                foreach (FrameworkRoot component in components)
                {
                    if (component.isActiveAndEnabled)
                    {
                        roots.Add(component);
                    }
                }
            }

            return roots;
        }

        private void OnStateChanged(FrameworkState state)
        {
            Debug.Log($"[EVRARIA Framework] State: {state}");
        }

        /// <summary>
        /// Stops the framework manually (e.g. during scene transition).
        /// </summary>
        public Task StopAsync()
        {
            // Repeated calls, including the one from OnDestroy, share the first stop task.
            if (_stopTask != null)
                return _stopTask;

            _stopRequested = true;
            // Cancelling first makes an in-flight InitializeAsync abandon its wait or start before
            // the lifecycle is stopped.
            _lifetimeCts.Cancel();

            _stopTask = StopInternalAsync();
            return _stopTask;
        }

        private async Task StopInternalAsync()
        {
            try
            {
                // _lifecycle is still null if initialization never got past the global wait, and
                // then there is nothing to stop.
                if (_lifecycle != null)
                    await _lifecycle.StopAsync();

                if (_initializationTask != null)
                {
                    try
                    {
                        // Waiting for initialization after stopping ensures it has ended before
                        // the stop task completes; failures other than cancellation propagate to
                        // the stop caller.
                        await _initializationTask;
                    }
                    catch (OperationCanceledException)
                    {
                        // StopAsync is an expected way to cancel
                        // an in-progress initialization.
                    }
                }
            }
            finally
            {
                // Unsubscribed in finally so state logging ends even if stopping throws.
                if (_lifecycle != null)
                    _lifecycle.StateChanged -= OnStateChanged;
            }
        }

        private void OnDestroy()
        {
            // Set before stopping so IsReady turns false immediately.
            _destroyed = true;
            // Unity does not await OnDestroy, so the stop runs unawaited and logs its own errors
            // instead of losing them.
            _ = StopOnDestroyAsync();
        }

        private async Task StopOnDestroyAsync()
        {
            try
            {
                await StopAsync();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                // Disposed only after the stop completes, because StopAsync still cancels this
                // source and initialization may still read its token.
                _lifetimeCts.Dispose();
            }
        }
    }
}
