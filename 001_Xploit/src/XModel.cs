using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    /// <summary>
    /// XModel : InnerClass  
    /// </summary>
    public class XModel : X
    {
        /*
         * Model
         */
        private Model model;
        
        /*
         * Textures to pass around
         */
        private Texture2D[] textures;

        /* 
         * Model layout in this frame 
         */
        private Matrix world;
        
        /*
         * The actual standard layout
         * which might need some minute tweaking
         * in initialize model because of 
         * undocumented vendor specific format
         */
        private Matrix[] modelTransforms;

        /*  
         * True if model doesn't have any texture
         * Recommended setting is solidbrown
         */
        private bool NoTexture;

        /*
         * Different Techniques are enlisted here
         */
        private static string[] drawTechniques;

        /*
         * Do not create empty models
         */
        private XModel() {}


        /// <summary>
        ///     Constructor 
        ///     Simply loads up whatever is specified in asset
        ///     loads up BasicEffect model as an XModel
        ///     
        ///     Textures are not loaded as a part of Content Manager,
        ///     but they are shared between XModels.
        ///     
        ///     XModel adds itself in refModels, but does not get added 
        ///     in drawList unless Draw() method is called
        ///     
        ///     For all effects in  _current_ frame
        ///     1. Set CurrentTechnique 
        ///     2. Requeests parameters to be set via methods from  {@link XModel.UpdateModel}
        ///     3. Calls original draw of basiceffect mesh
        /// </summary>
        /// <version> 1</version>
        public XModel(string asset)
        {
            // Needs XBase.Initialize first, for X.effect, X.light and refModels. i counts mesh parts
            // in the first pass and is the next texture slot in the later passes.
            int i = 0;
            NoTexture = false;

            /*
             * Model Loading
             */
            model = Content.Load<Model>(asset);

            /*
             * Storing Transform Matrix from model CONTENT file
             */
            modelTransforms = new Matrix[model.Bones.Count];
            // Absolute transforms are taken once at load, so later changes to the bone hierarchy
            // are not picked up.
            model.CopyAbsoluteBoneTransformsTo(modelTransforms);

            /*
             * Loading BasicEffect's texture
             */
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Every mesh effect must be a BasicEffect, or this cast throws
                    // InvalidCastException.
                    BasicEffect basicEffect = (BasicEffect)meshPart.Effect;
                    i++;
                }

            // NoTexture becomes true only when the model has no parts at all; a part without a
            // texture is drawn solid below.
            if (i == 0) NoTexture = true;

            /*
             * Storing BasicEffect textures
             */
            textures = new Texture2D[i];
            i = 0;
            // Textures are read here, one per part, before the effects are replaced below, because after the
            // replacement the BasicEffect textures are no longer reachable through mesh.Effects.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    BasicEffect basicEffect = (BasicEffect)meshPart.Effect;
                    textures[i++] = basicEffect.Texture;
                }

            /*
             * Setting up different drawing for all meshes
             */
            i = 0;
            // Each part gets its own clone, so this model's parameters never overwrite another
            // model's.
            foreach (ModelMesh mesh in model.Meshes)
            {
                /* 
                 * Setting up every mesh Effect to use xScene
                 */
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    meshPart.Effect = X.effect.Clone(device);

                /*
                 * Setting up every effect to have default textures
                 */
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // Relies on the clones enumerating in mesh and part order, so each clone gets
                    // the texture of the part it was given to.
                    currentEffect.Parameters["xTexture"].SetValue(textures[i++]);
                    currentEffect.Parameters["xSolidBrown"].SetValue(NoTexture || textures[i - 1] == null);

                    /* 
                     * Setting up default parameters for basic Effects
                     */ 
                    currentEffect.Parameters["xLightShapeTexture"].SetValue(X.light.Shape);
                }
            }

            /*
             * Adding new model into list
             */
            refModels.Add(this);

            /*
             * Updating lighting parameters even when VIEW is not required        
             */
            UpdateModel(Matrix.Identity);
        }

        /// <summary>
        /// <see cref="XModel"/>
        /// Updates effect parameters with the current world matrix
        /// </summary>
        public void UpdateModel()
        {
            // Reuses each mesh's world from the latest UpdateModel(Matrix) call. XBase calls this
            // after camera or light changes.
            foreach (ModelMesh mesh in model.Meshes)
                foreach (Effect currentEffect in mesh.Effects)
                {
                    world = currentEffect.Parameters["xWorld"].GetValueMatrix();
                    currentEffect.Parameters["xWorldViewProjection"].SetValue(world *
                                                                              camera.viewProjection);
                    currentEffect.Parameters["xWorld"].SetValue(world);
                    currentEffect.Parameters["xShadowMap"].SetValue(X.light.ShadowMap);
                    currentEffect.Parameters["xLightPos"].SetValue(X.light.Position);
                    currentEffect.Parameters["xLightPower"].SetValue(X.light.Power);
                    currentEffect.Parameters["xAmbient"].SetValue(X.light.Ambient);
                    // The same world is taken through the light's view and projection, so the
                    // shader can locate this point in the shadow map.
                    currentEffect.Parameters["xLightsWorldViewProjection"].SetValue(world *
                                                                                    X.light.viewProjection);
                    currentEffect.Parameters["xCameraPos"].SetValue(camera.Position);
                    currentEffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
        }
 
        /// <summary>
        /// See {@link XModel.UpdateModel}
        /// </summary>
        /// <param name="wMatrix"></param>
        public void UpdateModel(Matrix wMatrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
                foreach (Effect currentEffect in mesh.Effects)
                {
                    // The bone transform comes first, then wMatrix, because XNA multiplies row
                    // vectors on the left. A mesh 1 unit up under a 5-unit X translation lands at
                    // (5, 1, 0).
                    world = modelTransforms[mesh.ParentBone.Index] * wMatrix;

                    currentEffect.Parameters["xWorldViewProjection"].SetValue(world *
                                                                              camera.viewProjection);
                    currentEffect.Parameters["xWorld"].SetValue(world);
                    currentEffect.Parameters["xShadowMap"].SetValue(X.light.ShadowMap);
                    currentEffect.Parameters["xLightPos"].SetValue(X.light.Position);
                    currentEffect.Parameters["xLightPower"].SetValue(X.light.Power);
                    currentEffect.Parameters["xAmbient"].SetValue(X.light.Ambient);
                    currentEffect.Parameters["xLightsWorldViewProjection"].SetValue(world *
                                                                                    X.light.viewProjection);
                    currentEffect.Parameters["xCameraPos"].SetValue(camera.Position);
                    currentEffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
                }
        }

        /// <summary>
        /// See {@link XModel.DrawModel}
        /// </summary>
        /// <see cref="XModel.DrawModel"/>
        /// <param name="type"></param>
        protected internal void DrawModel(DrawTechnique type)
        {
            // Every effect of a mesh takes the same technique before the mesh is drawn.
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                    currentEffect.CurrentTechnique = currentEffect.Techniques[drawTechniques[(int)type]];

                mesh.Draw();
            }
        }

        /// <summary>
        /// <para > Draw</para>
        /// <para>Through this method, user requests for a model
        /// to be added in the drawList 
        /// </para>
        /// </summary>
        public void Draw()
        {
            // Must be called each frame between XBase.BeginDraw and EndDraw. Calling it twice in
            // one frame draws the model twice.
            drawList.AddLast(this);
        }

        /// <summary>
        /// <para> AllTechniques : protected</para>
        /// <para> Returns : List of Technique names</para>
        /// <para> This is an internal function and should not be exposed to user </para>
        /// </summary>
        /// <returns>
        /// ListOfTechniques [private, static]
        /// </returns>
        protected static string[] AllTechniques()
        {
            // Order must match DrawTechnique, and each name must be a technique in XSceneShader.
            string[] list = { "DepthIntensity", "ShadowMap", "ShadowedScene" };
            return list;
        }

        /// <summary>
        /// Load list of techniques to draw properly 
        /// </summary>
        static XModel()
        {
            drawTechniques = AllTechniques();
        }
    }
}
