// Stand-in for WPF's PresentationCore (System.Windows.Media.Media3D), which Mono lacks: only the members
// the parts use, with WPF's row-vector convention (v * M).
using System;

namespace System.Windows.Media.Media3D
{
    public struct Vector3D
    {
        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Length { get { return Math.Sqrt(LengthSquared); } }
        public double LengthSquared { get { return X * X + Y * Y + Z * Z; } }

        public static Vector3D operator +(Vector3D a, Vector3D b) { return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3D operator -(Vector3D a, Vector3D b) { return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3D operator -(Vector3D a) { return new Vector3D(-a.X, -a.Y, -a.Z); }
        public static Vector3D operator *(Vector3D a, double s) { return new Vector3D(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3D operator *(double s, Vector3D a) { return a * s; }
        public static Vector3D operator /(Vector3D a, double s) { return a * (1.0 / s); }
        public static Vector3D operator *(Vector3D v, Matrix3D m) { return m.Transform(v); }
        public static bool operator ==(Vector3D a, Vector3D b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3D a, Vector3D b) { return !(a == b); }

        public override bool Equals(object o) { return o is Vector3D && (Vector3D)o == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        /// <summary>
        /// Always joins the values with a comma and formats them in the current culture. WPF
        /// switches to a semicolon where the culture's decimal separator is a comma.
        /// </summary>
        public override string ToString() { return X + "," + Y + "," + Z; }
    }
}
