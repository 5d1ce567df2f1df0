using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Collections.Generic;

namespace Xploit
{
    /// <summary>
    /// Shared state for every engine class. All fields stay null until XBase.Initialize runs, so no
    /// derived class may be used before that.
    /// </summary>
    public class SceneBase
    {
        /// <summary>
        /// Graphics Device for the main application
        /// </summary>
        protected static GraphicsDevice device;

        /// <summary>
        /// Content Manager for accessing the Assets
        /// </summary>
        protected static ContentManager Content;

        /// <summary>
        /// SpriteBatch for Drawing sprites
        /// </summary>
        protected static SpriteBatch spriteBatch;

        /// <summary>
        /// Main Shader for the MeshModels
        /// </summary>
        protected static Effect effect;

        /// <summary>
        /// Shader for all the Particles
        /// </summary>
        protected static Effect particleeffect;

        /// <summary>
        /// Shader for all the SkinnedModels
        /// </summary>
        protected static Effect skinnedeffect;

        /// <summary>
        /// Camera class
        /// </summary>
        protected static XCamera camera;

        /// <summary>
        /// Shadowed Light class
        /// </summary>
        protected static XShadowLight light;

        /// <summary>
        /// List of all the Drawable Models
        /// </summary>
        protected static LinkedList<XModel> drawList;

        /// <summary>
        /// Background colored used by the game
        /// </summary>
        protected static Color backgroundColor;

        /// <summary>
        /// Protected Constructor
        /// </summary>
        protected SceneBase() { }

        /// <summary>
        /// Game object to start the simulation
        /// </summary>
        protected static Game game = null;
    }

    public class XBase : SceneBase
    {
        /// <summary>
        /// Background color used when clearing the screen
        /// </summary>
        public static Color BackgroundColor
        {
            get { return backgroundColor; }
            set { backgroundColor = value; }
        }

        /// <summary>
        /// Shared SpriteBatch
        /// </summary>
        public static SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        protected XBase() { }

        /// <summary>
        /// Initializes the shared resources from the main game object
        /// </summary>
        public static void Initialize(Game ref_gameMain)
        {
            // Only the first call sets up the shared state. Later calls, even with a different
            // Game, are ignored.
            if (game == null)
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
        }

        /// <summary>
        /// Starts a new frame of drawing
        /// </summary>
        public static void BeginDraw()
        {
            // Models must call Draw again after this every frame, or they are not rendered.
            drawList.Clear();
        }

        /// <summary>
        /// Renders all the queued models and particles
        /// </summary>
        public static void EndDraw(GameTime gameTime)
        {
            // The pass order is fixed. The shadow pass runs first. The depth/intensity pass runs
            // next, and ApplyShading reads its texture. The final pass renders into the screen
            // target that ApplyShading then draws to the back buffer.
            light.StartShadowCapture();
            foreach (XModel model in drawList)
                model.DrawModel(DrawTechnique.ShadowMap);
            light.StopShadowCapture();

            XPostProcessor.StartDepthIntensityCapture();
            foreach (XModel model in drawList)
                model.DrawModel(DrawTechnique.DepthIntensity);
            // DrawParticles also advances each particle's timer and continuous animation. It is
            // called in both the depth and final passes, and no time passes in the depth pass, so
            // particles advance once per EndDraw.
            XParticle.DrawParticles(new GameTime());
            XPostProcessor.StopDepthIntensityCapture();

            XPostProcessor.StartScreenCapture();
            foreach (XModel model in drawList)
                model.DrawModel(DrawTechnique.Final);
            XParticle.DrawParticles(gameTime);
            XPostProcessor.ApplyShading();
        }

        public static void UpdateCamera(Vector3 Pos, Vector3 LookAt)
        {
            camera.UpdateCamera(Pos, LookAt);
        }

        public static void UpdateLight(Vector3 Pos, Vector3 LookAt, float power, float ambient)
        {
            light.UpdateLight(Pos, LookAt, power, ambient);
        }
    }
}
