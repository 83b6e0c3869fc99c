// Stand-in for the Unity engine (UnityEngine.Plane): written for this project, not Unity's code.
namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _normal = inNormal.normalized;
            _distance = -Vector3.Dot(_normal, inPoint);
        }

        public Vector3 normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(_normal, point) + _distance;
        }

        // enter is the distance along the ray; a plane behind the origin gives false with a negative enter.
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
