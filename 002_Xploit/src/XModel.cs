using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    // Since this is a base class, the object of this class can't be created
    // Subclasses can use constructors to load models.

    public class XModel : GameContext // Draw list needs to be static to maintain uniqueness of the draw order.
    {
        protected Model model;
        protected Texture2D[] textures;

        protected Matrix world;
        protected Matrix[] modelTransforms;
        protected bool NoTexture;
        
        /// <summary>
        /// DrawModel indexes this with (int)DrawTechnique, so the array order must match the enum's
        /// integer values.
        /// </summary>
        protected static string[] drawTechniques;
        static XModel()
        {
            drawTechniques = AllTechniques();
        }

        private static string[] AllTechniques()
        {
            string[] allTech;
            allTech = new string[3] {"DepthIntensity", "ShadowMap", "ShadowedScene"};
            return allTech;
        }

        protected XModel()
        {
        }

        protected internal void DrawModel(DrawTechnique type)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // Every technique name here must exist in the effect cloned from XSceneShader,
                    // or the lookup fails.
                    currentEffect.CurrentTechnique = currentEffect.Techniques[drawTechniques[(int) type]];
                }

                mesh.Draw();
            }
        }

        /// <summary>
        /// Only queues the model. Rendering happens in XBase.EndDraw, and BeginDraw empties the
        /// queue. Calling this twice in one frame draws the model twice.
        /// </summary>
        public void Draw()
        {
            drawList.AddLast(this);
        }
    }
}
