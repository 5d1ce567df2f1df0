// Stand-in for XNA Framework 3.1: models. Bones come parents first; a mesh's Effects are always
// its parts' current effects, each once, and Draw runs each part's effect through its current
// technique's passes.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        public List<ModelBone> Bones { get; private set; }
        public List<ModelMesh> Meshes { get; private set; }
        public object Tag { get; private set; }

        internal Model(List<ModelBone> bones, List<ModelMesh> meshes, object tag)
        {
            Bones = bones;
            Meshes = meshes;
            Tag = tag;
        }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            foreach (ModelBone bone in Bones)
                destinationBoneTransforms[bone.Index] = bone.Parent == null
                    ? bone.Transform : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
        }
    }

    public class ModelBone
    {
        public int Index { get; internal set; }
        internal ModelBone Parent { get; set; }
        internal Matrix Transform { get; set; }
    }

    public class ModelMesh
    {
        public ModelBone ParentBone { get; internal set; }
        public List<ModelMeshPart> MeshParts { get; internal set; }

        public IEnumerable<Effect> Effects { get { return MeshParts.Select(part => part.Effect).Distinct(); } }

        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
            {
                part.Effect.Begin();
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    // Nothing is drawn between pass Begin and End in this stub. XNA's
                    // ModelMesh.Draw sets the part's buffers and draws its primitives inside each
                    // pass.
                    pass.Begin();
                    pass.End();
                }
                part.Effect.End();
            }
        }
    }

    public class ModelMeshPart
    {
        public Effect Effect { get; set; }
    }
}
