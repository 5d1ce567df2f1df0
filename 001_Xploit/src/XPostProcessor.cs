using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    /// <summary>
    /// Post Processor Leve 1 :
    /// UV is not enabled, only top hand corner of each texture 
    /// is processed for current PostProcessing. Not suitable
    /// for games with menus at top-left hand corner, such as 
    /// racing games... 
    /// </summary>
    public class XPostProcessor : X
    {
        /*
         * Shader that does Post Processing
         */
        private static Effect PostProcessShader;

        /*
         * Capture 1 - Final output rendertarget
         */
        private static RenderTarget2D postScreen;

        /*
         * Capture 2 - ShadowShader Rendertarget 
         */
        private static RenderTarget2D depthScreen;

        /* 
         * Texture obtained from Capture 1
         */
        private static Texture2D capturedTexture;

        /*
         * Texture obtained from Capture 2
         */
        private static Texture2D depthlightMap;

        /*
         * List of different shading techinques supported
         */
        private static string[] ShadeTechnique;
        /// <summary>
        /// Used only for the overlay name. Its enum name can differ from the technique name, for
        /// example Blurred versus "Blur".
        /// </summary>
        private static ShaderType currentShaderType;

        /*
         * This is a Static Class, no need to create objects
         */
        private XPostProcessor() {}

        /// <summary>
        /// Runs on first use of the class, so XBase.Initialize must already have set device and
        /// Content. The targets and textures take the viewport size at that moment.
        /// </summary>
        static XPostProcessor()
        {
            /*
             * XPostProcessor Loading Content 
             * For different shaders Effect 
             */
            PostProcessShader = Content.Load<Effect>("XPostProcessShader");

            /*
             * Initialize Capture 1 and Capture 2
             */
            postScreen = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height,
                                            1, device.DisplayMode.Format);
            // Same size and format as postScreen, so both captures line up pixel for pixel.
            depthScreen = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height,
                                            1, device.DisplayMode.Format);

            /*
             * Initilaize Captured and Depth textures
             */
            capturedTexture = new Texture2D(device, device.Viewport.Width, device.Viewport.Height);
            depthlightMap = new Texture2D(device, device.Viewport.Width, device.Viewport.Height);

            /*
             * It's easier to interpret them as string
             */
            ShadeTechnique = AllTechniques();
            
            /* 
             * It's better to keep XScreenSize and EffectShaderSettings 
             * and Techniques in different methods for easier debug.
             */
            PostProcessShader.Parameters["xScreenX"].SetValue(1.0f / device.Viewport.Width);
            // One-texel step in texture coordinates. At 800 by 600 these are 0.00125 and about
            // 0.00167.
            PostProcessShader.Parameters["xScreenY"].SetValue(1.0f / device.Viewport.Height);

            /*
             * Default shadertype is None
             */
            SetTechnique(ShaderType.None, 1.0f);
        }

        /// <summary>
        /// <para> StartDepthIntensityCapture </para> 
        /// <para> 1. sets the device target to depthScreen </para> 
        /// <para> 2. Clears device's target to black</para>
        /// </summary>
        protected internal static void StartDepthIntensityCapture()
        {
            // Pixels that no model or particle covers stay black in depthlightMap.
            device.SetRenderTarget(0, depthScreen);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
        }

        /// <summary>
        /// <para> StopDepthIntensityCapture </para>
        /// <para> Gets Texture2D from depthScreen </para>
        /// <para> RESETS rendertarget to default </para>
        /// </summary>
        protected internal static void StopDepthIntensityCapture()
        {
            // The target has to be unbound from slot 0 before GetTexture can read it. The
            // following Clear then acts on the back buffer.
            device.SetRenderTarget(0, null);
            depthlightMap = depthScreen.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
        }

        /// <summary>
        /// <para> StartScreenCapture </para>
        /// <para> 1. Sets device's target to postScreen </para>
        /// <para> 2. Clears device's target to Black</para>
        /// </summary>
        protected internal static void StartScreenCapture()
        {
            // Started here but ended inside ApplyShading, which unbinds it.
            device.SetRenderTarget(0, postScreen);
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1f, 0);
        }

        /// <summary>
        /// <para> Apply the Post Processing effect </para>
        /// <para> 1. RESET Rendertarget to default </para>
        /// <para> 2. Capture captured screen in a Texture2D </para>
        /// <para> 3. Pass depthlightmap and capturedscreen in the shader </para>
        /// <see cref="XModel.DrawModel"/>
        /// </summary>
        protected internal static void ApplyShading()
        {
            // Unbinding ends the capture begun in StartScreenCapture and returns drawing to the
            // back buffer.
            device.SetRenderTarget(0, null);
            capturedTexture = postScreen.GetTexture();
            device.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            /*
             * SpriteBatch to draw only one texture on COMPLETE screen    
             */
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            /*
             * Current PostProcess, passing texture and depthlightmap
             */
            PostProcessShader.Parameters["xScreenTexture"].SetValue(capturedTexture);
            // Both textures are set before Begin, so the passes see this frame's captures.
            PostProcessShader.Parameters["xDITexture"].SetValue(depthlightMap);

            PostProcessShader.Begin();
            foreach (EffectPass pass in PostProcessShader.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Drawn at its own size from the top-left corner. It covers the screen because the
                // texture matches the viewport size.
                spriteBatch.Draw(capturedTexture, Vector2.Zero, Color.White);
                pass.End();
            }

            spriteBatch.End();
            PostProcessShader.End();
        }

        /// <summary>
        /// <para> SaveScreenShots</para>
        /// <para> Saves 
        /// <para> 1. Final image as [Filename]_FINAL.png</para>
        /// <para> 2. Depth and Lighting capture as [Filename]_DEPTHLIGHT.png</para>
        /// </summary>
        /// <param name="fname">Name of the image</param>
        public static void SaveScreenShots(string fname)
        {
            // Both textures come from the last completed frame. Calling this before any EndDraw
            // saves the blank textures made in the static constructor.
            capturedTexture.Save(fname + "_FINAL.png", ImageFileFormat.Png);
            depthlightMap.Save(fname + "_DEPTHLIGHT.png", ImageFileFormat.Png);
        }

        /// <summary>
        /// <para> SetTechnique </para>
        /// <para> Sets the current sharder type and its scalefactor to given params</para>
        /// </summary>
        /// <param name="type"></param>
        /// <param name="scaleFactor"></param>
        public static void SetTechnique(ShaderType type, float scaleFactor)
        {
            // The enum value indexes ShadeTechnique, so a value outside 0 to 12 throws
            // IndexOutOfRangeException.
            PostProcessShader.CurrentTechnique = PostProcessShader.Techniques[ShadeTechnique[(int)type]];
            PostProcessShader.Parameters["xScaleFactor"].SetValue(scaleFactor);
            currentShaderType = type;
        }

        /// <summary>
        /// <para> GetTechnique</para>
        /// <para> Returns Shader Type </para>
        /// </summary>
        /// <returns></returns>
        public static string GetTechnique()
        {
            // Returns the enum name, not the shader technique name.
            return currentShaderType.ToString();
        }

        /// <summary>
        /// <para> AllTechniques : protected</para>
        /// <para> Returns : List of Technique names</para>
        /// <para> This is an internal function and should not be exposed to user </para>
        /// </summary>
        /// <returns>
        /// <para>ListOfTechniques [protected]</para>
        /// </returns>
        protected static string[] AllTechniques()
        {
            // Order must match ShaderType, and each entry must name a technique in
            // XPostProcessShader.
            string[] list =  { 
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
        return list;
        }
    }
}
