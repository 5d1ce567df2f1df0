/*
 * Shared engine state lives in protected static fields, so every derived class sees one game,
 * device, content manager, set of shaders, camera, light and draw list. XBase.Initialize assigns
 * them, and before that they are null or default.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Xploit
{
    public class GameContext   // This GameContext is the base object for every "Subclass" in Xploit.
    {
        protected static Game game;
        protected static GraphicsDevice device;
        protected static ContentManager Content;
        protected static SpriteBatch spriteBatch;

        protected static Effect effect;
        protected static Effect particleeffect;
        protected static Effect skinnedeffect;

        protected static XCamera camera;
        protected static XShadowLight light;
        protected static LinkedList<XModel> drawList = null;
        protected static Color backgroundColor;
        protected GameContext()
        {
        }
    }
}
