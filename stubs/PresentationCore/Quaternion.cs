// Stand-in for WPF's PresentationCore (System.Windows.Media.Media3D), which Mono lacks: only the members
// the parts use. Angles are in degrees; default(Quaternion) is the identity, as in WPF.
using System;

namespace System.Windows.Media.Media3D
{
    public struct Quaternion
    {
        // W is stored less one so that default(Quaternion) is the identity.
        double x, y, z, wLessOne;

        public Quaternion(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            wLessOne = w - 1;
        }

        /// <summary>A rotation of angleInDegrees about axis (right-handed).</summary>
        public Quaternion(Vector3D axisOfRotation, double angleInDegrees)
        {
            double length = axisOfRotation.Length;
            if (length == 0)
                throw new InvalidOperationException("Zero axis specified.");
            double half = (angleInDegrees % 360) * Math.PI / 360;
            Vector3D v = axisOfRotation / length * Math.Sin(half);
            x = v.X;
            y = v.Y;
            z = v.Z;
            wLessOne = Math.Cos(half) - 1;
        }

        public static Quaternion Identity { get { return new Quaternion(); } }

        public double X { get { return x; } set { x = value; } }
        public double Y { get { return y; } set { y = value; } }
        public double Z { get { return z; } set { z = value; } }
        public double W { get { return wLessOne + 1; } set { wLessOne = value - 1; } }

        public void Conjugate()
        {
            x = -x;
            y = -y;
            z = -z;
        }

        public void Invert()
        {
            Conjugate();
            double norm2 = x * x + y * y + z * z + W * W;
            x /= norm2;
            y /= norm2;
            z /= norm2;
            W /= norm2;
        }

        public static Quaternion operator *(Quaternion l, Quaternion r)
        {
            return new Quaternion(
                l.W * r.X + l.X * r.W + l.Y * r.Z - l.Z * r.Y,
                l.W * r.Y + l.Y * r.W + l.Z * r.X - l.X * r.Z,
                l.W * r.Z + l.Z * r.W + l.X * r.Y - l.Y * r.X,
                l.W * r.W - l.X * r.X - l.Y * r.Y - l.Z * r.Z);
        }

        public override string ToString() { return X + "," + Y + "," + Z + "," + W; }
    }
}
