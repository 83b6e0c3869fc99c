// Stand-in for the Unity engine (UnityEngine.Quaternion): written for this project, not Unity's code.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        private const double SlerpLinearThreshold = 0.9995;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Rotation order: z around forward, then x around right, then y around up.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unitAxis = axis.normalized;

            if (unitAxis.sqrMagnitude == 0f)
                return identity;

            double halfAngle = angle * (Math.PI / 180.0) * 0.5;
            float sine = (float)Math.Sin(halfAngle);
            return new Quaternion(unitAxis.x * sine, unitAxis.y * sine, unitAxis.z * sine, (float)Math.Cos(halfAngle));
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float lengthSquared = Dot(rotation, rotation);
            float scale = lengthSquared == 0f ? 1f : 1f / lengthSquared;
            return new Quaternion(-rotation.x * scale, -rotation.y * scale, -rotation.z * scale, rotation.w * scale);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        /// <summary>
        /// Identity for a quaternion too short to give a rotation.
        /// </summary>
        public static Quaternion Normalize(Quaternion q)
        {
            float length = MathF.Sqrt(Dot(q, q));

            if (length < Mathf.Epsilon)
                return identity;

            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        /// <summary>
        /// Takes the shorter way round, and blends linearly where the two are nearly the same.
        /// </summary>
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double cosine = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            double sign = cosine < 0.0 ? -1.0 : 1.0;
            cosine *= sign;

            double weightA = 1.0 - t;
            double weightB = t;

            if (cosine <= SlerpLinearThreshold)
            {
                double theta = Math.Acos(cosine);
                double sinTheta = Math.Sin(theta);
                weightA = Math.Sin((1.0 - t) * theta) / sinTheta;
                weightB = Math.Sin(t * theta) / sinTheta;
            }

            weightB *= sign;
            return Normalize(new Quaternion(
                (float)(a.x * weightA + b.x * weightB),
                (float)(a.y * weightA + b.y * weightB),
                (float)(a.z * weightA + b.z * weightB),
                (float)(a.w * weightA + b.w * weightB)));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) =>
            new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y - lhs.x * rhs.z + lhs.y * rhs.w + lhs.z * rhs.x,
                lhs.w * rhs.z + lhs.x * rhs.y - lhs.y * rhs.x + lhs.z * rhs.w,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);

        /// <summary>
        /// Same result as q * v * q^-1 for a unit quaternion, written out without building
        /// quaternions.
        /// </summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            var axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twiceCross = Vector3.Cross(axis, point) * 2f;
            return point + twiceCross * rotation.w + Vector3.Cross(axis, twiceCross);
        }
    }
}
