// Stand-in for XNA Framework 3.1: the game loop. Run makes a plain device at the back-buffer size,
// calls Initialize (whose base calls LoadContent), then Update and Draw with a fixed 1/60 s step,
// back to back with no waiting, until Exit.
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class Game
    {
        internal GraphicsDeviceManager graphics;
        private bool exiting;

        public GraphicsDevice GraphicsDevice { get; private set; }
        public ContentManager Content { get; private set; }

        public Game()
        {
            Content = new ContentManager();
        }

        public void Run()
        {
            GraphicsDevice = new GraphicsDevice(graphics.backBufferWidth, graphics.backBufferHeight);
            Initialize();
            TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60), total = TimeSpan.Zero;
            while (!exiting)
            {
                total += step;
                GameTime gameTime = new GameTime(total, step, total, step);
                Update(gameTime);
                Draw(gameTime);
            }
        }

        public void Exit() { exiting = true; }

        protected virtual void Initialize() { LoadContent(); }
        protected virtual void LoadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
    }

    public class GraphicsDeviceManager
    {
        internal int backBufferWidth = 800, backBufferHeight = 600;

        public GraphicsDeviceManager(Game game) { game.graphics = this; }
    }

    public class GameTime
    {
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }

        public GameTime() { }

        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }
    }
}
