/*
 * Holds a light's position, power, ambient level and view-projection, together with the render
 * target its shadow map is drawn into. XBase brackets the shadow pass with StartShadowCapture and
 * StopShadowCapture. StopShadowCapture replaces ShadowMap with the rendered texture, which XModel
 * then passes to its effects. UpdateLight rebuilds the matrix whenever the light moves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    /// <summary>
    /// <para>
    /// Light 
    ///         +
    /// Shadow Map 
    ///         +
    /// Parameters for Lighting Equation </para>
    /// </summary>
    public class XShadowLight : X
    {
        private Matrix ViewProjection;
        private Matrix Projection;
        
        /* Texture to hold shape */
        public Texture2D Shape;

        /* Texture to store shadow map */
        public Texture2D ShadowMap;
        
        /* Render target to create shadow map */
        public RenderTarget2D rendertarget;

        /* Various client methods */
        public Matrix viewProjection { get { return ViewProjection; } }
        public Vector3 Position;
        public float Power;
        public float Ambient;
        
        private XShadowLight() { }
        public XShadowLight(Game game, String shape)
        {
            // The field of view is 90 degrees, twice the camera's, so the shadow map covers a
            // wider area from the light.
            Projection = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver2,
                game.GraphicsDevice.Viewport.AspectRatio, 1, 200);

            Shape = game.Content.Load<Texture2D>(shape);

            // This first ShadowMap is only a blank placeholder of screen size until the first
            // StopShadowCapture replaces it.
            ShadowMap = new Texture2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width,
                                       game.GraphicsDevice.Viewport.Height);

            rendertarget = new RenderTarget2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width, 
                                              game.GraphicsDevice.Viewport.Height, 1, 
                                              game.GraphicsDevice.DisplayMode.Format);

            // The light starts at (10, 10, 10) aimed at the origin, with power 2 and ambient 0.2.
            UpdateLight(new Vector3(10, 10, 10), Vector3.Zero, 2.0f, 0.2f);
        }

        public void StartShadowCapture()
        {
            
            // Every draw call made until StopShadowCapture lands in this target, so each call here
            // must be paired with a stop.
            device.SetRenderTarget(0, rendertarget);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
        }

        public void StopShadowCapture()
        {
            device.SetRenderTarget(0, null);
            // The target is unbound on the line above before its texture is read here.
            ShadowMap = rendertarget.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
        }

        public void SaveScreenShots(String fname)
        {
            ShadowMap.Save(fname + "_SHADOW.png" , ImageFileFormat.Png);
        }


        public void UpdateLight(Vector3 Position, Vector3 LookAt, float Power, float Ambient)
        {
            this.Position = Position;
            this.Power = Power;
            this.Ambient = Ambient;
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }
    }
}
