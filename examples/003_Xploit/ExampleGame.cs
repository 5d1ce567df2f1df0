/*
 * Runs a four-second demo with two XMeshModels, the second built from the first, and two
 * XSkinnedModels, the second built from the first. The copy plays clip 1 from the start. Each
 * Update advances both skinned models under fixed translations, switches the original to the clip
 * named Wave at 2 s, stops glow at 3.5 s, and then steps the post-processing techniques until the
 * exit at 4 s. Draw renders all four models between BeginDraw and EndDraw. After that it draws a
 * sprite of the texture the spark particle uses, then the FPS overlay.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xploit;

namespace XploitExample
{
    /// <summary>
    /// A short game on 003_Xploit: a two-mesh XMeshModel and a second one sharing it, an animated
    /// XSkinnedModel and its copy, two particles, every post-processing technique, a sprite through
    /// XBase.SpriteBatch, the FPS overlay and screenshots. It exits after four seconds of game time.
    /// </summary>
    public partial class ExampleGame
    {
        XMeshModel model, sharedModel;
        XSkinnedModel skinned, skinnedCopy;
        XParticle spark, glow;
        Texture2D sparkTexture;
        bool waving;

        protected override void LoadContent()
        {
            XBase.Initialize(this);
            debug = new XDebug();

            XBase.BackgroundColor = Color.CornflowerBlue;
            Console.WriteLine("BackgroundColor set to CornflowerBlue");

            model = new XMeshModel("twomesh");
            model.UpdateModel(Matrix.CreateTranslation(new Vector3(-2, 0, 0)));
            // The second model is built from the first through ref, then given its own
            // translation. The two sit 4 units apart along x.
            sharedModel = new XMeshModel(ref model);
            sharedModel.UpdateModel(Matrix.CreateTranslation(new Vector3(2, 0, 0)));
            Console.WriteLine("Loaded twomesh as an XMeshModel at (-2, 0, 0) and shared it with a second one at (2, 0, 0)");

            skinned = new XSkinnedModel("skinned");
            skinnedCopy = new XSkinnedModel(ref skinned);
            Console.WriteLine("Loaded skinned as an XSkinnedModel and copied it: {0} clips: {1}",
                              skinned.GetAnimationCount(), string.Join(", ", skinned.GetAnimationsStrings()));
            // Index 1 needs the skinned asset to have at least two clips. The name printed comes
            // from the original's list, which the copy was built from.
            skinnedCopy.StartAnimation(1);
            Console.WriteLine("The copy plays clip 1, {0}", skinned.GetAnimationsStrings()[1]);

            // Only InvalidOperationException is caught here. Any other exception from loading box
            // ends LoadContent, and with it the run.
            try
            {
                new XSkinnedModel("box");
            }
            catch (InvalidOperationException e)
            {
                Console.WriteLine("Loading box as an XSkinnedModel throws: {0}", e.Message);
            }

            sparkTexture = Content.Load<Texture2D>("spark");
            spark = new XParticle(sparkTexture, 1);
            glow = new XParticle("spark", -999);
            spark.StartEffect(new Vector3(1, 2, 0), Matrix.CreateRotationZ(0.1f), Matrix.CreateScale(2, 1, 1), true, 8);
            glow.StartEffect(new Vector3(-1, 2, 0), Matrix.CreateRotationZ(0.05f), Matrix.CreateScale(1, 2, 1), false, 16);
            Console.WriteLine("Started spark (static first, life 1): IsActive {0}; glow (continuous first, life -999): IsActive {1}",
                              spark.IsActive, glow.IsActive);
        }

        protected override void Update(GameTime gameTime)
        {
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            // Both skinned models advance every frame before the Wave check. So on the frame at 2
            // s the switch comes after this frame's update, and the model is first updated under
            // Wave on the next call.
            skinned.UpdateModel(gameTime, Matrix.CreateTranslation(new Vector3(0, 0, -3)));
            skinnedCopy.UpdateModel(gameTime, Matrix.CreateTranslation(new Vector3(0, 0, 3)));

            // The waving flag makes the switch happen once, on the first Update at or after 2 s.
            // It does not repeat on every later frame.
            if (seconds >= 2 && !waving)
            {
                waving = true;
                skinned.StartAnimation("Wave");
                Console.WriteLine("The skinned model switched to the clip named Wave");
            }
            if (seconds >= 3.5 && glow.IsActive)
            {
                glow.StopEffect();
                Console.WriteLine("Stopped glow: IsActive {0}; spark: IsActive {1}", glow.IsActive, spark.IsActive);
            }
            StepShadersAndFinish(gameTime, "xploit003");
        }

        protected override void Draw(GameTime gameTime)
        {
            XBase.BeginDraw();
            model.Draw();
            sharedModel.Draw();
            skinned.Draw();
            skinnedCopy.Draw();
            XBase.EndDraw(gameTime);

            // The sprite is drawn after EndDraw and before the FPS overlay. With the default 800
            // by 600 back buffer, its top-left corner at (760, 560) sits 40 pixels in from the
            // right and bottom edges.
            XBase.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            XBase.SpriteBatch.Draw(sparkTexture, new Vector2(760, 560), Color.White);
            XBase.SpriteBatch.End();
            debug.ShowFPS(gameTime);
        }
    }
}
