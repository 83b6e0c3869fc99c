// Stand-in for the Unity engine (Camera): written for this project, not Unity's code. It renders
// nothing; it only turns screen points into rays from its pose.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Unity's default field of view; the game sets none.
        /// </summary>
        private const float FieldOfView = 60f;

        /// <summary>
        /// The first enabled, active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsByType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.CompareTag("MainCamera"))
                        return camera;
                }

                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3(
                (2f * position.x / Screen.width - 1f) * halfHeight * aspect,
                (2f * position.y / Screen.height - 1f) * halfHeight,
                1f);

            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
