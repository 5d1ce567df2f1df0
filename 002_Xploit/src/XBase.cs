/*
 * Static entry points drive the engine. Initialize fills the shared fields once. Each frame,
 * BeginDraw empties the draw list, models queue themselves through XModel.Draw, and EndDraw
 * renders that queue three times: into the light's shadow target, into the post-processor's
 * depth-intensity capture, and into the screen capture before shading. Camera and light updates go
 * straight to the shared objects.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    // XBase is the main object that needs to use at the beginning of a game.
    // This consists of all static variables.
    // This is done to reduce the routines and variables that need to be passed in game loop.
    // And all the calculations are done here and other classes only passsed on their references.

    public class XBase : GameContext
    {
        /// <summary>
        /// Writes the shared clear color, which the shadow capture uses on the next EndDraw.
        /// </summary>
        public static Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }
        protected XBase()
        {
        }

        /// <summary>
        /// Must run before any other engine type is used: XParticle's static constructor reads
        /// particleeffect, and XMeshModel and XDebug load through Content.
        /// </summary>
        public static void Initialize(Game ref_gameMain)
        {
            game = ref_gameMain;
            device = ref_gameMain.GraphicsDevice;
            Content = ref_gameMain.Content;
            
            effect = Content.Load<Effect>("XSceneShader");
            particleeffect = Content.Load<Effect>("XParticleShader");
            skinnedeffect = Content.Load<Effect>("XSkinnedShader");
            
            spriteBatch = new SpriteBatch(device);
            camera = new XCamera(device);
            light = new XShadowLight(game, "light");
            drawList = new LinkedList<XModel>();

            backgroundColor = Color.Black;
        }

        public static void BeginDraw()
        {
            // Without this, models queued in earlier frames would be drawn again.
            drawList.Clear();
        }

        public static void EndDraw(GameTime gameTime)
        {
            light.StartShadowCapture();
            foreach (XModel currentModel in drawList)
            {
                currentModel.DrawModel(DrawTechnique.ShadowMap);
            }
            light.StopShadowCapture();
            XPostProcessor.StartDepthIntensityCapture();
                foreach (XModel currentModel in drawList)
                {
                    currentModel.DrawModel(DrawTechnique.DepthIntensity);
                }
                // A new GameTime has zero elapsed time, so this pass draws particles without
                // advancing their clocks or animation; only the later call with gameTime moves
                // them, once per frame.
                XParticle.DrawParticles(new GameTime());
            XPostProcessor.StopDepthIntensityCapture();
            XPostProcessor.StartScreenCapture();
                foreach (XModel currentModel in drawList)
                {
                    currentModel.DrawModel(DrawTechnique.Final);
                }
                XParticle.DrawParticles(gameTime);
            XPostProcessor.ApplyShading();
        }

        public static void UpdateCamera(Vector3 Pos, Vector3 LookAt)
        {
            camera.UpdateCamera(Pos, LookAt);
        }

        public static void UpdateCamera(Vector3 Pos, Vector3 LookAt, float FOV, float near, float far)
        {
            // Also replaces the camera's projection, which stays in use for later calls to the
            // shorter overload.
            camera.UpdateCamera(Pos, LookAt, FOV, near, far);
        }

        public static void UpdateLight(Vector3 Pos, Vector3 LookAt, float power, float ambient)
        {
            light.UpdateLight(Pos, LookAt, power, ambient);
        }

        public static void UpdateLight(Vector3 Pos, Vector3 LookAt, float power, float ambient, float FOV, float near, float far)
        {
            light.UpdateLight(Pos, LookAt, power, ambient, FOV, near, far);
        }
    }
}
