/*
 * Draws on-screen debug text (running time, frames per second and the post-processor technique)
 * and forwards screenshot saves; only one instance may exist.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XDebug : GameContext
    {
        float time, second;
        SpriteFont font;
        int count;
        String fps;
        
        static int obj_count = 0;

        public XDebug()
        {
            font = Content.Load<SpriteFont>("XFont");
            time = 0;
            count = 0;
            fps = "60";
            // The counter increases before the check, so the second and every later construction
            // throw, each after loading the font.
            if (obj_count++ > 0)
                throw new Exception("Cannot Create more than 1 object of this class");
        }

        public void SaveScreenShots(String fname) // This function replicated the functionalities of screenshot in XPostProcessor and XLight classes
        {
            XPostProcessor.SaveScreenShots(fname);
            GameContext.light.SaveScreenShots(fname);
        }

        public void ShowFPS(GameTime gameTime)
        {
            // SaveState restores device states at End, so the 3D drawing that follows is not left
            // with sprite states.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            time += (float)gameTime.ElapsedGameTime.TotalSeconds;
            second += (float)gameTime.ElapsedGameTime.TotalSeconds;
            spriteBatch.DrawString(font, "Time : " + time.ToString(), Vector2.Zero, Color.Red);
            spriteBatch.DrawString(font, "Draw FPS : " + fps, new Vector2(0, 20), Color.Green);
            spriteBatch.DrawString(font, "PostProcessor : " + XPostProcessor.GetTechnique(), new Vector2(0, 40), Color.Blue);
            count++;
            // The frame count is calculated in second
            if (second >= 1.0f)
            {
                // Example: sixty calls of 1/60 s each bring second to 1.0, so fps becomes "60";
                // time past one second is dropped by the reset, and the new value is drawn on the
                // next call.
                second = 0;
                fps = count.ToString();
                count = 0;
            }
            spriteBatch.End();
        }
    }
}
