/*
 * Loads a skinned model, keeps each mesh part's original texture, and replaces every part's effect
 * with a clone of X.skinnedeffect. Animation runs through an AnimationPlayer built from the
 * SkinningData in the model's Tag. Both constructors throw if that Tag holds no SkinningData, and
 * both start clip 0. Each frame, UpdateModel advances the player, stores its skin transforms in
 * modelTransforms and copies light and camera values into every effect. The clips array sets the
 * order used by index-based calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XploitSkinner;

namespace Xploit
{
    public class XSkinnedModel : XModel
    {
        AnimationPlayer animationPlayer;
        SkinningData skinningData;
        AnimationClip[] clips;

        XSkinnedModel()
        { }

        /// <summary>
        /// Shares the source's Model, texture array and clip array but builds its own
        /// AnimationPlayer, so two instances can play different clips. Because the Model and its
        /// effects are shared, parameters set by either instance's UpdateModel reach both.
        /// </summary>
        public XSkinnedModel(ref XSkinnedModel ref_model)
        {
            model = ref_model.model;
            NoTexture = ref_model.NoTexture;
            textures = ref_model.textures;
            world = Matrix.Identity;
            clips = ref_model.clips;
            if ((skinningData = model.Tag as SkinningData) == null)
                throw new InvalidOperationException
                    ("No Skinning data Present, please use XMeshModel class");
            animationPlayer = new AnimationPlayer(skinningData);
            skinned = true;
            StartAnimation(0);
        }
        public XSkinnedModel(string asset)
        {
            int i = 0;
            NoTexture = false;
            model = X.Content.Load<Model>(asset);
            foreach (ModelMesh mesh in model.Meshes)
            {
                // First pass only counts parts so the texture array can be sized; with no
                // parts the model is drawn solid brown.
                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                {
                    i++;
                }
            }

            if (i == 0)
                NoTexture = true;

            textures = new Texture2D[i];
            i = 0;
            // j fills the texture array, and i later binds textures to effects; both walk the
            // parts in the same order from zero.
            int j = i;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                {
                    // The texture is read from the loaded BasicEffect before the next loop
                    // replaces that effect, since it would be unreachable afterwards.
                    textures[j++] = ((BasicEffect)meshpart.Effect).Texture;
                }

                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                {
                    meshpart.Effect = X.skinnedeffect.Clone(X.device);
                }

                // After the swap, mesh.Effects yields the clones, matched to textures by running
                // position.
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["xTexture"].SetValue(textures[i++]);
                    // i has already advanced, so textures[i - 1] is the texture just bound; a null
                    // texture also selects solid brown.
                    effect.Parameters["xSolidBrown"].SetValue(NoTexture || textures[i - 1] == null);
                    effect.Parameters["xLightShapeTexture"].SetValue(X.light.Shape);
                }
            }

            if ((skinningData = model.Tag as SkinningData) == null)
                throw new InvalidOperationException
                    ("No Skinning data Present, please use XMeshModel class");

            animationPlayer = new AnimationPlayer(skinningData);
            // Fixes the clip order once, so StartAnimation(int) and GetAnimationCount keep using
            // this snapshot.
            clips = GetAnimationsClips();
            skinned = true;
            StartAnimation(0);

            world = Matrix.Identity;
        }
        public void UpdateModel(GameTime gameTime, Matrix worldTransform)
        {
            world = worldTransform;
            UpdateModel(gameTime);
        }
        public void UpdateModel(GameTime gameTime)
        {
            // The world matrix is handed to the player together with the elapsed time.
            animationPlayer.Update(gameTime.ElapsedGameTime, true, world);

            modelTransforms = animationPlayer.GetSkinTransforms();

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["xLightsViewProjection"].SetValue(X.light.viewProjection);
                    // Camera and light values are copied at this moment, so update them before
                    // calling this for the frame.
                    effect.Parameters["xViewProjection"].SetValue(X.camera.viewProjection);
                    effect.Parameters["xShadowMap"].SetValue(X.light.ShadowMap);
                    effect.Parameters["xLightPos"].SetValue(X.light.Position);
                    effect.Parameters["xLightPower"].SetValue(X.light.Power);
                    effect.Parameters["xAmbient"].SetValue(X.light.Ambient);
                    effect.Parameters["xCameraPos"].SetValue(X.camera.Position);
                }
            }
        }
        public void StartAnimation(String clip)
        {
            // An unknown name is ignored and the current clip keeps playing.
            if (skinningData.AnimationClips.ContainsKey(clip))
                animationPlayer.StartClip(skinningData.AnimationClips[clip]);
        }
        public void StartAnimation(AnimationClip clip)
        {
            animationPlayer.StartClip(clip);
        }
        public void StartAnimation(int index)
        {
            // An index past the end is ignored; with 3 clips, index 3 does nothing.
            if (index < clips.Length)
                animationPlayer.StartClip(clips[index]);
        }
        public String[] GetAnimationsStrings()
        {
            // Names come back in the dictionary's key enumeration order.
            String[] a = new String[skinningData.AnimationClips.Count];
            int j = 0;
            foreach (String name in skinningData.AnimationClips.Keys)
            {
                a[j++] = name;
            }
            return a;
        }
        public AnimationClip[] GetAnimationsClips()
        {
            AnimationClip[] a =
                new AnimationClip[skinningData.AnimationClips.Count];
            int j = 0;
            foreach (AnimationClip clip in skinningData.AnimationClips.Values)
            {
                a[j++] = clip;
            }
            return a;
        }
        public int GetAnimationCount()
        {
            // Counts the array taken at construction, not the live dictionary.
            return clips.Length;
        }
    }
}
