/*
 * Tests the shared game with an XMeshModel as its model. A drawn frame should restore the
 * ShadowedScene technique. UpdateModel with a world should set each mesh's bone times world while
 * parts keep their textures. The field-of-view camera and light overloads should reach effects
 * only at the model's next UpdateModel. Started particles should draw in start order, each
 * advancing once per draw, with a flag choosing whether the stretch comes before or after the
 * accumulated turns.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Xploit.Tests
{
    public partial class TestGame
    {
        private static partial XModel LoadModel(string asset) { return new XMeshModel(asset); }
    }

    public class FrameTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void AGameThatInitializesInLoadContentDrawsAFrame()
        {
            // Clearing the technique shows that the frame itself selects ShadowedScene, rather
            // than a previous setting surviving.
            foreach (Effect effect in game.Effects("twomesh"))
                effect.CurrentTechnique = null;

            XBase.BeginDraw();
            game.Model.Draw();
            XBase.EndDraw(TestGame.Elapsed(0));

            Assert.All(game.Effects("twomesh"), effect => Assert.Equal("ShadowedScene", effect.CurrentTechnique.Name));
        }
    }

    public class ModelTests
    {
        private readonly TestGame game = TestGame.Instance;
        private readonly XMeshModel model = (XMeshModel)TestGame.Instance.Model;

        [Fact]
        public void UpdateModelWithAWorldSetsEachMeshsBoneTimesWorldOnPartsThatKeepTheirTextures()
        {
            Model loaded = game.Content.Load<Model>("twomesh");
            Matrix[] bones = new Matrix[loaded.Bones.Count];
            loaded.CopyAbsoluteBoneTransformsTo(bones);
            Matrix world = Matrix.CreateTranslation(new Vector3(0, 0, -4));

            model.UpdateModel(world);

            foreach (ModelMesh mesh in loaded.Meshes)
                foreach (EffectParameterCollection parameters in mesh.Effects.Select(effect => effect.Parameters))
                {
                    Assert.Equal(bones[mesh.ParentBone.Index] * world, parameters["xWorld"].GetValueMatrix());
                    Assert.Equal(parameters["xWorld"].GetValueMatrix() * parameters["xViewProjection"].GetValueMatrix(),
                                 parameters["xWorldViewProjection"].GetValueMatrix());
                }
            Texture2D checker = game.Content.Load<Texture2D>("checker");
            Assert.Equal(new[] { checker, checker, null }, game.Effects("twomesh").Select(effect => effect.Parameters["xTexture"].GetValueTexture2D()));
            Assert.Equal(new[] { false, false, true }, game.Effects("twomesh").Select(effect => effect.Parameters["xSolidBrown"].GetValueBoolean()));
        }

        [Fact]
        public void TheFieldOfViewOverloadsReachAModelAtItsNextUpdateModel()
        {
            Vector3 eye = new Vector3(2, 3, 9), lamp = new Vector3(-5, 8, 1);
            // The expected matrices are look-at times perspective, using the same values passed
            // below: field of view 1.2, near 0.5 and far 80 for the camera; 0.7, 2 and 40 for the
            // light.
            float aspect = game.GraphicsDevice.Viewport.AspectRatio;
            Matrix view = Matrix.CreateLookAt(eye, Vector3.Zero, Vector3.UnitY) * Matrix.CreatePerspectiveFieldOfView(1.2f, aspect, 0.5f, 80);
            Matrix lightView = Matrix.CreateLookAt(lamp, Vector3.Zero, Vector3.UnitY) * Matrix.CreatePerspectiveFieldOfView(0.7f, aspect, 2, 40);
            model.UpdateModel(Matrix.Identity);
            // Recorded after an UpdateModel so the next assertion can show that the overloads only
            // store the camera and light, leaving effects untouched.
            Matrix before = game.Effects("twomesh")[0].Parameters["xViewProjection"].GetValueMatrix();

            XBase.UpdateCamera(eye, Vector3.Zero, 1.2f, 0.5f, 80);
            XBase.UpdateLight(lamp, Vector3.Zero, 3, 0.25f, 0.7f, 2, 40);
            Assert.Equal(before, game.Effects("twomesh")[0].Parameters["xViewProjection"].GetValueMatrix());

            // The parameterless overload keeps the world last given (identity, as the final
            // assertion shows) and writes the stored camera and light.
            model.UpdateModel();
            Assert.All(game.Effects("twomesh"), effect =>
            {
                Assert.Equal(view, effect.Parameters["xViewProjection"].GetValueMatrix());
                Assert.Equal(effect.Parameters["xWorld"].GetValueMatrix() * lightView,
                             effect.Parameters["xLightsWorldViewProjection"].GetValueMatrix());
                Assert.Equal(lamp, effect.Parameters["xLightPos"].GetValueVector3());
                Assert.Equal(3, effect.Parameters["xLightPower"].GetValueSingle());
                Assert.Equal(0.25f, effect.Parameters["xAmbient"].GetValueSingle());
                Assert.Equal(eye, effect.Parameters["xCameraPos"].GetValueVector3());
            });
            Assert.Equal(Matrix.Identity, game.Effects("twomesh")[0].Parameters["xWorld"].GetValueMatrix());
        }
    }

    public class ParticleTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void AParticleIsDrawnInItsStaticFirstOrderAdvancingOnceAFrameUntilItsLifeIsReachedOrItIsStopped()
        {
            Matrix spin = Matrix.CreateRotationZ(0.5f), stretch = Matrix.CreateScale(2, 1, 1);
            Matrix place = Matrix.CreateTranslation(new Vector3(1, 2, 3)), notDrawn = Matrix.CreateScale(0, 0, 0);
            EffectParameter world = game.Content.Load<Effect>("XParticleShader").Parameters["xWorld"];
            // lasting (life -999) is started first with false, and brief (life 1) second with
            // true. The xWorld read after each draw belongs to the particle drawn last.
            XParticle brief = new XParticle("spark", 1), lasting = new XParticle(game.Content.Load<Texture2D>("spark"), -999);
            lasting.StartEffect(new Vector3(1, 2, 3), spin, stretch, false, 4);
            brief.StartEffect(new Vector3(1, 2, 3), spin, stretch, true, 4);

            XBase.BeginDraw();
            XBase.EndDraw(TestGame.Elapsed(0.5));
            // After one 0.5 s frame, brief, drawn last, is stretched, turned once and placed: with
            // true the stretch comes before the turns.
            Assert.Equal(stretch * spin * place, world.GetValueMatrix());
            XParticle.DrawParticles(TestGame.Elapsed(0.5));
            // A second 0.5 s draw adds a second turn and brings brief to its life of 1. It is
            // still drawn in that frame and is inactive afterwards.
            Assert.Equal(stretch * spin * spin * place, world.GetValueMatrix());
            Assert.False(brief.IsActive);
            XParticle.DrawParticles(TestGame.Elapsed(0));
            // With brief gone, lasting is drawn last. Its three draws gave three turns, and with
            // false its stretch follows them.
            Assert.Equal(spin * spin * spin * stretch * place, world.GetValueMatrix());
            Assert.True(lasting.IsActive);

            lasting.StopEffect();
            Assert.False(lasting.IsActive);
            // A zero scale written first makes an unchanged value prove that nothing was drawn
            // after StopEffect.
            world.SetValue(notDrawn);
            XParticle.DrawParticles(TestGame.Elapsed(0));
            Assert.Equal(notDrawn, world.GetValueMatrix());
        }
    }
}
