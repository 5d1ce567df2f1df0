using System;
using Microsoft.Xna.Framework;
using Xploit;

namespace XploitExample
{
    /// <summary>
    /// What the three example games share, each built against its own part: the XNA set-up, a step
    /// through every post-processing technique and the screenshots at the end.
    /// </summary>
    public partial class ExampleGame : Game
    {
        GraphicsDeviceManager graphics;
        XDebug debug;
        int shader = -1;

        public ExampleGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Selects the next ShaderType every quarter second; at four seconds saves the screenshots
        /// as name_*.png and exits.
        /// </summary>
        void StepShadersAndFinish(GameTime gameTime, string name)
        {
            double seconds = gameTime.TotalGameTime.TotalSeconds;
            int next = (int)(seconds * 4);
            if (next != shader && next < 13)
            {
                shader = next;
                XPostProcessor.SetTechnique((ShaderType)shader, 1.0f);
                Console.WriteLine("SetTechnique({0}): GetTechnique gives {1}", (ShaderType)shader, XPostProcessor.GetTechnique());
            }
            if (seconds >= 4)
            {
                debug.SaveScreenShots(name);
                Console.WriteLine("Saved {0}_FINAL.png, {0}_DEPTHLIGHT.png and {0}_SHADOW.png", name);
                Exit();
            }
        }

        static void Main()
        {
            new ExampleGame().Run();
        }
    }
}
