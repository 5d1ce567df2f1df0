/*
 * Loads a static model and gives every mesh part its own clone of the shared scene shader,
 * carrying that part's original texture, then feeds the light and camera state into those effects.
 * The copy constructor shares the loaded model, and with it the effects, with an existing instance
 * but keeps its own world matrix. This works because XModel.DrawModel writes each mesh's world
 * parameters just before drawing it. Light and camera values are copied into the effects only by
 * UpdateModel, so it must run again after either changes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XMeshModel : XModel
    {
        private XMeshModel() { }

        /// <summary>
        /// The model and the texture array are shared by reference with the source; only the bone
        /// transform array and the world matrix belong to this instance.
        /// </summary>
        public XMeshModel(ref XMeshModel ref_model)
        {
            model = ref_model.model;
            NoTexture = ref_model.NoTexture;
            textures = ref_model.textures;
            world = Matrix.Identity;
            skinned = false;
            modelTransforms = new Matrix[ref_model.model.Bones.Count];
            ref_model.model.CopyAbsoluteBoneTransformsTo(modelTransforms);
        }

        public XMeshModel(String asset)
        {
            int i = 0;
            NoTexture = false;
            model = Content.Load<Model>(asset);
            modelTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);
            skinned = false;

            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    i++;

            // A model with no mesh parts gets a zero-length texture array and is marked as
            // untextured.
            if (i == 0)
                NoTexture = true;

            // One texture slot per part, filled in mesh and part order.
            textures = new Texture2D[i];
            i = 0;
            int j = 0;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                    textures[i++] = ((BasicEffect)part.Effect).Texture;

                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = SceneBase.effect.Clone(device);

                foreach (Effect effect in mesh.Effects)
                {
                    // j walks the texture slots in the same mesh and part order used to fill
                    // them.
                    effect.Parameters["xTexture"].SetValue(textures[j++]);
                    // The flag is set for any part whose original texture was null.
                    effect.Parameters["xSolidBrown"].SetValue(NoTexture || textures[j - 1] == null);
                    effect.Parameters["xLightShapeTexture"].SetValue(light.Shape);
                }
            }
            // Sets an identity world and pushes the current light and camera values into every
            // effect.
            UpdateModel(Matrix.Identity);
        }

        /// <summary>
        /// Refreshes the light and camera parameters without touching the stored world matrix.
        /// </summary>
        public void UpdateModel()
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["xShadowMap"].SetValue(light.ShadowMap);
                    effect.Parameters["xLightPos"].SetValue(light.Position);
                    effect.Parameters["xLightPower"].SetValue(light.Power);
                    effect.Parameters["xAmbient"].SetValue(light.Ambient);
                    effect.Parameters["xCameraPos"].SetValue(camera.Position);
                    effect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
            }
        }

        /// <summary>
        /// The world matrix is only stored here; the per-mesh world matrices reach the effects at
        /// draw time.
        /// </summary>
        public void UpdateModel(Matrix wMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    // DrawModel combines each mesh's absolute bone transform with this matrix.
                    world = wMatrix;
                    effect.Parameters["xShadowMap"].SetValue(light.ShadowMap);
                    effect.Parameters["xLightPos"].SetValue(light.Position);
                    effect.Parameters["xLightPower"].SetValue(light.Power);
                    effect.Parameters["xAmbient"].SetValue(light.Ambient);
                    effect.Parameters["xCameraPos"].SetValue(camera.Position);
                    effect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
            }
        }
    }
}
