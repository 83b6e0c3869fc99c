/*
 * Runs once when the scene starts: waits for the global framework bootstrapper's initialization
 * task, plays an optional splash sequence, then loads the configured scene and polls until it
 * finishes. A missing bootstrapper, failed initialization or unknown scene stops the chain with an
 * exception that is logged. The splash sequence hides every configured canvas group on Awake, then
 * shows them one at a time: fade in, hold, fade out, all measured in unscaled time.
 */
using System;
using System.Threading.Tasks;
using DrameLor.Framework.Core.Lifecycle;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DrameLor.Framework.Core
{
    /// <summary>
    /// Starts the application and loads the next scene after Framework initialization and startup presentation.
    /// </summary>
    public sealed class GameStartup : MonoBehaviour
    {
        [Header("Startup Settings")]
        [SerializeField] private string _nextScene = "MainMenu";

        [Header("Presentation")]
        [SerializeField] private StartupLogoSequence _logoSequence;

        /// <summary>
        /// Start is async void and nothing awaits it, so this try/catch is where any failure in the
        /// startup chain gets logged.
        /// </summary>
        private async void Start()
        {
            try
            {
                await StartApplicationAsync();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        private async Task StartApplicationAsync()
        {
            var globalBootstrapper = GlobalFrameworkBootstrapper.Instance;
            if (globalBootstrapper == null)
            {
                throw new InvalidOperationException("GlobalFrameworkBootstrapper was not found.");
            }

            // A faulted initialization task rethrows here; a task that completes still has to
            // report IsReady before startup continues.
            await globalBootstrapper.InitializationTask;

            if (!globalBootstrapper.IsReady)
            {
                throw new InvalidOperationException("Global Framework initialization failed.");
            }

            if (_logoSequence != null)
            {
                await _logoSequence.PlayAsync();
            }

            Debug.Log($"[Game] Loading scene: {_nextScene}");

            // Unity returns null rather than an operation when the scene name cannot be loaded,
            // which is turned into an exception below.
            var operation = SceneManager.LoadSceneAsync(_nextScene);
            if (operation == null)
            {
                throw new InvalidOperationException($"Failed to load scene: {_nextScene}");
            }

            // Polls once per yield until Unity reports the load finished, so the completion log
            // comes after the new scene is in place.
            while (!operation.isDone)
            {
                await Task.Yield();
            }

            Debug.Log("[Game] Startup complete.");
        }
    }

    [Serializable]
    public sealed class StartupSplash
    {
        public CanvasGroup CanvasGroup;
        [Min(0f)] public float FadeInDuration = 0.5f;
        [Min(0f)] public float DisplayDuration = 2f;
        [Min(0f)] public float FadeOutDuration = 0.5f;
    }

    public sealed class StartupLogoSequence : MonoBehaviour
    {
        [SerializeField] private StartupSplash[] _splashes = Array.Empty<StartupSplash>();

        private void Awake()
        {
            foreach (var splash in _splashes)
            {
                // The null-conditional skips both empty array slots and splashes with no canvas
                // group assigned.
                if (splash?.CanvasGroup == null)
                {
                    continue;
                }

                splash.CanvasGroup.alpha = 0f;
                splash.CanvasGroup.gameObject.SetActive(false);
            }
        }

        public async Task PlayAsync()
        {
            foreach (var splash in _splashes)
            {
                if (splash?.CanvasGroup == null)
                {
                    continue;
                }

                var group = splash.CanvasGroup;
                group.gameObject.SetActive(true);
                group.alpha = 0f;

                await FadeAsync(group, 0f, 1f, splash.FadeInDuration);
                await WaitAsync(splash.DisplayDuration);
                await FadeAsync(group, 1f, 0f, splash.FadeOutDuration);

                // The group may have been destroyed during the awaits; Unity's overloaded null
                // check catches that.
                if (group != null)
                {
                    group.gameObject.SetActive(false);
                }
            }
        }

        private static async Task FadeAsync(CanvasGroup group, float from, float to, float duration)
        {
            // A zero duration snaps straight to the target alpha instead of dividing by zero
            // below.
            if (duration <= 0f)
            {
                group.alpha = to;
                return;
            }

            float elapsed = 0f;
            while (elapsed < duration)
            {
                if (group == null)
                {
                    return;
                }

                // Unscaled time keeps fades running even when Time.timeScale is zero.
                elapsed += UnityEngine.Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                // Smoothstep easing, for example t = 0.25 gives 0.0625 × 2.5 = 0.156, while t =
                // 0.5 stays 0.5.
                t = t * t * (3f - 2f * t);
                group.alpha = Mathf.Lerp(from, to, t);
                await Task.Yield();
            }

            if (group != null)
            {
                group.alpha = to;
            }
        }

        /// <summary>
        /// A zero or negative duration returns at once without yielding a frame.
        /// </summary>
        private static async Task WaitAsync(float duration)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += UnityEngine.Time.unscaledDeltaTime;
                await Task.Yield();
            }
        }
    }
}
