// Stand-in for the Unity engine (UnityEngine.Plane): written for this project, not Unity's code.
namespace UnityEngine
{
    public struct Plane
    {
        private readonly Vector3 _normal;
        private readonly float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(_normal, point) + _distance;

        /// <summary>
        /// enter is the distance along the ray; a plane behind the origin gives false with a
        /// negative enter.
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float alongNormal = Vector3.Dot(ray.direction, _normal);

            if (Mathf.Approximately(alongNormal, 0f))
            {
                enter = 0f;
                return false;
            }

            enter = -GetDistanceToPoint(ray.origin) / alongNormal;
            return enter > 0f;
        }
    }
}
