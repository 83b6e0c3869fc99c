// Stand-in for Cinemachine (CinemachineVirtualCamera): written for this project, not the
// package's code.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// A camera pose. The most recently enabled one that is still live drives the brain.
    /// </summary>
    public class CinemachineVirtualCamera : MonoBehaviour
    {
        private static readonly List<CinemachineVirtualCamera> _enabledOrder = new List<CinemachineVirtualCamera>();

        static CinemachineVirtualCamera()
        {
            EngineHost.Resetting += _enabledOrder.Clear;
        }

        /// <summary>
        /// The live camera: the last one enabled, since a camera leaves the list when disabled or
        /// destroyed; or null.
        /// </summary>
        internal static CinemachineVirtualCamera Live => _enabledOrder.Count > 0 ? _enabledOrder[^1] : null;

        private void OnEnable()
        {
            _enabledOrder.Remove(this);
            _enabledOrder.Add(this);
        }

        private void OnDisable()
        {
            _enabledOrder.Remove(this);
        }
    }
}
