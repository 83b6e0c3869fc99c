// Stand-in for the Unity engine (coroutines and their yield instructions): written for this
// project, not Unity's code.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits in scaled time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// Waits in unscaled time.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSecondsRealtime(float time)
        {
            _seconds = time;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly IEnumerator _routine;
        private object _waitingOn;
        private float _resumeAt;
        private int _lastStepFrame = -1;
        internal bool _stopped;
        private bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
        }

        internal bool IsFinished => _done || _stopped;

        /// <summary>
        /// A routine resumes at most once a frame, and never in the frame it last ran.
        /// </summary>
        internal bool IsReady()
        {
            if (_lastStepFrame == Time.frameCount)
                return false;

            switch (_waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= _resumeAt;
                case WaitForSecondsRealtime _:
                    return Time.unscaledTime >= _resumeAt;
                // Anything else that is yielded, a Coroutine or an AsyncOperation included,
                // resumes the routine in the next frame in this stub, unlike Unity, which holds
                // the routine until that coroutine or operation has finished.
                default:
                    return true;
            }
        }

        internal void Step()
        {
            _lastStepFrame = Time.frameCount;

            bool more;

            try
            {
                more = _routine.MoveNext();
            }
            catch (System.Exception exception)
            {
                Debug.LogException(exception);
                more = false;
            }

            if (!more)
            {
                _done = true;
                return;
            }

            _waitingOn = _routine.Current;

            switch (_waitingOn)
            {
                case WaitForSeconds wait:
                    _resumeAt = Time.time + wait._seconds;
                    break;
                case WaitForSecondsRealtime wait:
                    _resumeAt = Time.unscaledTime + wait._seconds;
                    break;
            }
        }
    }
}
