/*
 * Runs a four-second demo. LoadContent sets up the library, places the model, moves the camera and
 * light, and starts two particles, printing whether each reports active. Each Update may stop
 * glow, then hands the clock to StepShadersAndFinish, which picks a post-processing technique
 * every quarter second and ends the run. Draw renders the model between BeginDraw and EndDraw,
 * then the FPS overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xploit;

namespace XploitExample
{
    /// <summary>
    /// A short game on 001_Xploit: a two-mesh model, a moved camera and light, two particles, every
    /// post-processing technique, the FPS overlay and screenshots. It exits after four seconds of
    /// game time.
    /// </summary>
    public partial class ExampleGame
    {
        XModel model;
        XParticle spark, glow;

        protected override void LoadContent()
        {
            XBase.Initialize(this);
            debug = new XDebug();

            model = new XModel("twomesh");
            model.UpdateModel(Matrix.CreateTranslation(new Vector3(0, 0, -1)));
            Console.WriteLine("Loaded twomesh as an XModel and placed it at (0, 0, -1)");

            XBase.UpdateCamera(new Vector3(0, 4, 8), Vector3.Zero);
            XBase.UpdateLight(new Vector3(6, 8, 4), Vector3.Zero, 2.5f, 0.3f);
            Console.WriteLine("Moved the camera to (0, 4, 8) and the light to (6, 8, 4)");

            // The spark is made from an asset name. The glow is made from a Texture2D loaded
            // through Content.
            spark = new XParticle("spark", Matrix.CreateRotationZ(0.1f), Matrix.CreateScale(2, 1, 1), 1);
            glow = new XParticle(Content.Load<Texture2D>("spark"), Matrix.Identity, Matrix.Identity, -999);
            spark.StartEffect(new Vector3(1, 2, 0), 8);
            glow.StartEffect(new Vector3(-1, 2, 0), 16);
            Console.WriteLine("Started spark (asset \"spark\", life 1): IsActive {0}; glow (a Texture2D, life -999): IsActive {1}",
                              spark.IsActive, glow.IsActive);
        }

        protected override void Update(GameTime gameTime)
        {
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            // StepShadersAndFinish reaches technique 12 at 3.0 s, because (int)(3.0 * 4) is 12,
            // and changes no more once the index would be 13. So glow stops under that last
            // technique, and the game exits at 4 s. The IsActive test keeps the block from running
            // again once glow reports inactive.
            if (seconds >= 3.5 && glow.IsActive)
            {
                glow.StopEffect();
                Console.WriteLine("Stopped glow: IsActive {0}; spark: IsActive {1}", glow.IsActive, spark.IsActive);
            }
            StepShadersAndFinish(gameTime, "xploit001");
        }

        protected override void Draw(GameTime gameTime)
        {
            XBase.BeginDraw();
            model.Draw();
            XBase.EndDraw(gameTime);
            debug.ShowFPS(gameTime);
        }
    }
}
