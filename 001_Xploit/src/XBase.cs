using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    public class XBase : X
    {
        protected XBase() { }

        /*
         * Static Game Class Refrence
         */
        public static void Initialize(Game ref_gameMain)
        {
            // Must run before any XModel, XParticle, XPostProcessor or XDebug use, since they read
            // these static fields. device and Content must be set before the loads and
            // constructors below.
            game = ref_gameMain;
            device = game.GraphicsDevice;
            Content = game.Content;

            /*
             * X default loadcontent 
             */
            effect = Content.Load<Effect>("XSceneShader");
            particleeffect = Content.Load<Effect>("XParticleShader");

            /*
             * REF for spritebatch
             */
            spriteBatch = new SpriteBatch(device);

            /* 
             * Temporary Camera + Light Instance
             */
            camera = new XCamera(device);
            light = new XShadowLight(game, "light");

            /*
             * Rendering lists
             */
            refModels = new List<XModel>();
            drawList = new LinkedList<XModel>();

        }

        /// <summary>
        /// Begin Draw Call
        /// </summary>
        public static void BeginDraw()
        {
            // Requests from the previous frame are discarded, so models must call Draw again every
            // frame.
            drawList.Clear();
        }

        /// <summary>
        /// <para> End Draw , begining of visual processing</para>
        /// <para> Updates and captures various number of events 
        /// and intensity values associated with each of the models 
        /// which are requested for various different kind of effects.
        /// </para>
        /// <para> 
        /// <para> 1. Depth and lighting are calculated before basic scene is 
        /// rendered. Finaly visual output is calculated using the same.
        /// </para>
        /// <para> 2. Processing time is proportional to depth complexity  of the scene.</para>
        /// <para> 3. Lighting equation used EXCEPT for Ambient Light is taken from 
        /// Microsoft default shadow mapping code. </para>
        /// </para>
        /// </summary>
        /// <see cref="XModel.DrawModel"/>
        public static void EndDraw(GameTime gameTime)
        {
            /*
             * 1. Capture Shadow Information from light in surface DEPTH_INTENSITY
             */
            light.StartShadowCapture();

                // Runs first and renders into the light's own target, leaving the screen
                // untouched.
                foreach (XModel model in drawList)
                    model.DrawModel(DrawTechnique.ShadowMap);

            light.StopShadowCapture();


            /* 
             * 2. Capture Depth and Intensity information from camera
             */
            XPostProcessor.StartDepthIntensityCapture();

                foreach (XModel model in drawList)
                    model.DrawModel(DrawTechnique.DepthIntensity);

                // Particles are drawn in this pass and again in the final one. Here no time passes,
                // so each particle's age and continuous animation advance once per EndDraw.
                XParticle.DrawParticles(new GameTime());

            XPostProcessor.StopDepthIntensityCapture();


            /* 
             * 3.Process and store basic scene 
             */
            XPostProcessor.StartScreenCapture();

                // postScreen stays bound until ApplyShading unbinds it.
                foreach (XModel model in drawList)
                    model.DrawModel(DrawTechnique.Final);

                XParticle.DrawParticles(gameTime);

            /*
             * 4.Apply final shading pass 
             */
            XPostProcessor.ApplyShading();
        }

        /// <summary>
        /// <para> UpdateCamera</para>
        /// Updates Camera 
        /// </summary>
        /// <param name="Pos"></param>
        /// <param name="LookAt"></param>
        public static void UpdateCamera(Vector3 Pos, Vector3 LookAt)
        {
            camera.UpdateCamera(Pos, LookAt);
            // Pushes the new view to every model ever created, not only to this frame's drawList.
            UpdateLists();
        }

        /// <summary>
        /// <para> UpdateLight </para>
        /// </summary>
        /// <param name="Pos"></param>
        /// <param name="LookAt"></param>
        /// <param name="power"></param>
        /// <param name="ambient"></param>
        public static void UpdateLight(Vector3 Pos, Vector3 LookAt, float power, float ambient)
        {
            light.UpdateLight(Pos, LookAt, power, ambient);
            UpdateLists();
        }

        /// <summary>
        /// <para> UpdateLists</para>
        /// </summary>
        private static void UpdateLists()
        {
            foreach (XModel model in refModels)
                model.UpdateModel();
        }
    }
}
