// Stand-in for the Unity engine (Physics, colliders, CharacterController, LayerMask): written for
// this project, not Unity's code. Only ray casts against box colliders and a controller that
// stands on what is below it.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Ignore
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public class Collider : Component
    {
        /// <summary>
        /// Distance along the ray to the collider's surface, or null when the ray misses it or
        /// starts inside it.
        /// </summary>
        internal virtual float? Intersect(Ray ray) => null;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;

        internal override float? Intersect(Ray ray)
        {
            Vector3 origin = transform.InverseTransformPoint(ray.origin);
            Vector3 direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
            // The box is always centred on the transform's pivot; Unity's BoxCollider also has a
            // center offset.
            Vector3 half = size * 0.5f;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;

            for (int axis = 0; axis < 3; axis++)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                float h = axis == 0 ? half.x : axis == 1 ? half.y : half.z;

                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < -h || o > h)
                        return null;

                    continue;
                }

                float t1 = (-h - o) / d;
                float t2 = (h - o) / d;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }

            // A ray that starts inside the box (near below zero) does not hit it, as in Unity.
            if (near > far || near < 0f)
                return null;

            Vector3 localHit = origin + direction * near;
            return Vector3.Distance(ray.origin, transform.TransformPoint(localHit));
        }
    }

    /// <summary>
    /// Moves freely sideways; downward moves stop on the nearest collider below the feet.
    /// </summary>
    public sealed class CharacterController : Collider
    {
        /// <summary>
        /// Unity's defaults, which the game keeps: height 2 around the pivot, step offset 0.3.
        /// </summary>
        private const float FootOffset = -1f;
        private const float StepOffset = 0.3f;

        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 target = transform.position + motion;
            float footY = transform.position.y + FootOffset;
            float targetFootY = footY + motion.y;
            isGrounded = false;

            var probe = new Ray(new Vector3(target.x, footY + StepOffset, target.z), Vector3.down);

            if (motion.y <= 0f &&
                Physics.Raycast(probe, out RaycastHit hit, StepOffset + Mathf.Max(0f, -motion.y) + 0.01f, -1,
                    QueryTriggerInteraction.Ignore) &&
                hit.point.y >= targetFootY)
            {
                target.y = hit.point.y - FootOffset;
                isGrounded = true;
            }

            transform.position = target;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The trigger option is not read here, and colliders have no trigger flag.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = default;
            bool found = false;

            foreach (Collider collider in Object.FindObjectsByType<Collider>())
            {
                if ((layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;

                float? distance = collider.Intersect(ray);

                if (distance == null || distance.Value > maxDistance || (found && distance.Value >= hitInfo.distance))
                    continue;

                found = true;
                hitInfo = new RaycastHit
                {
                    collider = collider,
                    distance = distance.Value,
                    point = ray.GetPoint(distance.Value)
                };
            }

            return found;
        }
    }

    /// <summary>
    /// Layer names come from the project's layer settings, ProjectSettings/TagManager.asset.
    /// </summary>
    public struct LayerMask
    {
        private static List<string> _layers;

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            _layers ??= ReadLayers();
            return string.IsNullOrEmpty(layerName) ? -1 : _layers.IndexOf(layerName);
        }

        private static List<string> ReadLayers()
        {
            var layers = new List<string>();
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset");

            // Without the file no name is known and NameToLayer gives -1 even for Default, which
            // Unity always maps to 0.
            if (!File.Exists(path))
                return layers;

            bool inLayers = false;

            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim() == "layers:")
                {
                    inLayers = true;
                    continue;
                }

                if (!inLayers)
                    continue;

                string trimmed = line.TrimStart();

                if (!trimmed.StartsWith("-"))
                    break;

                layers.Add(trimmed.Substring(1).Trim());
            }

            return layers;
        }
    }
}
