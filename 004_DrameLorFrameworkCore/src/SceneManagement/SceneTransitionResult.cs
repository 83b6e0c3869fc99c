/*
 * Immutable outcome of one scene load, built only through Succeeded or Failed, so a successful
 * result never carries an error.
 */
using System;

namespace DrameLor.Framework.Core.SceneManagement
{
    public sealed class SceneTransitionResult
    {
        public bool Success { get; }
        public string SceneName { get; }
        public Exception Error { get; }

        private SceneTransitionResult(
            bool success,
            string sceneName,
            Exception error)
        {
            Success = success;
            SceneName = sceneName;
            Error = error;
        }

        public static SceneTransitionResult Succeeded(string sceneName)
        {
            return new SceneTransitionResult(true, sceneName, null);
        }

        /// <summary>
        /// SceneTransitionService passes either a newly built InvalidOperationException or the
        /// caught exception here.
        /// </summary>
        public static SceneTransitionResult Failed(
            string sceneName,
            Exception error)
        {
            return new SceneTransitionResult(false, sceneName, error);
        }
    }
}
