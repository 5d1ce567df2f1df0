// Stand-in for XNA Framework 3.1: vectors, matrices and colours. The math hands on to
// System.Numerics, whose conventions are XNA's (row vectors, right-handed).
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(); } }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }

        internal N.Vector3 ToNumerics() { return new N.Vector3(X, Y, Z); }
    }

    public struct Matrix
    {
        /// <summary>
        /// XNA's Matrix holds its values in sixteen public fields, M11 to M44. This stub keeps them
        /// in one internal System.Numerics Matrix4x4 and exposes none of them.
        /// </summary>
        internal N.Matrix4x4 m;

        internal Matrix(N.Matrix4x4 m) { this.m = m; }

        public static Matrix Identity { get { return new Matrix(N.Matrix4x4.Identity); } }

        public static Matrix operator *(Matrix a, Matrix b) { return new Matrix(a.m * b.m); }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return new Matrix(N.Matrix4x4.CreateTranslation(position.ToNumerics()));
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            return new Matrix(N.Matrix4x4.CreateScale(x, y, z));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return new Matrix(N.Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return new Matrix(N.Matrix4x4.CreateLookAt(cameraPosition.ToNumerics(), cameraTarget.ToNumerics(),
                                                       cameraUpVector.ToNumerics()));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio,
                                                          float nearPlaneDistance, float farPlaneDistance)
        {
            return new Matrix(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio,
                                                                       nearPlaneDistance, farPlaneDistance));
        }
    }

    public static class MathHelper
    {
        public const float PiOver2 = (float)(System.Math.PI / 2);
        public const float PiOver4 = (float)(System.Math.PI / 4);
    }

    public struct Color
    {
        public byte R, G, B, A;

        public Color(byte r, byte g, byte b) { R = r; G = g; B = b; A = 255; }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237); } }
    }
}
