// Stand-in for Cinemachine (CinemachineBrain): written for this project, not the package's code.
using UnityEngine;

namespace Cinemachine
{
    /// <summary>
    /// Sits on the main camera and puts it at the live virtual camera after the frame's updates,
    /// with a cut rather than a blend. Without a live virtual camera the camera stays where it is.
    /// </summary>
    public class CinemachineBrain : MonoBehaviour
    {
        private void LateUpdate()
        {
            CinemachineVirtualCamera live = CinemachineVirtualCamera.Live;

            if (live == null)
                return;

            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
        }
    }
}
