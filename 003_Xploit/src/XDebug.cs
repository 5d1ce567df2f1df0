/*
 * Draws a debug overlay showing elapsed time, a frames-per-second count and the name of the
 * current post-processing technique, and saves the renderer's intermediate images to disk. ShowFPS
 * counts each call as one frame, so it must be called once per drawn frame. It uses the shared
 * SpriteBatch and content set up by XBase.Initialize.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    /// <summary>
    /// Class to provide some debug functions
    /// </summary>
    public class XDebug : SceneBase
    {
        /// <summary>
        /// time is the total number of seconds shown as Time, while second measures the current
        /// window since the last FPS update.
        /// </summary>
        private float time;
        private float second;
        private SpriteFont font;
        private int count;
        private string fps;
        private static int obj_count = 0;

        /// <summary>
        /// Class Constructor
        /// </summary>
        //Initializes various variables
        public XDebug()
        {
            font = Content.Load<SpriteFont>("XFont");
            time = 0.0f;
            count = 0;
            // This value is shown until the first full second has been measured.
            fps = "60";

            // The counter is incremented before it is compared, so the first construction passes
            // and any later one throws, after the font has already been loaded.
            if (obj_count++ > 0)
                throw new Exception("Cannot Create more than 1 object of this class");
        }

        /// <summary>
        /// Saves the screenshots to the File System
        /// </summary>
        public void SaveScreenShots(String fname)
        {
            XPostProcessor.SaveScreenShots(fname);
            light.SaveScreenShots(fname);
        }

        /// <summary>
        /// Shows the Frames per Second on screen
        /// </summary>
        public void ShowFPS(GameTime gameTime)
        {
            // With SaveState, the render states the sprite batch changes are restored at End, so
            // 3D drawing after the overlay is unaffected.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            //Calculating FPS
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            second += (float)gameTime.ElapsedGameTime.TotalSeconds;

            spriteBatch.DrawString(font, "Time : " + time.ToString(), Vector2.Zero, Color.Red);
            spriteBatch.DrawString(font, "Draw FPS : " + fps, new Vector2(0.0f, 20.0f), Color.Green);
            spriteBatch.DrawString(font, "PostProcessor : " + XPostProcessor.GetTechnique(), new Vector2(0.0f, 40.0f), Color.Blue);

            count++;

            // Each update publishes the number of calls in the last window. For example, 60 calls
            // spanning 1.0 seconds give "60". Any time past the one-second mark is dropped when
            // second resets to zero.
            if (second >= 1.0f)
            {
                second = 0.0f;
                fps = count.ToString();
                count = 0;
            }
            spriteBatch.End();
        }
    }
}
