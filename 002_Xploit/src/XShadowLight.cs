/*
 * A light that stores position, power, ambient and a view-projection, and renders the scene from
 * its view into a render target. StartShadowCapture binds and clears the target, the caller draws,
 * and StopShadowCapture unbinds it and copies the result to ShadowMap, which
 * XMeshModel.UpdateModel passes to its effects. Shape is loaded by asset name and handed to
 * effects as their light shape texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    public class XShadowLight : GameContext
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
            get
            {
                return ViewProjection;
            }
        }
        
        private XShadowLight()
        {
        }

        public XShadowLight(Game game, string shape)
        {
            // A half-pi field of view, wider than the camera's quarter-pi, with near 1 and far
            // 200.
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, game.GraphicsDevice.Viewport.AspectRatio, 1, 200);

            Shape = game.Content.Load<Texture2D>(shape);

            // A blank viewport-sized texture, so effects built before the first capture still have
            // a shadow map to bind.
            ShadowMap = new Texture2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height);
            rendertarget = new RenderTarget2D(game.GraphicsDevice, game.GraphicsDevice.Viewport.Width, game.GraphicsDevice.Viewport.Height, 1, game.GraphicsDevice.DisplayMode.Format);

            UpdateLight(new Vector3(10, 10, 10), Vector3.Zero, 2.0f, 0.2f);
        }

        public void StartShadowCapture()
        {
            device.SetRenderTarget(0, rendertarget);
            // Depth clears to 1, the farthest value, so any drawn surface passes the depth test.
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1, 0);
        }

        public void StopShadowCapture()
        {
            device.SetRenderTarget(0, null);
            // The target is unbound before its texture is read, so ShadowMap holds what was drawn
            // since StartShadowCapture.
            ShadowMap = rendertarget.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1, 0); // No Clue why it works...
        }

        public void SaveScreenShots(String fname)
        {
            // Example: fname "shot" writes shot_SHADOW.png.
            ShadowMap.Save(fname + "_SHADOW.png", ImageFileFormat.Png);
        }

        public void UpdateLight(Vector3 Position, Vector3 LookAt, float Power, float Ambient)
        {
            this.Position = Position;
            this.Power = Power;
            this.Ambient = Ambient;
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }

        public void UpdateLight(Vector3 Position, Vector3 LookAt, float Power, float Ambient, float FOV, float near, float far)
        {
            this.Position = Position;
            this.Power = Power;
            this.Ambient = Ambient;
            // Unlike the constructor, this reads the aspect ratio from the shared device at call
            // time; the four-argument overload keeps the previous projection.
            Projection = Matrix.CreatePerspectiveFieldOfView(FOV, device.Viewport.AspectRatio, near, far);
            ViewProjection = Matrix.CreateLookAt(Position, LookAt, new Vector3(0, 1, 0)) * Projection;
        }
    }
}
