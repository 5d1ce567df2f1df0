/*
 * Tests the shared game with an XMeshModel, plus XSkinnedModel and the XploitSkinner
 * AnimationPlayer. DrawFrame queues models and ends one frame, so shader parameters can be read
 * back from the cached content effects after each draw. Shared mesh models are expected to write
 * their own world at draw time, along with the current camera and light. Skinned tests drive one
 * static model through clip selection and check the bone matrices handed to xBones. The player
 * test traces keyframe choice, parent composition and wrapping by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XploitSkinner;
using Xunit;

namespace Xploit.Tests
{
    public partial class TestGame
    {
        private static partial XModel LoadModel(string asset) { return new XMeshModel(asset); }

        /// <summary>Queues the models for one frame and draws it.</summary>
        public static void DrawFrame(double seconds, params XModel[] models)
        {
            XBase.BeginDraw();
            foreach (XModel model in models)
                model.Draw();
            XBase.EndDraw(Elapsed(seconds));
        }
    }

    public class FrameTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void ASecondInitializeKeepsTheFirstCallsState()
        {
            // State is set before the second Initialize, and the asserts expect that call to
            // change neither the colour nor the sprite batch.
            SpriteBatch spriteBatch = XBase.SpriteBatch;
            XBase.BackgroundColor = Color.Red;

            XBase.Initialize(game);

            Assert.Equal(Color.Red, XBase.BackgroundColor);
            Assert.NotNull(spriteBatch);
            Assert.Same(spriteBatch, XBase.SpriteBatch);
        }
    }

    public class MeshModelTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void ASharedMeshModelDrawsWithItsOwnWorldAndTheCameraAndLightOfTheDraw()
        {
            XMeshModel first = (XMeshModel)game.Model;
            // shared is built from first and, as the draws below show, uses the same effects, so
            // each draw must write its own world into them.
            XMeshModel shared = new XMeshModel(ref first);
            Model model = game.Content.Load<Model>("twomesh");
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);
            Matrix lastBone = bones[model.Meshes.Last().ParentBone.Index];
            Matrix left = Matrix.CreateTranslation(new Vector3(-2, 0, 0)), right = Matrix.CreateTranslation(new Vector3(2, 0, 0));
            XCamera camera = new XCamera(game.GraphicsDevice);
            camera.UpdateCamera(new Vector3(0, 3, 12), Vector3.Zero);
            Vector3 lamp = new Vector3(-4, 6, 2);
            XShadowLight light = new XShadowLight(game, "light");
            light.UpdateLight(lamp, Vector3.Zero, 3, 0.5f);
            first.UpdateModel(left);
            shared.UpdateModel(right);
            XBase.UpdateCamera(new Vector3(0, 3, 12), Vector3.Zero);
            XBase.UpdateLight(lamp, Vector3.Zero, 3, 0.5f);
            // This leaves left in every effect, so the right world seen after drawing shared can
            // only come from the draw itself.
            first.UpdateModel();

            TestGame.DrawFrame(0, shared);
            EffectParameterCollection parameters = game.Effects("twomesh").Last().Parameters;
            foreach (ModelMesh mesh in model.Meshes)
                Assert.All(mesh.Effects, effect => Assert.Equal(bones[mesh.ParentBone.Index] * right, effect.Parameters["xWorld"].GetValueMatrix()));
            Assert.Equal(lastBone * right * camera.viewProjection, parameters["xWorldViewProjection"].GetValueMatrix());
            Assert.Equal(lastBone * right * light.viewProjection, parameters["xLightsWorldViewProjection"].GetValueMatrix());
            Assert.Equal(lamp, parameters["xLightPos"].GetValueVector3());
            Assert.Equal(3, parameters["xLightPower"].GetValueSingle());
            Assert.Equal(0.5f, parameters["xAmbient"].GetValueSingle());

            TestGame.DrawFrame(0, first);
            Assert.Equal(lastBone * left, parameters["xWorld"].GetValueMatrix());
        }
    }

    public class ParticleTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void AParticleAdvancesOnceAFrameAndIsDrawnUntilItsLifeIsReachedOrItIsStopped()
        {
            EffectParameter world = game.Content.Load<Effect>("XParticleShader").Parameters["xWorld"];
            XParticle brief = new XParticle("spark", 1), lasting = new XParticle("spark", -999);
            lasting.StartEffect(new Vector3(2, 0, 0), Matrix.Identity, Matrix.Identity, false, 4);
            brief.StartEffect(new Vector3(1, 0, 0), Matrix.CreateTranslation(new Vector3(0, 1, 0)), Matrix.Identity, true, 4);
            TestGame.DrawFrame(0.5);
            Assert.Equal(Matrix.CreateTranslation(new Vector3(1, 1, 0)), world.GetValueMatrix());
            Assert.True(brief.IsActive);

            TestGame.DrawFrame(0.5);
            Assert.False(brief.IsActive);
            world.SetValue(Matrix.Identity);
            XParticle.DrawParticles(TestGame.Elapsed(0));
            Assert.Equal(Matrix.CreateTranslation(new Vector3(2, 0, 0)), world.GetValueMatrix());
            Assert.True(lasting.IsActive);

            lasting.StopEffect();
            Assert.False(lasting.IsActive);
            world.SetValue(Matrix.Identity);
            XParticle.DrawParticles(TestGame.Elapsed(0));
            Assert.Equal(Matrix.Identity, world.GetValueMatrix());
        }
    }

    public class SkinnedModelTests
    {
        private static readonly Matrix World = Matrix.CreateTranslation(new Vector3(1, 2, 3));
        private readonly TestGame game = TestGame.Instance;
        /// <summary>
        /// Static so the skinned model loads once; xUnit makes a new class instance for every test.
        /// </summary>
        private static XSkinnedModel skinned;

        public SkinnedModelTests()
        {
            skinned = skinned ?? new XSkinnedModel("skinned");
        }

        private Matrix[] BonesDrawn()
        {
            TestGame.DrawFrame(0, skinned);
            // Reads three matrices, one per bone of this asset, from the first effect's xBones.
            return game.Effects("skinned")[0].Parameters["xBones"].GetValueMatrixArray(3);
        }

        [Fact]
        public void TheBonesHandedToTheShaderAtADrawAreTheClipsSkinTransformsAtThatTime()
        {
            skinned.StartAnimation("Stretch");
            skinned.UpdateModel(TestGame.Elapsed(0.75), World);

            Matrix up = Matrix.CreateTranslation(new Vector3(0, 0.5f, 0));
            // At 0.75 s into Stretch, the root bone should sit at World and the other two bones
            // half a unit higher.
            Assert.Equal(new[] { World, up * World, up * World }, BonesDrawn());
        }

        [Fact]
        public void StartAnimationByIndexOrClipStartsItAndAnUnknownNameOrAnIndexPastTheEndIsIgnored()
        {
            SkinningData data = (SkinningData)game.Content.Load<Model>("skinned").Tag;
            Assert.Equal(new[] { "Stretch", "Wave" }, skinned.GetAnimationsStrings());
            Assert.Equal(2, skinned.GetAnimationCount());

            skinned.StartAnimation(1);
            skinned.UpdateModel(TestGame.Elapsed(0.75), World);
            // An unknown name and index 2, one past the two clips, are both ignored, so Wave keeps
            // running and its clock advances another 0.5 s.
            skinned.StartAnimation("Jump");
            skinned.StartAnimation(2);
            skinned.UpdateModel(TestGame.Elapsed(0.5), World);

            Matrix wave = data.AnimationClips["Wave"].Keyframes[1].Transform;
            // Bone 2's expected skin transform is its inverse bind pose times the Wave keyframe,
            // used as its local transform, placed under bone 1's bind pose, which sits under bone
            // 0's bind pose and World.
            Matrix arm = data.BindPose[1] * (data.BindPose[0] * World);
            Assert.Equal(data.InverseBindPose[2] * (wave * arm), BonesDrawn()[2]);

            skinned.StartAnimation(data.AnimationClips["Stretch"]);
            skinned.UpdateModel(TestGame.Elapsed(0), World);
            // Starting Stretch by its clip object and updating by 0 s should leave bone 2's skin
            // transform equal to World.
            Assert.Equal(World, BonesDrawn()[2]);
        }

        [Fact]
        public void EachPartOfAMeshOrSkinnedModelTakesItsOwnTextureOrIsDrawnSolidWithoutOne()
        {
            Texture2D checker = game.Content.Load<Texture2D>("checker");
            foreach (string asset in new[] { "twomesh", "skinned" })
            {
                Assert.Equal(new[] { checker, checker, null }, game.Effects(asset).Select(effect => effect.Parameters["xTexture"].GetValueTexture2D()));
                Assert.Equal(new[] { false, false, true }, game.Effects(asset).Select(effect => effect.Parameters["xSolidBrown"].GetValueBoolean()));
            }
        }

        [Fact]
        public void AModelWithoutSkinningDataThrows()
        {
            // The box has no skinning data in its Tag, and xUnit expects exactly
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new XSkinnedModel("box"));
        }
    }

    public class AnimationPlayerTests
    {
        private static Matrix Move(float x, float y, float z)
        {
            return Matrix.CreateTranslation(new Vector3(x, y, z));
        }

        /// <summary>
        /// With relative false, the time given becomes the clip's position; with true, it is added
        /// to the current position, as the traces below show.
        /// </summary>
        private static Matrix[] Pose(AnimationPlayer player, double seconds, bool relative, Matrix root)
        {
            player.Update(TimeSpan.FromSeconds(seconds), relative, root);
            return player.GetSkinTransforms().ToArray();
        }

        [Fact]
        public void EachBoneTakesItsLatestKeyframeComposedUnderItsParentAndTheClipWraps()
        {
            // A 1 s clip: bone 0 has keys at 0 s and 0.5 s, and bone 1 has one key at 0.5 s. Bone
            // 1 is bone 0's child, with a bind pose one unit up and an inverse one unit down.
            AnimationClip clip = new AnimationClip(TimeSpan.FromSeconds(1), new List<Keyframe>
            {
                new Keyframe(0, TimeSpan.Zero, Move(1, 0, 0)),
                new Keyframe(0, TimeSpan.FromSeconds(0.5), Move(2, 0, 0)),
                new Keyframe(1, TimeSpan.FromSeconds(0.5), Move(0, 3, 0)),
            });
            SkinningData data = new SkinningData(new Dictionary<string, AnimationClip> { { "Clip", clip } },
                                                 new List<Matrix> { Matrix.Identity, Move(0, 1, 0) },
                                                 new List<Matrix> { Matrix.Identity, Move(0, -1, 0) },
                                                 new List<int> { -1, 0 });
            AnimationPlayer player = new AnimationPlayer(data);
            player.StartClip(clip);

            // At 0.25 s bone 0 holds its 0 s key (1,0,0), with no blending. Bone 1 keeps its bind
            // pose, so its world is (1,1,5) and its skin transform is (1,0,5).
            Assert.Equal(new[] { Move(1, 0, 5), Move(1, 0, 5) }, Pose(player, 0.25, false, Move(0, 0, 5)));
            // At 0.5 s both keys apply: bone 1 at (0,3,0) under bone 0 at (2,0,0) gives world
            // (2,3,0) and skin (2,2,0).
            Assert.Equal(new[] { Move(2, 0, 0), Move(2, 2, 0) }, Pose(player, 0.5, false, Matrix.Identity));
            // 1.25 s wraps to 0.25 s, which is before bone 1's key, so bone 1 falls back to its
            // bind pose and both skins are (1,0,0).
            Assert.Equal(new[] { Move(1, 0, 0), Move(1, 0, 0) }, Pose(player, 1.25, false, Matrix.Identity));
            // 0.25 s plus 0.25 s reaches 0.5 s again.
            Assert.Equal(new[] { Move(2, 0, 0), Move(2, 2, 0) }, Pose(player, 0.25, true, Matrix.Identity));
        }
    }
}
