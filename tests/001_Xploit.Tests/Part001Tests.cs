/*
 * Tests the game library through the one shared TestGame, whose static state carries over from
 * test to test, so each test sets what it relies on (a technique, a world) before drawing or
 * checking. Results are read back from the effects of content-loaded models. That works because
 * the ContentManager hands out its cached instance, so game.Effects sees the same effect objects
 * that XModel and XBase write to. XParticle and XDebug are checked the same way, through the
 * particle shader's xWorld and the saved screenshot files.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;
using Xunit;

namespace Xploit.Tests
{
    public partial class TestGame
    {
        /// <summary>
        /// Makes the shared game's model, which LoadContent builds from "twomesh", a plain XModel
        /// in these tests.
        /// </summary>
        private static partial XModel LoadModel(string asset) { return new XModel(asset); }
    }

    public class FrameTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void AGameThatInitializesInLoadContentDrawsTheModelsQueuedForEachFrame()
        {
            // Forcing ShadowMap first lets the two frames be told apart. A frame with nothing
            // queued is expected to leave the technique alone, while a frame with the model drawn
            // should end on ShadowedScene.
            foreach (Effect effect in game.Effects("twomesh"))
                effect.CurrentTechnique = effect.Techniques["ShadowMap"];

            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0));
            Assert.All(game.Effects("twomesh"), effect => Assert.Equal("ShadowMap", effect.CurrentTechnique.Name));

            XBase.BeginDraw();
            game.Model.Draw();
            XBase.EndDraw(TestGame.Elapsed(0));
            Assert.All(game.Effects("twomesh"), effect => Assert.Equal("ShadowedScene", effect.CurrentTechnique.Name));
        }
    }

    public class ModelTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void UpdateModelSetsEachMeshsBoneTimesWorldAndTheCameraOnEachPartsOwnCloneWithItsTexture()
        {
            // Content returns its cached Model, so these are the meshes and effects game.Model
            // writes to. bones receives each bone's absolute transform, child times parent.
            Model model = game.Content.Load<Model>("twomesh");
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
            // With world a shift of 3 along X, a mesh under an identity bone should get xWorld
            // equal to that shift, and xWorldViewProjection equal to it times the stored
            // xViewProjection.
            Matrix world = Matrix.CreateTranslation(new Vector3(3, 0, 0));

            game.Model.UpdateModel(world);

            foreach (ModelMesh mesh in model.Meshes)
                foreach (EffectParameterCollection parameters in mesh.Effects.Select(effect => effect.Parameters))
                {
                    Assert.Equal(bones[mesh.ParentBone.Index] * world, parameters["xWorld"].GetValueMatrix());
                    Assert.Equal(bones[mesh.ParentBone.Index] * world * parameters["xViewProjection"].GetValueMatrix(),
                                 parameters["xWorldViewProjection"].GetValueMatrix());
                    Assert.Same(game.Content.Load<Texture2D>("light"), parameters["xLightShapeTexture"].GetValueTexture2D());
                }
            Effect[] effects = game.Effects("twomesh").ToArray();
            Texture2D checker = game.Content.Load<Texture2D>("checker");
            // Distinct effect objects, none of them the loaded XSceneShader, show that each part
            // got its own clone.
            Assert.NotSame(effects[0], effects[1]);
            Assert.NotSame(game.Content.Load<Effect>("XSceneShader"), effects[0]);
            Assert.Equal(new[] { checker, checker, null }, effects.Select(effect => effect.Parameters["xTexture"].GetValueTexture2D()));
            Assert.Equal(new[] { false, false, true }, effects.Select(effect => effect.Parameters["xSolidBrown"].GetValueBoolean()));
        }

        [Fact]
        public void UpdateCameraAndUpdateLightReachEveryModelMadeSoFarAtEachMeshsWorld()
        {
            // Made before the camera and light updates and never updated itself, this box shows
            // that those XBase calls reach every model constructed so far.
            new XModel("box");
            Vector3 eye = new Vector3(1, 7, 9), lamp = new Vector3(-4, 6, 2);
            XCamera camera = new XCamera(game.GraphicsDevice);
            camera.UpdateCamera(eye, Vector3.Zero);
            Matrix world = Matrix.CreateTranslation(new Vector3(3, 0, 0));
            game.Model.UpdateModel(world);

            Effect[] effects = game.Effects("twomesh").Concat(game.Effects("box")).ToArray();

            XBase.UpdateCamera(eye, Vector3.Zero);
            Assert.All(effects, effect =>
            {
                Assert.Equal(camera.viewProjection, effect.Parameters["xViewProjection"].GetValueMatrix());
                Assert.Equal(eye, effect.Parameters["xCameraPos"].GetValueVector3());
            });
            // UpdateModel ran before the camera moved, so world times the new viewProjection shows
            // that the camera update recombines each mesh's stored world.
            Assert.Equal(world * camera.viewProjection, effects[0].Parameters["xWorldViewProjection"].GetValueMatrix());

            XBase.UpdateLight(lamp, Vector3.Zero, 3, 0.5f);
            Assert.All(effects, effect =>
            {
                Assert.Equal(lamp, effect.Parameters["xLightPos"].GetValueVector3());
                Assert.Equal(3, effect.Parameters["xLightPower"].GetValueSingle());
                Assert.Equal(0.5f, effect.Parameters["xAmbient"].GetValueSingle());
            });
        }
    }

    public class ParticleTests
    {
        private readonly TestGame game = TestGame.Instance;
        /// <summary>
        /// A zero scale never comes from the particles these tests start, so finding it in xWorld
        /// after a draw means nothing was drawn.
        /// </summary>
        private static readonly Matrix NotDrawn = Matrix.CreateScale(0, 0, 0);

        /// <summary>Draws the started particles, and tells where the last one drawn was, or NotDrawn.</summary>
        private Matrix DrawParticles(double seconds)
        {
            // The shader's xWorld keeps the last value set, so reading it after a draw gives the
            // world of the last particle drawn.
            EffectParameter world = game.Content.Load<Effect>("XParticleShader").Parameters["xWorld"];
            world.SetValue(NotDrawn);
            XParticle.DrawParticles(TestGame.Elapsed(seconds));
            return world.GetValueMatrix();
        }

        [Fact]
        public void AParticleAdvancesOnceAFrameIsDroppedOnceItsLifeIsReachedAndOneOfLifeMinus999StaysUntilStopped()
        {
            EffectParameter world = game.Content.Load<Effect>("XParticleShader").Parameters["xWorld"];
            // The first matrix is applied once a frame. From (1,2,3), one 0.5 s frame moves the
            // particle by (1,0,0) to (2,2,3), and a second 0.5 s frame reaches its life of 1 and
            // drops it.
            XParticle brief = new XParticle("spark", Matrix.CreateTranslation(new Vector3(1, 0, 0)), Matrix.Identity, 1);
            brief.StartEffect(new Vector3(1, 2, 3), 4);
            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0.5));
            Assert.Equal(Matrix.CreateTranslation(new Vector3(2, 2, 3)), world.GetValueMatrix());
            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0.5));
            Assert.Equal(NotDrawn, DrawParticles(0));

            // A life of -999 never runs out: even after 10000 s the particle still draws at
            // (1,2,3), unmoved by its identity step.
            XParticle lasting = new XParticle(game.Content.Load<Texture2D>("spark"), Matrix.Identity, Matrix.Identity, -999);
            lasting.StartEffect(new Vector3(1, 2, 3), 4);
            DrawParticles(10000);
            Assert.Equal(Matrix.CreateTranslation(new Vector3(1, 2, 3)), DrawParticles(0));
            Assert.True(lasting.IsActive);

            lasting.StopEffect();
            Assert.False(lasting.IsActive);
            Assert.Equal(NotDrawn, DrawParticles(0));
        }

        [Fact]
        public void StartEffectOnARunningParticleChangesNothing()
        {
            Matrix spin = Matrix.CreateRotationZ(0.5f), stretch = Matrix.CreateScale(2, 1, 1);
            XParticle particle = new XParticle("spark", spin, stretch, -999);
            particle.StartEffect(new Vector3(1, 0, 0), 4);
            // Ignored while the particle runs, so it stays at (1,0,0) rather than jumping to
            // (5,5,5).
            particle.StartEffect(new Vector3(5, 5, 5), 4);

            Matrix drawn = DrawParticles(0);
            particle.StopEffect();

            // After one frame the particle is stretched, turned once by its step and then placed,
            // in row-vector order.
            Assert.Equal(stretch * spin * Matrix.CreateTranslation(new Vector3(1, 0, 0)), drawn);
        }
    }

    public class DebugTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void SaveScreenShotsAfterAFrameWritesTheThreeClearedCapturesAndASecondXDebugThrows()
        {
            string name = Path.Combine(Path.GetTempPath(), "xploit001-" + Guid.NewGuid());

            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0));
            game.Debug.SaveScreenShots(name);

            foreach (string capture in new[] { "_FINAL.png", "_DEPTHLIGHT.png", "_SHADOW.png" })
            {
                byte[] pixels = ImageResult.FromMemory(File.ReadAllBytes(name + capture), ColorComponents.RedGreenBlueAlpha).Data;
                // In RGBA data every fourth byte from index 3 is alpha, so this expects every
                // pixel to be fully opaque.
                Assert.Equal(new byte[] { 255 }, pixels.Where((value, index) => index % 4 == 3).Distinct());
                File.Delete(name + capture);
            }
            // LoadContent already made one XDebug. xUnit's Throws wants exactly Exception, not a
            // subclass.
            Assert.Throws<Exception>(() => new XDebug());
        }
    }
}
