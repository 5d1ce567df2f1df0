/*
 * Runs a four-second demo like the first example, with an XMeshModel and a CornflowerBlue
 * background. LoadContent places the model, moves the camera and light with the short overloads,
 * then calls UpdateModel with no argument before starting two particles by name. Each one gets its
 * position, rotation, scale and a flag at StartEffect instead of at construction. At 3.5 s Update
 * moves the camera and light again with the long overloads and refreshes the model the same way.
 * StepShadersAndFinish steps the techniques and ends the run at 4 s.
 */
using System;
using Microsoft.Xna.Framework;
using Xploit;

namespace XploitExample
{
    /// <summary>
    /// A short game on 002_Xploit: a background colour, a two-mesh XMeshModel, the camera and light
    /// moved with both overloads, two particles, every post-processing technique, the FPS overlay
    /// and screenshots. It exits after four seconds of game time.
    /// </summary>
    public partial class ExampleGame
    {
        XMeshModel model;
        XParticle spark, glow;

        protected override void LoadContent()
        {
            XBase.Initialize(this);
            debug = new XDebug();

            XBase.BackgroundColor = Color.CornflowerBlue;
            Console.WriteLine("BackgroundColor set to CornflowerBlue");

            model = new XMeshModel("twomesh");
            model.UpdateModel(Matrix.CreateTranslation(new Vector3(0, 0, -1)));
            Console.WriteLine("Loaded twomesh as an XMeshModel and placed it at (0, 0, -1)");

            XBase.UpdateCamera(new Vector3(0, 4, 8), Vector3.Zero);
            XBase.UpdateLight(new Vector3(6, 8, 4), Vector3.Zero, 2.5f, 0.3f);
            // UpdateModel is called again with no transform after the camera and light change. It
            // is called the same way after the second change at 3.5 s.
            model.UpdateModel();
            Console.WriteLine("Moved the camera to (0, 4, 8) and the light to (6, 8, 4), and updated the model");

            spark = new XParticle("spark", 1);
            glow = new XParticle("spark", -999);
            spark.StartEffect(new Vector3(1, 2, 0), Matrix.CreateRotationZ(0.1f), Matrix.CreateScale(2, 1, 1), true, 8);
            glow.StartEffect(new Vector3(-1, 2, 0), Matrix.CreateRotationZ(0.05f), Matrix.CreateScale(1, 2, 1), false, 16);
            Console.WriteLine("Started spark (static first, life 1): IsActive {0}; glow (continuous first, life -999): IsActive {1}",
                              spark.IsActive, glow.IsActive);
        }

        protected override void Update(GameTime gameTime)
        {
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            // This runs on the first Update at or after 3.5 s while glow reports active. For
            // example, it runs at 3.5 s, when technique 12 has been selected since 3.0 s. If
            // StopEffect leaves glow inactive, the camera and light move only once.
            if (seconds >= 3.5 && glow.IsActive)
            {
                // These overloads take extra values beyond the short ones: the angle, the near
                // distance and the far distance. The light also gets a value before its angle,
                // here 2 then 0.2.
                XBase.UpdateCamera(new Vector3(0, 6, 10), Vector3.Zero, MathHelper.PiOver2, 0.5f, 100);
                XBase.UpdateLight(new Vector3(-6, 8, 4), Vector3.Zero, 2, 0.2f, MathHelper.PiOver4, 1, 50);
                model.UpdateModel();
                Console.WriteLine("Moved the camera to (0, 6, 10) with a 90 degree view, 0.5 to 100, and the light to (-6, 8, 4) with 45 degrees, 1 to 50; updated the model");
                glow.StopEffect();
                Console.WriteLine("Stopped glow: IsActive {0}; spark: IsActive {1}", glow.IsActive, spark.IsActive);
            }
            StepShadersAndFinish(gameTime, "xploit002");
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
