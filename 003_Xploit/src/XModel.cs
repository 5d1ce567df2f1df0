/*
 * Base class for drawable models. Draw only queues the model; DrawModel, called by XBase.EndDraw
 * once per render pass, sets each mesh effect's transforms and technique and then draws the mesh.
 * The DrawTechnique value picks a technique name by its position, so its numeric values must match
 * the order of drawTechniques.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XModel : SceneBase
    {
        protected Model model;
        protected Texture2D[] textures;
        protected Matrix world;
        protected Matrix[] modelTransforms;
        protected bool NoTexture;
        protected bool skinned;
        protected static String[] drawTechniques;

        static XModel()
        {
            drawTechniques = AllTechniques();
        }

        private static String[] AllTechniques()
        {
            String[] techniques =
                {
                     "DepthIntensity",
                     "ShadowMap",
                     "ShadowedScene"
                };
            return techniques;
        }

        protected XModel()
        {
        }

        protected internal void DrawModel(DrawTechnique type)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    if (skinned)
                        effect.Parameters["xBones"].SetValue(modelTransforms);
                    else
                    {
                        // With row vectors the bone transform applies first, then world. For
                        // example, a bone offset of (0,2,0) with a world translation of (5,0,0)
                        // puts the mesh origin at (5,2,0).
                        Matrix meshWorld = modelTransforms[mesh.ParentBone.Index] * world;
                        effect.Parameters["xWorldViewProjection"].SetValue(meshWorld * camera.viewProjection);
                        effect.Parameters["xWorld"].SetValue(meshWorld);
                        effect.Parameters["xLightsWorldViewProjection"].SetValue(meshWorld * light.viewProjection);
                    }
                    effect.CurrentTechnique = effect.Techniques[drawTechniques[(int)type]];
                }
                mesh.Draw();
            }
        }

        public void Draw()
        {
            // The model stays queued until BeginDraw clears the list, so calling Draw twice in one
            // frame renders the model twice.
            drawList.AddLast(this);
        }
    }
}
