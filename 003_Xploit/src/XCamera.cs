/*
 * Holds a fixed perspective projection and recomputes one combined view-projection matrix whenever
 * the eye or its target moves. The constructor places the eye at (5,5,5), looking at the origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XCamera
    {
        private Matrix ViewProjection;
        private Matrix Projection;
        public Vector3 Position;
        public Matrix viewProjection { get { return ViewProjection; } }
        private XCamera()
        { }
        public XCamera(GraphicsDevice device)
        {
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                device.Viewport.AspectRatio, 1f, 500f);
            // Projection must be built before this call, because UpdateCamera multiplies by it.
            UpdateCamera(new Vector3(5, 5, 5), Vector3.Zero); 
        }
        public void UpdateCamera(Vector3 Position, Vector3 LookAt)
        {
            this.Position = Position;
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, Vector3.UnitY) * Projection;
        }
    }
}
