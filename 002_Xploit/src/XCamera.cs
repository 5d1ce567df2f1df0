/*
 * Keeps a camera position and a combined view-projection matrix with +Y as up; the constructor
 * uses a quarter-pi field of view, near 1 and far 200, and places the camera at (5,5,5) facing the
 * origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XCamera
    {
        Matrix ViewProjection;
        Matrix Projection;
        
        public Vector3 Position;
        /// <summary>
        /// Captured once at construction; the five-argument overload reuses it instead of rereading
        /// the viewport.
        /// </summary>
        public float aspectRatio;

        public Matrix viewProjection
        {
            get
            {
                return ViewProjection;
            }
        }

        private XCamera()
        {
        }

        public XCamera(GraphicsDevice device)
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, device.Viewport.AspectRatio, 1, 200);
            aspectRatio = device.Viewport.AspectRatio;
            UpdateCamera(new Vector3(5, 5, 5), Vector3.Zero);
        }

        public void UpdateCamera(Vector3 Position, Vector3 LookAt)
        {
            this.Position = Position;
            // View times projection matches the row-vector order the models use, world *
            // viewProjection.
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }

        public void UpdateCamera(Vector3 Position, Vector3 LookAt, float FOV, float near, float far)
        {
            this.Position = Position;
            Projection = Matrix.CreatePerspectiveFieldOfView(FOV, aspectRatio, near, far);
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }
    }
}
