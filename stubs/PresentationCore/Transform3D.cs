// Stand-in for WPF's PresentationCore (System.Windows.Media.Media3D), which Mono lacks: the 3D transforms
// and rotations the parts use. A group's Value is its children's values multiplied in order
// (row-vector convention, the first child applies first); angles are in degrees.
using System.Collections.ObjectModel;

namespace System.Windows.Media.Media3D
{
    public abstract class Transform3D
    {
        public abstract Matrix3D Value { get; }

        public Vector3D Transform(Vector3D v) { return Value.Transform(v); }
    }

    public sealed class Transform3DCollection : Collection<Transform3D>
    {
    }

    public sealed class Transform3DGroup : Transform3D
    {
        public Transform3DCollection Children { get; set; } = new Transform3DCollection();

        public override Matrix3D Value
        {
            get
            {
                Matrix3D m = Matrix3D.Identity;
                foreach (Transform3D t in Children)
                    m *= t.Value;
                return m;
            }
        }
    }

    public sealed class TranslateTransform3D : Transform3D
    {
        public TranslateTransform3D() { }
        public TranslateTransform3D(Vector3D offset) : this(offset.X, offset.Y, offset.Z) { }
        public TranslateTransform3D(double offsetX, double offsetY, double offsetZ)
        {
            OffsetX = offsetX;
            OffsetY = offsetY;
            OffsetZ = offsetZ;
        }

        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public double OffsetZ { get; set; }

        public override Matrix3D Value
        {
            get
            {
                Matrix3D m = Matrix3D.Identity;
                m.Translate(new Vector3D(OffsetX, OffsetY, OffsetZ));
                return m;
            }
        }
    }

    public sealed class MatrixTransform3D : Transform3D
    {
        public MatrixTransform3D() { }
        public MatrixTransform3D(Matrix3D matrix) { Matrix = matrix; }

        public Matrix3D Matrix { get; set; }

        public override Matrix3D Value { get { return Matrix; } }
    }

    public sealed class RotateTransform3D : Transform3D
    {
        public RotateTransform3D() { }
        public RotateTransform3D(Rotation3D rotation) { Rotation = rotation; }

        public Rotation3D Rotation { get; set; }

        /// <summary>
        /// Rotates about the origin only: WPF's RotateTransform3D also has CenterX, CenterY and
        /// CenterZ to rotate about another point, which this stub lacks.
        /// </summary>
        public override Matrix3D Value
        {
            get { return Rotation == null ? Matrix3D.Identity : Matrix3D.CreateRotation(Rotation.InternalQuaternion); }
        }
    }

    public abstract class Rotation3D
    {
        internal abstract Quaternion InternalQuaternion { get; }
    }

    public sealed class AxisAngleRotation3D : Rotation3D
    {
        public AxisAngleRotation3D() { Axis = new Vector3D(0, 1, 0); }
        public AxisAngleRotation3D(Vector3D axis, double angle)
        {
            Axis = axis;
            Angle = angle;
        }

        public Vector3D Axis { get; set; }
        public double Angle { get; set; }

        internal override Quaternion InternalQuaternion
        {
            get { return Axis.LengthSquared == 0 ? Quaternion.Identity : new Quaternion(Axis, Angle); }
        }
    }

    public sealed class QuaternionRotation3D : Rotation3D
    {
        public QuaternionRotation3D() { }
        public QuaternionRotation3D(Quaternion quaternion) { Quaternion = quaternion; }

        public Quaternion Quaternion { get; set; }

        internal override Quaternion InternalQuaternion { get { return Quaternion; } }
    }
}

namespace System.Windows.Media.Animation
{
    // Only the namespace is used (Platforms/Base/K01/PlatformK01.cs names it in a using line).
    internal static class NamespaceAnchor
    {
    }
}
