/*
 * Loads a model, gives each mesh part its own clone of the shared scene shader along with the
 * texture its BasicEffect held, and fills every clone with world, camera and light values.
 * UpdateModel(Matrix) places the model from its bone transforms; UpdateModel() reads the stored
 * xWorld back to refresh camera and light values without moving it. XBase.Initialize must run
 * first for Content, effect, device and light.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XMeshModel : XModel
    {
        private XMeshModel()
        {
        }

        public XMeshModel(string asset)
        {
            int count = 0;
            NoTexture = false;

            // Changes device state shared by all drawing, on every construction.
            device.RenderState.DepthBufferEnable = true;

            model = Content.Load<Model>(asset);
            modelTransforms = new Matrix[model.Bones.Count];
            // Absolute transforms place each mesh relative to the model root, not only to its
            // parent bone.
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart currentMeshPart in mesh.MeshParts)
                    count+=1;
            }

            // NoTexture is set only for a model with no parts at all; a part whose texture is null
            // is handled per part below.
            if (count == 0)
                NoTexture = true;

            textures = new Texture2D[count];
            // Both counters restart at zero. Both walk the parts in the same order, so
            // textures[j] pairs each cloned effect with the texture of the BasicEffect it
            // replaced.
            int j = count = 0;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart currentMeshPart in mesh.MeshParts)
                    textures[count++] = ((BasicEffect)currentMeshPart.Effect).Texture;

                foreach (ModelMeshPart currentMeshPart in mesh.MeshParts)
                    currentMeshPart.Effect = effect.Clone(device);

                foreach (Effect currentEffect in mesh.Effects)
                {
                    currentEffect.Parameters["xTexture"].SetValue(textures[j++]);
                    
                    // Example: with textures {t0, null}, the second effect gets xSolidBrown true
                    // and the first false.
                    currentEffect.Parameters["xSolidBrown"].SetValue(NoTexture || textures[j - 1] == null);
                    currentEffect.Parameters["xLightShapeTexture"].SetValue(light.Shape);
                }
            }
            // Starts at identity, which also stores an xWorld that the parameterless UpdateModel
            // later reads.
            UpdateModel(Matrix.Identity);
        }

        /// <summary>
        /// Reuses each mesh's world. Effects keep the values set last, so call this after the camera
        /// or light moves.
        /// </summary>
        public void UpdateModel()
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // The world comes back from the effect, so it is whatever the last
                    // UpdateModel(Matrix) set.
                    world = currentEffect.Parameters["xWorld"].GetValueMatrix();
                    currentEffect.Parameters["xWorldViewProjection"].SetValue((world) * (camera.viewProjection));
                    currentEffect.Parameters["xWorld"].SetValue(world);
                    currentEffect.Parameters["xShadowMap"].SetValue(light.ShadowMap);
                    currentEffect.Parameters["xLightPos"].SetValue(light.Position);
                    currentEffect.Parameters["xLightPower"].SetValue(light.Power);
                    currentEffect.Parameters["xAmbient"].SetValue(light.Ambient);
                    // World times the light's view-projection gives each vertex's position as seen
                    // from the light.
                    currentEffect.Parameters["xLightsWorldViewProjection"].SetValue((world) * (light.viewProjection));
                    currentEffect.Parameters["xCameraPos"].SetValue(camera.Position);
                    currentEffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
            }
        }

        public void UpdateModel(Matrix wMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // Bone transform first, then wMatrix: with wMatrix a translation by (0,0,5),
                    // every mesh keeps its bone offset and the whole model moves 5 along Z.
                    world = modelTransforms[mesh.ParentBone.Index]*wMatrix;

                    currentEffect.Parameters["xWorldViewProjection"].SetValue((world) * (camera.viewProjection));
                    currentEffect.Parameters["xWorld"].SetValue(world);
                    currentEffect.Parameters["xShadowMap"].SetValue(light.ShadowMap);
                    currentEffect.Parameters["xLightPos"].SetValue(light.Position);
                    currentEffect.Parameters["xLightPower"].SetValue(light.Power);
                    currentEffect.Parameters["xAmbient"].SetValue(light.Ambient);
                    currentEffect.Parameters["xLightsWorldViewProjection"].SetValue((world) * (light.viewProjection));
                    currentEffect.Parameters["xCameraPos"].SetValue(camera.Position);
                    currentEffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
            }
        }
    }
}
