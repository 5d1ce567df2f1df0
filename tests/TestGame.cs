using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Xploit.Tests
{
    /// <summary>
    /// The one game of a test run, made as a game is: it initializes the part in LoadContent and
    /// draws one frame with a model and the FPS overlay. The parts keep static state, so every test
    /// shares this game.
    /// </summary>
    public partial class TestGame : Game
    {
        public static readonly TestGame Instance = new TestGame();

        public XDebug Debug;
        public XModel Model;

        private TestGame()
        {
            new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            Run();
        }

        protected override void LoadContent()
        {
            XBase.Initialize(this);
            Debug = new XDebug();
            Model = LoadModel("twomesh");
        }

        protected override void Draw(GameTime gameTime)
        {
            XBase.BeginDraw();
            Model.Draw();
            XBase.EndDraw(gameTime);
            Debug.ShowFPS(gameTime);
            Exit();
        }

        private static partial XModel LoadModel(string asset);

        /// <summary>The effects of a loaded model's meshes, which the part's model classes replace.</summary>
        public List<Effect> Effects(string asset)
        {
            return Content.Load<Model>(asset).Meshes.SelectMany(mesh => mesh.Effects).ToList();
        }

        public static GameTime Elapsed(double seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            return new GameTime(time, time, time, time);
        }
    }
}
