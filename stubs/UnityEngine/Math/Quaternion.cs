// Stand-in for the Unity engine (UnityEngine.Quaternion): written for this project, not Unity's code.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const float EqualityDotThreshold = 0.999999f;
        private const double SlerpLinearThreshold = 0.9995;
        private const double GimbalThreshold = 0.9999995;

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

        // Rotation order: z around forward, then x around right, then y around up.
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unitAxis = axis.normalized;
            if (unitAxis.sqrMagnitude == 0f)
            {
                return identity;
            }
            double halfAngle = angle * (Math.PI / 180.0) * 0.5;
            float sine = (float)Math.Sin(halfAngle);
            float cosine = (float)Math.Cos(halfAngle);
            return new Quaternion(unitAxis.x * sine, unitAxis.y * sine, unitAxis.z * sine, cosine);
        }

        public Vector3 eulerAngles
        {
            get
            {
                double qx = x;
                double qy = y;
                double qz = z;
                double qw = w;
                double lengthSquared = qx * qx + qy * qy + qz * qz + qw * qw;
                if (lengthSquared == 0.0)
                {
                    return Vector3.zero;
                }
                double scale = 2.0 / lengthSquared;

                // Elements of the rotation matrix R = Ry * Rx * Rz that the extraction needs.
                double m00 = 1.0 - scale * (qy * qy + qz * qz);
                double m02 = scale * (qx * qz + qw * qy);
                double m10 = scale * (qx * qy + qw * qz);
                double m11 = 1.0 - scale * (qx * qx + qz * qz);
                double m12 = scale * (qy * qz - qw * qx);
                double m20 = scale * (qx * qz - qw * qy);
                double m22 = 1.0 - scale * (qx * qx + qy * qy);

                double sinPitch = -m12;
                double pitch;
                double yaw;
                double roll;
                if (sinPitch >= GimbalThreshold || sinPitch <= -GimbalThreshold)
                {
                    // Looking straight up or down: roll and yaw share an axis, put it all in yaw.
                    pitch = sinPitch > 0.0 ? Math.PI * 0.5 : -Math.PI * 0.5;
                    yaw = Math.Atan2(-m20, m00);
                    roll = 0.0;
                }
                else
                {
                    pitch = Math.Asin(sinPitch);
                    yaw = Math.Atan2(m02, m22);
                    roll = Math.Atan2(m10, m11);
                }

                return new Vector3(
                    WrapDegrees(pitch * (180.0 / Math.PI)),
                    WrapDegrees(yaw * (180.0 / Math.PI)),
                    WrapDegrees(roll * (180.0 / Math.PI)));
            }
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float lengthSquared = Dot(rotation, rotation);
            if (lengthSquared == 0f)
            {
                return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
            }
            float inverseLength = 1f / lengthSquared;
            return new Quaternion(
                -rotation.x * inverseLength,
                -rotation.y * inverseLength,
                -rotation.z * inverseLength,
                rotation.w * inverseLength);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float length = MathF.Sqrt(Dot(q, q));
            if (length < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = MathF.Min(MathF.Abs(Dot(a, b)), 1f);
            if (dot > EqualityDotThreshold)
            {
                return 0f;
            }
            return MathF.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double ax = a.x;
            double ay = a.y;
            double az = a.z;
            double aw = a.w;
            double bx = b.x;
            double by = b.y;
            double bz = b.z;
            double bw = b.w;

            double cosine = ax * bx + ay * by + az * bz + aw * bw;
            if (cosine < 0.0)
            {
                // Take the shorter way round.
                bx = -bx;
                by = -by;
                bz = -bz;
                bw = -bw;
                cosine = -cosine;
            }

            double weightA;
            double weightB;
            if (cosine > SlerpLinearThreshold)
            {
                weightA = 1.0 - t;
                weightB = t;
            }
            else
            {
                double theta = Math.Acos(cosine);
                double sinTheta = Math.Sin(theta);
                weightA = Math.Sin((1.0 - t) * theta) / sinTheta;
                weightB = Math.Sin(t * theta) / sinTheta;
            }

            Quaternion result = new Quaternion(
                (float)(ax * weightA + bx * weightB),
                (float)(ay * weightA + by * weightB),
                (float)(az * weightA + bz * weightB),
                (float)(aw * weightA + bw * weightB));
            return Normalize(result);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 axisZ = forward.normalized;
            if (axisZ.sqrMagnitude == 0f)
            {
                return identity;
            }

            Vector3 axisX = Vector3.Cross(upwards, axisZ);
            if (axisX.sqrMagnitude < 1e-12f)
            {
                // Up is parallel to forward (or zero): fall back to the shortest turn onto forward.
                return ShortestRotationFromForward(axisZ);
            }
            axisX = axisX.normalized;
            Vector3 axisY = Vector3.Cross(axisZ, axisX);

            // Rotation matrix whose columns are the new right, up and forward axes.
            double m00 = axisX.x;
            double m10 = axisX.y;
            double m20 = axisX.z;
            double m01 = axisY.x;
            double m11 = axisY.y;
            double m21 = axisY.z;
            double m02 = axisZ.x;
            double m12 = axisZ.y;
            double m22 = axisZ.z;

            double trace = m00 + m11 + m22;
            double qx;
            double qy;
            double qz;
            double qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }

            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y - lhs.x * rhs.z + lhs.y * rhs.w + lhs.z * rhs.x,
                lhs.w * rhs.z + lhs.x * rhs.y - lhs.y * rhs.x + lhs.z * rhs.w,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        // Same result as q * v * q^-1 for a unit quaternion, written out without building quaternions.
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 axis = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 twiceCross = Vector3.Cross(axis, point) * 2f;
            return point + twiceCross * rotation.w + Vector3.Cross(axis, twiceCross);
        }

        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > EqualityDotThreshold;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override bool Equals(object obj)
        {
            return obj is Quaternion other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z, w);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
        }

        private static Quaternion ShortestRotationFromForward(Vector3 direction)
        {
            Vector3 axis = Vector3.Cross(Vector3.forward, direction);
            if (axis.sqrMagnitude < 1e-12f)
            {
                return direction.z >= 0f ? identity : AngleAxis(180f, Vector3.up);
            }
            return AngleAxis(Vector3.Angle(Vector3.forward, direction), axis);
        }

        private static float WrapDegrees(double degrees)
        {
            double wrapped = degrees % 360.0;
            if (wrapped < 0.0)
            {
                wrapped += 360.0;
            }
            float result = (float)wrapped;
            if (result >= 360f || result == 0f)
            {
                // Also turns -0 into 0.
                result = 0f;
            }
            return result;
        }
    }
}
