// Stand-in for XNA Framework 3.1: effects. Techniques, passes and parameters come from the effect
// file; parameters keep the values set on them; no shader runs. An unknown name gives null.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect
    {
        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        internal Effect(IEnumerable<EffectTechnique> techniques, IEnumerable<EffectParameter> parameters)
        {
            Techniques = new EffectTechniqueCollection(techniques);
            Parameters = new EffectParameterCollection(parameters);
            CurrentTechnique = Techniques.FirstOrDefault();
        }

        public Effect Clone(GraphicsDevice device)
        {
            Effect clone = new Effect(Techniques.Select(t => new EffectTechnique(t.Name, t.Passes.Count)),
                                      Parameters.Select(p => new EffectParameter(p.name, p.value)));
            clone.CurrentTechnique = CurrentTechnique == null ? null : clone.Techniques[CurrentTechnique.Name];
            return clone;
        }

        public void Begin() { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        public Texture2D Texture { get; set; }

        /// <summary>
        /// This stub gives BasicEffect one technique with one pass and no parameters, so
        /// Parameters["World"] gives null here. XNA's BasicEffect exposes its shader's parameters,
        /// such as World, View and Projection.
        /// </summary>
        internal BasicEffect() : base(new[] { new EffectTechnique("BasicEffect", 1) }, new EffectParameter[0]) { }
    }

    public class EffectTechnique
    {
        public string Name { get; private set; }
        public List<EffectPass> Passes { get; private set; }

        internal EffectTechnique(string name, int passes)
        {
            Name = name;
            Passes = Enumerable.Range(0, passes).Select(i => new EffectPass()).ToList();
        }
    }

    public class EffectPass
    {
        public void Begin() { }
        public void End() { }
    }

    public class EffectParameter
    {
        internal readonly string name;
        internal object value;

        internal EffectParameter(string name, object value)
        {
            this.name = name;
            this.value = value is Matrix[] array ? array.Clone() : value;
        }

        public void SetValue(bool value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = value.Clone(); }
        public void SetValue(Texture2D value) { this.value = value; }

        /// <summary>
        /// A parameter that was never set still holds null here, so these getters throw. XNA
        /// returns the value the effect holds.
        /// </summary>
        public bool GetValueBoolean() { return (bool)value; }
        public float GetValueSingle() { return (float)value; }
        public Vector3 GetValueVector3() { return (Vector3)value; }
        public Matrix GetValueMatrix() { return (Matrix)value; }
        public Matrix[] GetValueMatrixArray(int count) { return ((Matrix[])value).Take(count).ToArray(); }
        public Texture2D GetValueTexture2D() { return (Texture2D)value; }
    }

    public class EffectParameterCollection : List<EffectParameter>
    {
        internal EffectParameterCollection(IEnumerable<EffectParameter> parameters) : base(parameters) { }

        public EffectParameter this[string name] { get { return Find(p => p.name == name); } }
    }

    public class EffectTechniqueCollection : List<EffectTechnique>
    {
        internal EffectTechniqueCollection(IEnumerable<EffectTechnique> techniques) : base(techniques) { }

        public EffectTechnique this[string name] { get { return Find(t => t.Name == name); } }
    }
}
