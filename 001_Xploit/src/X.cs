using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    /// <summary>
    /// Shared state for every renderer class. XBase.Initialize fills these fields, so every other
    /// type here needs it to have run first.
    /// </summary>
    public class X
    {
        /*
         * static game refrence
         */
        protected static Game game;

        /*
         * static Graphics Device refrence
         */
        protected static GraphicsDevice device;

        /*
         *  static Content manager refrence
         */
        protected static ContentManager Content;

        /*
         * static SpriteBatch
         */
        protected static SpriteBatch spriteBatch;

        /*
         * static Effect class
         */
        protected static Effect effect;

        /*
         * static PaticleEffect class
         */
        protected static Effect particleeffect;

        /*
         * static Camera class
         */
        protected static XCamera camera;
        
        /*
         * static ShadowLight class
         */
        protected static XShadowLight light;

        /*
         * reference list of XModels 
         */
        protected static List<XModel> refModels;
        
        /*
         * Actual List of draw calls 
         */
        protected static LinkedList<XModel> drawList;

        /// <summary>
        /// Protected so that only subclasses derive from it. All members are static, so instances
        /// carry no state of their own.
        /// </summary>
        protected X() { }
    }
}
