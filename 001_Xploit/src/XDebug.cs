using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    /// <summary>
    /// Frame-rate overlay. Only one instance may exist, and XBase.Initialize must have set Content
    /// before it is built.
    /// </summary>
    public class XDebug : X
    {
        private float time;
        private float second;
        private SpriteFont font;
        private int count;
        private String fps;
        
        /// <summary>
        /// Shared across instances so the constructor can count them.
        /// </summary>
        private static int obj_count = 0;

        public XDebug()
        {
            /*
             * XDebug Loading Content 
             * For SpriteString "Draw FPST 58" 
             * 
             * X Content Manager is used, it causes code duplication,
             * but will work even when user doesn't create any game class.
             */
            font = X.Content.Load<SpriteFont>("XFont");

            /*
             * For internal FPS values
             */
            time = 0f;
            count = 0;
            // Shown until the first full second has been counted.
            fps = "60";

            /*
             * To create only ONE instance for this class
             */
            if (obj_count++ > 0) throw new Exception("Cannot Create more than 1 object of this class");
        }

        /// <summary>
        /// <para> SaveScreenShots </para>
        /// <para> Calls the SaveScreenShots of the PostProcessor </para>
        /// <para> And SaveScreenShots of the Light </para>
        /// <para> Ex :  YourFileName_FINAL.png </para>
        /// <para>       YourFileName_SHADOW.png </para>
        /// <para>       YourFileName_DEPTHLIGHT.png </para>
        /// </summary>
        /// <param name="fname">YOur Filename</param>
        public void SaveScreenShots(string fname)
        {
            XPostProcessor.SaveScreenShots(fname);
            light.SaveScreenShots(fname);
        }

        /// <summary>
        /// <para> Displays :     Game Running Time </para>
        /// <para>            :     Draw FPS </para>
        /// <para>            :     Current Post Processor </para>
        /// </summary>
        /// <param name="gameTime"></param>
        public void ShowFPS(GameTime gameTime)
        {
            /*
             * Drawing at left-top corner
             */
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            /*
             * Logic to update FPS drawing
             */
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // second measures the current one-second window, while time keeps the total since the
            // first call.
            second += (float)gameTime.ElapsedGameTime.TotalSeconds;
            spriteBatch.DrawString(font, "Time : " + time.ToString(), Vector2.Zero, Color.Red);
            spriteBatch.DrawString(font, "Draw FPS : " + fps, new Vector2(0, 20), Color.Green);
            spriteBatch.DrawString(font, "PostProcessor : " + XPostProcessor.GetTechnique(), new Vector2(0, 40), Color.Blue);

            /*
             * FPS update logic 
             */
            count++;
            // Example: 60 calls in one second give "60". Time past 1.0 s is dropped when second
            // resets and is not carried into the next window.
            if (second >= 1.0f)
            {
                second = 0f;
                fps = count.ToString();
                count = 0;
            }

            spriteBatch.End();
        }
    }
}
