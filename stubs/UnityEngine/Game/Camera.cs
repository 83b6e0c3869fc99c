// Stand-in for the Unity engine (Camera): written for this project, not Unity's code. It renders
// nothing; it only turns screen points into rays from its pose.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// The first enabled, active camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsByType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                        return camera;
                }

                return null;
            }
        }

        public bool CompareTag(string value) => gameObject.CompareTag(value);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3(
                (2f * position.x / Screen.width - 1f) * halfHeight * aspect,
                (2f * position.y / Screen.height - 1f) * halfHeight,
                1f);

            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
