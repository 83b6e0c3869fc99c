/*
 * Switches to another scene in a fixed sequence: stop the framework of the active scene, load the
 * new scene in single mode, then wait for that scene's bootstrapper to finish initializing. Each
 * phase is announced through State and StateChanged. Every failure, including cancellation and a
 * second concurrent call, is returned as a failed result instead of thrown; all but the
 * concurrent-call case are also logged and move State to Failed.
 */
using DrameLor.Framework.Core.Lifecycle;
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrameLor.Framework.Core.SceneManagement
{
    public sealed class SceneTransitionService
    {
        /// <summary>
        /// Set for the whole call and cleared in finally, whether the load succeeds, fails or is
        /// cancelled.
        /// </summary>
        private bool _isTransitioning;

        public bool IsTransitioning => _isTransitioning;

        public SceneTransitionState State { get; private set; }

        public event Action<SceneTransitionState> StateChanged;

        public async Task<SceneTransitionResult> LoadSceneAsync(
            string sceneName,
            CancellationToken cancellationToken = default)
        {
            // A concurrent call fails fast without touching State, leaving the running
            // transition's state intact.
            if (_isTransitioning)
            {
                return SceneTransitionResult.Failed(
                    sceneName,
                    new InvalidOperationException(
                        "A scene transition is already in progress."));
            }

            _isTransitioning = true;
            try
            {
                if (string.IsNullOrWhiteSpace(sceneName))
                    throw new ArgumentException(
                        "Scene name cannot be empty.",
                        nameof(sceneName));

                // Checked before anything is stopped, so an unknown scene name leaves the current
                // framework running.
                if (!Application.CanStreamedLevelBeLoaded(sceneName))
                    throw new InvalidOperationException(
                        $"Scene '{sceneName}' is not available in the build.");

                // Cancellation is only observed between phases; the stop, the load and the
                // initialization waits themselves are not cancelled.
                cancellationToken.ThrowIfCancellationRequested();

                SetState(SceneTransitionState.Stopping);

                FrameworkBootstrapper currentBootstrapper =
                    FindBootstrapper(SceneManager.GetActiveScene());

                // The old framework is stopped completely before the Single load unloads its
                // scene.
                if (currentBootstrapper != null)
                    await currentBootstrapper.StopAsync();

                cancellationToken.ThrowIfCancellationRequested();

                SetState(SceneTransitionState.Loading);

                AsyncOperation operation =
                    SceneManager.LoadSceneAsync(
                        sceneName,
                        LoadSceneMode.Single);

                if (operation == null)
                    throw new InvalidOperationException(
                        $"Failed to start loading scene '{sceneName}'.");

                // Polled on each yield until Unity reports the load done; by then Single mode has
                // unloaded the old scene and made the new one active.
                while (!operation.isDone)
                    await Task.Yield();

                SetState(SceneTransitionState.Initializing);

                FrameworkBootstrapper nextBootstrapper =
                    FindBootstrapper(SceneManager.GetActiveScene());

                if (nextBootstrapper == null)
                    throw new InvalidOperationException(
                        $"FrameworkBootstrapper not found in '{sceneName}'.");

                // InitializationTask is a completed placeholder until the new bootstrapper's Start
                // has run, so InitializationStarted is awaited first.
                await nextBootstrapper.InitializationStarted;
                // A faulted initialization rethrows here and lands in the catch below.
                await nextBootstrapper.InitializationTask;

                // Initialization that ends without error but leaves the bootstrapper not ready is
                // also reported as a failure.
                if (!nextBootstrapper.IsReady)
                    throw new InvalidOperationException(
                        $"Framework initialization failed in '{sceneName}'.");

                SetState(SceneTransitionState.Completed);
                return SceneTransitionResult.Succeeded(sceneName);
            }
            catch (Exception exception)
            {
                SetState(SceneTransitionState.Failed);
                Debug.LogException(exception);
                return SceneTransitionResult.Failed(sceneName, exception);
            }
            finally
            {
                _isTransitioning = false;
            }
        }

        private static FrameworkBootstrapper FindBootstrapper(Scene scene)
        {
            // An invalid or unloaded scene yields null, which LoadSceneAsync treats as nothing to
            // stop.
            if (!scene.IsValid() || !scene.isLoaded)
                return null;

            GameObject[] roots = scene.GetRootGameObjects();

            for (int i = 0; i < roots.Length; i++)
            {
                FrameworkBootstrapper bootstrapper =
                    roots[i].GetComponentInChildren<FrameworkBootstrapper>(true);

                if (bootstrapper != null && bootstrapper.isActiveAndEnabled)
                    return bootstrapper;
            }

            return null;
        }

        private void SetState(SceneTransitionState state)
        {
            // Repeated states are not announced again.
            if (State == state)
                return;

            State = state;

            try
            {
                // A throwing subscriber is logged and does not interrupt the transition.
                StateChanged?.Invoke(state);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
