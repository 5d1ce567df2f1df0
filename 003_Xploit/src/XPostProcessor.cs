/*
 * Captures the depth-intensity pass and the final scene into viewport-sized render targets. It
 * then draws the captured scene to the back buffer through a selectable full-screen technique that
 * also samples the depth-intensity image. XBase.EndDraw calls StartDepthIntensityCapture,
 * StopDepthIntensityCapture, StartScreenCapture and then ApplyShading, in that order. ApplyShading
 * ends the frame by unbinding postScreen. The static constructor reads the shared device and
 * content, so XBase.Initialize must have run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XPostProcessor : SceneBase
    {
        private static Effect PostProcessShader;
        private static RenderTarget2D postScreen;
        private static RenderTarget2D depthScreen;

        private static Texture2D capturedTexture;
        private static Texture2D depthlightMap;

        private static string[] ShadeTechnique;
        private static ShaderType currentShaderType;

        private XPostProcessor()
        {
        }

        static XPostProcessor()
        {
            PostProcessShader = Content.Load<Effect>("XPostProcessShader");
            // Both targets are sized from the viewport when this class is first used.
            postScreen = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height, 1, device.DisplayMode.Format);
            depthScreen = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height, 1, device.DisplayMode.Format);
            capturedTexture = new Texture2D(device, device.Viewport.Width, device.Viewport.Height);
            depthlightMap = new Texture2D(device, device.Viewport.Width, device.Viewport.Height);
            ShadeTechnique = AllTechniques();

            // These are one-pixel steps in texture coordinates; for an 800-pixel-wide viewport,
            // xScreenX is 0.00125.
            PostProcessShader.Parameters["xScreenX"].SetValue(1.0f / device.Viewport.Width);
            PostProcessShader.Parameters["xScreenY"].SetValue(1.0f / device.Viewport.Height);
            // Starts with the pass-through technique at a scale of 1.
            SetTechnique(ShaderType.None, 1.0f);
        }

        protected internal static void StartDepthIntensityCapture()
        {
            device.SetRenderTarget(0, depthScreen);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);
        }

        protected internal static void StopDepthIntensityCapture()
        {
            device.SetRenderTarget(0, null);
            // The target is unbound before its texture is read, and the back buffer is then
            // cleared so the next pass starts empty.
            depthlightMap = (Texture2D)depthScreen.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);
        }

        protected internal static void StartScreenCapture()
        {
            device.SetRenderTarget(0, postScreen);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);
        }

        protected internal static void ApplyShading()
        {
            device.SetRenderTarget(0, null);
            capturedTexture = (Texture2D)postScreen.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, backgroundColor, 1.0f, 0);

            // Immediate mode sends each sprite to the device as Draw is called, so the sprite is
            // drawn while the pass begun in the loop is active. SaveState restores render states
            // at End.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            PostProcessShader.Parameters["xScreenTexture"].SetValue(capturedTexture);
            PostProcessShader.Parameters["xDITexture"].SetValue(depthlightMap);
            PostProcessShader.Begin();

            foreach (EffectPass pass in PostProcessShader.CurrentTechnique.Passes)
            {
                pass.Begin();
                spriteBatch.Draw(capturedTexture, Vector2.Zero, Color.White);
                pass.End();
            }
            spriteBatch.End();
            PostProcessShader.End();
        }

        /// <summary>
        /// Saves the images from the most recent frame; before any frame has been drawn, they are
        /// the blank textures created at startup.
        /// </summary>
        public static void SaveScreenShots(String fname)
        {
            capturedTexture.Save(fname + "_FINAL.png", ImageFileFormat.Png);
            depthlightMap.Save(fname + "_DEPTHLIGHT.png", ImageFileFormat.Png);
        }

        public static void SetTechnique(ShaderType type, float scaleFactor)
        {
            // ShaderType's numeric value indexes ShadeTechnique, so its values must follow this
            // array's order; scaleFactor is passed to the shader unchanged.
            PostProcessShader.CurrentTechnique = PostProcessShader.Techniques[ShadeTechnique[(int)type]];
            PostProcessShader.Parameters["xScaleFactor"].SetValue(scaleFactor);
            currentShaderType = type;
        }

        public static String GetTechnique()
        {
            // Returns the enum member's name, which XDebug displays.
            return (currentShaderType).ToString();
        }

        protected static String[] AllTechniques()
        {
            String[] techniques =
                {
                     "None",
                     "ToonShaded",
                     "Outlined",
                     "Sketched",
                     "BlackAndWhite",
                     "GreyScale",
                     "Embossed",
                     "Blur",
                     "Drugged",
                     "MRed",
                     "MBlue",
                     "MGreen",
                     "Negative"
                };

            return techniques;
        }
    }
}
