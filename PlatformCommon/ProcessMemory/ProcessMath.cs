using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;

namespace PlatformCommon.ProcessMemory
{
    /// <summary>
    /// Blittable math types as games keep them in memory (read with ProcessMemory.Get), and the
    /// conversions the modules need: Euler angles from quaternions and matrices.
    /// </summary>
    public static class ProcessMath
    {
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vector3f
        {
            public float X;
            public float Y;
            public float Z;

            public Vector3f(float x, float y, float z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public Vector3D ToVector3D()
            {
                return new Vector3D(X, Y, Z);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vector4f
        {
            public float X;
            public float Y;
            public float Z;
            public float W;

            public Vector3D ToVector3D()
            {
                return new Vector3D(X, Y, Z);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vector3d
        {
            public double X;
            public double Y;
            public double Z;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vector3i
        {
            public int X;
            public int Y;
            public int Z;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Quaternionf
        {
            public float X;
            public float Y;
            public float Z;
            public float W;

            public Quaternion ToQuaternion()
            {
                return new Quaternion(X, Y, Z, W);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Quaterniond
        {
            public double X;
            public double Y;
            public double Z;
            public double W;

            public Quaternionf ToQuaternionF()
            {
                return new Quaternionf { X = (float)X, Y = (float)Y, Z = (float)Z, W = (float)W };
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Matrix3x3f
        {
            public float m11, m12, m13;
            public float m21, m22, m23;
            public float m31, m32, m33;

            public Matrix3D ToMatrix3D()
            {
                return new Matrix3D(m11, m12, m13, 0, m21, m22, m23, 0, m31, m32, m33, 0, 0, 0, 0, 1);
            }
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Matrix3x4f
        {
            public float m11, m12, m13, m14;
            public float m21, m22, m23, m24;
            public float m31, m32, m33, m34;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Matrix4x3f
        {
            public float m11, m12, m13;
            public float m21, m22, m23;
            public float m31, m32, m33;
            public float m41, m42, m43;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Matrix4x4f
        {
            public float m11, m12, m13, m14;
            public float m21, m22, m23, m24;
            public float m31, m32, m33, m34;
            public float m41, m42, m43, m44;
        }

        /// <summary>
        /// Euler rotation sequences (intrinsic: the first letter is the first rotation, about the
        /// fixed axis; the next ones about the rotated axes).
        /// Lower case (and YXZ): the angles come back as X = third rotation, Y = second, Z = first,
        /// so for zyx, X/Y/Z are the angles about x/y/z.
        /// xyzs: rotations about the static axes x, then y, then z (the same as the rotating zyx),
        /// angles about x/y/z in X/Y/Z.
        /// Myxz, myYZX: the sequence after the prefix, with the angles in the order of the
        /// sequence: X = first rotation, Y = second, Z = third.
        /// myYZX (matrix2Euler): the rows are an object's left, forward and up axes in a world of
        /// x left, y up, z forward: X is the yaw about up, Y the roll about forward (the left side
        /// up positive), Z the pitch about left (the nose up positive).
        /// </summary>
        public enum RotSeq
        {
            zyx, zxy, yxz, yzx, xyz, xzy,
            xyzs,
            YXZ,
            Myxz,
            myYZX
        }

        /// <summary>The angles (rad) of the rotation q in the sequence seq.</summary>
        public static void quaternion2Euler(Quaternionf q, ref Vector3f euler, RotSeq seq)
        {
            double x = q.X, y = q.Y, z = q.Z, w = q.W;
            double n = x * x + y * y + z * z + w * w;
            double s = n > 0 ? 2 / n : 0;
            // Rotation matrix for column vectors (v' = R v).
            double[,] r =
            {
                { 1 - s * (y * y + z * z), s * (x * y - z * w), s * (x * z + y * w) },
                { s * (x * y + z * w), 1 - s * (x * x + z * z), s * (y * z - x * w) },
                { s * (x * z - y * w), s * (y * z + x * w), 1 - s * (x * x + y * y) }
            };
            ToEuler(r, ref euler, seq);
        }

        /// <summary>
        /// The angles (rad) of the rotation m in the sequence seq; m rotates row vectors
        /// (v' = v m: its rows are the rotated frame's axes).
        /// </summary>
        public static void matrix2Euler(Matrix3x3f m, ref Vector3f euler, RotSeq seq)
        {
            if (seq == RotSeq.myYZX)
            {
                // The object's x, y, z axes are its left, up and forward rows: R = Ry Rz Rx, whose
                // rotation about left is positive nose down.
                double[,] lfu =
                {
                    { m.m11, m.m31, m.m21 },
                    { m.m12, m.m32, m.m22 },
                    { m.m13, m.m33, m.m23 }
                };
                ToEuler(lfu, ref euler, seq);
                euler.Z = -euler.Z;
                return;
            }
            double[,] r =
            {
                { m.m11, m.m21, m.m31 },
                { m.m12, m.m22, m.m32 },
                { m.m13, m.m23, m.m33 }
            };
            ToEuler(r, ref euler, seq);
        }

        static void ToEuler(double[,] r, ref Vector3f euler, RotSeq seq)
        {
            string name = seq.ToString();
            bool inOrder = name.StartsWith("M") || name.StartsWith("my");
            string axes = (name == "xyzs" ? "zyx" : name.Substring(name.Length - 3)).ToLowerInvariant();
            int i = axes[0] - 'x', j = axes[1] - 'x', k = axes[2] - 'x';
            // +1 for the cyclic sequences xyz, yzx, zxy.
            double p = (j - i + 3) % 3 == 1 ? 1 : -1;
            // R = Ri(a) Rj(b) Rk(c)
            double b = Math.Asin(Math.Max(-1, Math.Min(1, p * r[i, k])));
            double a = Math.Atan2(-p * r[j, k], r[k, k]);
            double c = Math.Atan2(-p * r[i, j], r[i, i]);
            if (inOrder)
                euler = new Vector3f((float)a, (float)b, (float)c);
            else
                euler = new Vector3f((float)c, (float)b, (float)a);
        }

        /// <summary>a - b per component, each wrapped into -pi..pi.</summary>
        public static Vector3D subtractRadian(Vector3D a, Vector3D b)
        {
            return new Vector3D(TelemetryUtilities.WrapRadian(a.X - b.X), TelemetryUtilities.WrapRadian(a.Y - b.Y), TelemetryUtilities.WrapRadian(a.Z - b.Z));
        }

        /// <summary>v rotated into the frame whose axes are m's rows (m v).</summary>
        public static Vector3f matrixTransformf(Matrix3x3f m, Vector3f v)
        {
            return new Vector3f(
                m.m11 * v.X + m.m12 * v.Y + m.m13 * v.Z,
                m.m21 * v.X + m.m22 * v.Y + m.m23 * v.Z,
                m.m31 * v.X + m.m32 * v.Y + m.m33 * v.Z);
        }
    }
}
