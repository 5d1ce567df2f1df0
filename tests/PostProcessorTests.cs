/*
 * For every ShaderType value, SetTechnique with scale 2 should make the technique of the same name
 * current and reported, with xScaleFactor reading 2.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Xploit.Tests
{
    /// <summary>Of 001's XPostProcessor and of 003's, which 002 compiles too.</summary>
    public class PostProcessorTests
    {
        private readonly TestGame game = TestGame.Instance;

        [Fact]
        public void EveryShaderTypeSelectsItsOwnTechniqueOfThePostProcessShader()
        {
            Effect shader = game.Content.Load<Effect>("XPostProcessShader");
            ShaderType[] types = (ShaderType[])Enum.GetValues(typeof(ShaderType));

            EffectTechnique[] selected = types.Select(type =>
            {
                XPostProcessor.SetTechnique(type, 2);
                Assert.Equal(type.ToString(), XPostProcessor.GetTechnique());
                Assert.Equal(2, shader.Parameters["xScaleFactor"].GetValueSingle());
                return shader.CurrentTechnique;
            }).ToArray();

            // Compared element by element, so the techniques must be collected in enum order and
            // match the shader's list one for one.
            Assert.Equal(shader.Techniques, selected);
        }
    }
}
