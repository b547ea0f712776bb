// Stand-in for WPF's PresentationCore (System.Windows.Media.Media3D), which Mono lacks: only the members
// the parts use. Row-vector convention as in WPF: v' = v * M, the translation is in row 4 (OffsetX/Y/Z),
// Rotate/Translate append (M = M * R). new Matrix3D() and default(Matrix3D) are the identity.
using System;

namespace System.Windows.Media.Media3D
{
    public struct Matrix3D
    {
        // The diagonal is stored less one so that default(Matrix3D) is the identity.
        double m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, offsetX, offsetY, offsetZ, m44;

        public Matrix3D(double m11, double m12, double m13, double m14,
                        double m21, double m22, double m23, double m24,
                        double m31, double m32, double m33, double m34,
                        double offsetX, double offsetY, double offsetZ, double m44)
        {
            this.m11 = m11 - 1; this.m12 = m12; this.m13 = m13; this.m14 = m14;
            this.m21 = m21; this.m22 = m22 - 1; this.m23 = m23; this.m24 = m24;
            this.m31 = m31; this.m32 = m32; this.m33 = m33 - 1; this.m34 = m34;
            this.offsetX = offsetX; this.offsetY = offsetY; this.offsetZ = offsetZ; this.m44 = m44 - 1;
        }

        public static Matrix3D Identity { get { return new Matrix3D(); } }

        public double M11 { get { return m11 + 1; } set { m11 = value - 1; } }
        public double M12 { get { return m12; } set { m12 = value; } }
        public double M13 { get { return m13; } set { m13 = value; } }
        public double M14 { get { return m14; } set { m14 = value; } }
        public double M21 { get { return m21; } set { m21 = value; } }
        public double M22 { get { return m22 + 1; } set { m22 = value - 1; } }
        public double M23 { get { return m23; } set { m23 = value; } }
        public double M24 { get { return m24; } set { m24 = value; } }
        public double M31 { get { return m31; } set { m31 = value; } }
        public double M32 { get { return m32; } set { m32 = value; } }
        public double M33 { get { return m33 + 1; } set { m33 = value - 1; } }
        public double M34 { get { return m34; } set { m34 = value; } }
        public double OffsetX { get { return offsetX; } set { offsetX = value; } }
        public double OffsetY { get { return offsetY; } set { offsetY = value; } }
        public double OffsetZ { get { return offsetZ; } set { offsetZ = value; } }
        public double M44 { get { return m44 + 1; } set { m44 = value - 1; } }

        double[,] ToArray()
        {
            return new double[,] { { M11, M12, M13, M14 }, { M21, M22, M23, M24 }, { M31, M32, M33, M34 }, { OffsetX, OffsetY, OffsetZ, M44 } };
        }

        static Matrix3D FromArray(double[,] a)
        {
            return new Matrix3D(a[0, 0], a[0, 1], a[0, 2], a[0, 3], a[1, 0], a[1, 1], a[1, 2], a[1, 3],
                                a[2, 0], a[2, 1], a[2, 2], a[2, 3], a[3, 0], a[3, 1], a[3, 2], a[3, 3]);
        }

        /// <summary>Gauss-Jordan inversion with partial pivoting; returns the determinant (0 when singular).</summary>
        static double Inverse(double[,] src, out double[,] inv)
        {
            double[,] a = (double[,])src.Clone();
            inv = Identity.ToArray();
            double det = 1;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
                        p = r;
                // Only an exactly zero pivot makes Invert throw in this stub; WPF's Matrix3D also
                // refuses to invert when the determinant is merely within a small tolerance of
                // zero.
                if (a[p, c] == 0)
                    return 0;
                if (p != c)
                {
                    det = -det;
                    for (int k = 0; k < 4; k++)
                    {
                        double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                        t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                    }
                }
                double d = a[c, c];
                det *= d;
                for (int k = 0; k < 4; k++)
                {
                    a[c, k] /= d;
                    inv[c, k] /= d;
                }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c)
                        continue;
                    double f = a[r, c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[r, k] -= f * a[c, k];
                        inv[r, k] -= f * inv[c, k];
                    }
                }
            }
            return det;
        }

        public void Invert()
        {
            double[,] inv;
            if (Inverse(ToArray(), out inv) == 0)
                throw new InvalidOperationException("Matrix3D is not invertible.");
            this = FromArray(inv);
        }

        public static Matrix3D operator *(Matrix3D a, Matrix3D b)
        {
            double[,] x = a.ToArray(), y = b.ToArray(), r = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i, j] += x[i, k] * y[k, j];
            return FromArray(r);
        }

        public void Rotate(Quaternion q) { this = this * CreateRotation(q); }

        public void Translate(Vector3D offset)
        {
            this = this * new Matrix3D(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, offset.X, offset.Y, offset.Z, 1);
        }

        internal static Matrix3D CreateRotation(Quaternion q)
        {
            double x = q.X, y = q.Y, z = q.Z, w = q.W;
            return new Matrix3D(
                1 - 2 * (y * y + z * z), 2 * (x * y + w * z), 2 * (x * z - w * y), 0,
                2 * (x * y - w * z), 1 - 2 * (x * x + z * z), 2 * (y * z + w * x), 0,
                2 * (x * z + w * y), 2 * (y * z - w * x), 1 - 2 * (x * x + y * y), 0,
                0, 0, 0, 1);
        }

        /// <summary>v * M for a vector: the offsets (row 4) and column 4 are not used.</summary>
        public Vector3D Transform(Vector3D v)
        {
            return new Vector3D(v.X * M11 + v.Y * M21 + v.Z * M31,
                                v.X * M12 + v.Y * M22 + v.Z * M32,
                                v.X * M13 + v.Y * M23 + v.Z * M33);
        }

        public static bool operator ==(Matrix3D a, Matrix3D b)
        {
            return a.m11 == b.m11 && a.m12 == b.m12 && a.m13 == b.m13 && a.m14 == b.m14 &&
                   a.m21 == b.m21 && a.m22 == b.m22 && a.m23 == b.m23 && a.m24 == b.m24 &&
                   a.m31 == b.m31 && a.m32 == b.m32 && a.m33 == b.m33 && a.m34 == b.m34 &&
                   a.offsetX == b.offsetX && a.offsetY == b.offsetY && a.offsetZ == b.offsetZ && a.m44 == b.m44;
        }

        public static bool operator !=(Matrix3D a, Matrix3D b) { return !(a == b); }
        public override bool Equals(object o) { return o is Matrix3D && (Matrix3D)o == this; }
        public override int GetHashCode() { return M11.GetHashCode() ^ M22.GetHashCode() ^ OffsetX.GetHashCode(); }
    }
}
