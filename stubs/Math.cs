// Stand-in for Managed DirectX 9: the math of Microsoft.DirectX (row vectors, left-handed).
using System;
using NMatrix = System.Numerics.Matrix4x4;
using NVector = System.Numerics.Vector3;

namespace Microsoft.DirectX
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 v, float f)
        {
            return new Vector3(v.X * f, v.Y * f, v.Z * f);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return from(NVector.Cross(a.numerics(), b.numerics()));
        }

        public static Vector3 Normalize(Vector3 v)
        {
            return from(NVector.Normalize(v.numerics()));
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        /// <summary>
        /// Transforms (X, Y, Z, 1) and divides by w.
        /// </summary>
        public void TransformCoordinate(Matrix m)
        {
            Vector4 v = Transform(this, m);
            this = new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        public static Vector4 Transform(Vector3 v, Matrix m)
        {
            System.Numerics.Vector4 r = System.Numerics.Vector4.Transform(v.numerics(), m.numerics());
            return new Vector4 { X = r.X, Y = r.Y, Z = r.Z, W = r.W };
        }

        /// <summary>
        /// Maps a screen point (Z from MinZ to MaxZ) back through projection, view and world.
        /// </summary>
        public static Vector3 Unproject(Vector3 v, Direct3D.Viewport viewport, Matrix projection, Matrix view, Matrix world)
        {
            Vector3 clip = new Vector3(
                (v.X - viewport.X) * 2 / viewport.Width - 1,
                1 - (v.Y - viewport.Y) * 2 / viewport.Height,
                (v.Z - viewport.MinZ) / (viewport.MaxZ - viewport.MinZ));
            NMatrix inverse;
            NMatrix.Invert((world * view * projection).numerics(), out inverse);
            clip.TransformCoordinate(Matrix.from(inverse));
            return clip;
        }

        NVector numerics()
        {
            return new NVector(X, Y, Z);
        }

        static Vector3 from(NVector v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;
    }

    /// <summary>
    /// Laid out as System.Numerics.Matrix4x4, which does the work.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { return from(NMatrix.Identity); }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return from(a.numerics() * b.numerics());
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float zNear, float zFar)
        {
            float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
            Matrix m = new Matrix();
            m.M11 = yScale / aspectRatio;
            m.M22 = yScale;
            m.M33 = zFar / (zFar - zNear);
            m.M34 = 1;
            m.M43 = -zNear * zFar / (zFar - zNear);
            return m;
        }

        /// <summary>
        /// The axes stand in the columns, -dot(axis, eye) in row 4.
        /// </summary>
        public static Matrix LookAtLH(Vector3 eye, Vector3 target, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(target - eye);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            Matrix m = Identity;
            m.M11 = x.X; m.M21 = x.Y; m.M31 = x.Z; m.M41 = -Vector3.Dot(x, eye);
            m.M12 = y.X; m.M22 = y.Y; m.M32 = y.Z; m.M42 = -Vector3.Dot(y, eye);
            m.M13 = z.X; m.M23 = z.Y; m.M33 = z.Z; m.M43 = -Vector3.Dot(z, eye);
            return m;
        }

        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            return from(NMatrix.CreateFromAxisAngle(NVector.Normalize(new NVector(axis.X, axis.Y, axis.Z)), angle));
        }

        public static Matrix RotationY(float angle)
        {
            return from(NMatrix.CreateRotationY(angle));
        }

        internal unsafe NMatrix numerics()
        {
            Matrix m = this;
            return *(NMatrix*)&m;
        }

        internal static unsafe Matrix from(NMatrix m)
        {
            return *(Matrix*)&m;
        }
    }
}
