/*
 * Holds a light's position, power, ambient level and view-projection, and renders the shadow-map
 * pass into a viewport-sized target whose texture becomes ShadowMap. XBase.EndDraw wraps the
 * shadow pass in StartShadowCapture and StopShadowCapture, and the mesh shaders read Shape,
 * ShadowMap and the light values.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XShadowLight : SceneBase
    {
        Matrix ViewProjection;
        Matrix Projection;
        public Texture2D Shape;
        public Texture2D ShadowMap;
        public RenderTarget2D rendertarget;
        public Vector3 Position;
        public float Power;
        public float Ambient;

        public Matrix viewProjection
        {
            get { return ViewProjection; }
        }

        private XShadowLight() { }

        public XShadowLight(Game game, String shape)
        {
            // Uses a 90-degree field of view with near and far planes at 1 and 500 units; geometry
            // outside that range from the light falls outside the shadow map.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2,
                game.GraphicsDevice.Viewport.AspectRatio, 1, 500);
            Shape = game.Content.Load<Texture2D>(shape);
            // This is a blank placeholder until the first StopShadowCapture replaces it.
            ShadowMap = new Texture2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height);
            rendertarget = new RenderTarget2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height, 1, game.GraphicsDevice.DisplayMode.Format);
            // Projection is set first because UpdateLight multiplies by it. By default the light
            // sits at (10,10,10) aimed at the origin, with power 2 and ambient 0.2.
            UpdateLight(new Vector3(10.0f, 10.0f, 10.0f), Vector3.Zero, 2.0f,0.2f);
        }

        public void StartShadowCapture()
        {
            device.SetRenderTarget(0, rendertarget);
            // The shadow target is cleared to the shared background colour before the shadow pass
            // draws.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);
        }

        public void StopShadowCapture()
        {
            device.SetRenderTarget(0, null);
            ShadowMap = (Texture2D)rendertarget.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);
        }

        public void SaveScreenShots(String fname)
        {
            ShadowMap.Save(fname + "_SHADOW.png", ImageFileFormat.Png);
        }

        public void UpdateLight(Vector3 Position, Vector3 LookAt, float Power, float Ambient)
        {
            this.Position = Position;
            this.Power = Power;
            this.Ambient = Ambient;
            // The view uses +Y as up and is combined with the fixed projection each time the light
            // moves.
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }
    }
}
