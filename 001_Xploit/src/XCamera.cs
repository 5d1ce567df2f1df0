/*
 * Keeps a camera position and one combined view-projection matrix that XModel and XParticle read
 * for drawing. The projection is fixed at construction: 45 degree field of view, viewport aspect
 * ratio, near plane 1, far plane 200.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XCamera
    {
        /* Various Client Methods*/
        public Matrix viewProjection { get{ return ViewProjection; } }
        public Vector3 Position;


        private Matrix ViewProjection;
        private Matrix Projection;

        private XCamera() { }
        public XCamera(GraphicsDevice device)
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver4,
                device.Viewport.AspectRatio, 1, 200);

            UpdateCamera(new Vector3(5, 5, 5), Vector3.Zero);
        }

        /*
         * Positions the camera
         */
        public void UpdateCamera(Vector3 Position, Vector3 LookAt)
        {
            this.Position = Position;
            // In XNA's row-vector order, the view transform applies first and the projection
            // second.
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }
    }
}
