using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Xploit
{
    /*
     * XParticle Structure 
     */
    struct VertexPointSprite
    {
        /// <summary>
        /// Field order must match VertexElements: position at byte 0, pointSize at byte 12.
        /// </summary>
        private Vector3 position;
        private float pointSize;

        public VertexPointSprite(Vector3 position, float pointSize)
        {
            this.position = position;
            this.pointSize = pointSize;
        }

        public static readonly VertexElement[] VertexElements = new VertexElement[]
	    {
		    new VertexElement(
                0,                                      // stream offset
			    0,                                      // offset in the stream
			    VertexElementFormat.Vector3,            // vertex element format
			    VertexElementMethod.Default,            // vertex element method
			    VertexElementUsage.Position,            // vertex element usage
			    0                                       // usage index
		    ),
		    new VertexElement(
			    0,                                      // stream offset
			    sizeof(float) * 3,                      // offset in the stream
			    VertexElementFormat.Single,             // vertex element format
			    VertexElementMethod.Default,            // vertex element method
			    VertexElementUsage.PointSize,           // vertex element usage
			    0                                       // usage index
		    )
	    };
        /// <summary>
        /// Three floats of position plus one of size gives 16 bytes.
        /// </summary>
        public static int SizeInBytes = (3 + 1) * sizeof(float);
    }

    public class XParticle : X
    {
        /*
         * Referring to the GraphicsCard RAM for texture
         */
        private Texture2D texture;

        /*
         * LifeSpan of a Particle
         */
        private float lifespan,die_time;

        /*
         * Animation Characteristics
         *  Continuous Animation
         *  Static Animation
         *  Current Frame
         *  World Matrix
         */
        private Matrix c_animation, s_animation,
                       current_frame,world;
        

        /*
         * To specify ACTIVE status
         */
        private bool Active;

        /*
         * To store instantaneous RUN-TIME position
         */
        private Matrix Position;

        /* 
         * My Data for Particle Effect
         */
        VertexDeclaration vDec;
        /// <summary>
        /// Holds a single vertex at the origin, and world places it.
        /// </summary>
        VertexPointSprite[] vPS; 


        /*
         * Have another list for XParticles NOT present
         * in  X.list.drawlist. Problem was,
         * Drawing an XParticle would REMOVE its entry 
         * from the refList, creating ambiguity for future  
         * references. 
         */
        static List<XParticle> particles;

        /*
         * Store entry to be removed 
         * If its lifetime is exceeded
         */
        static List<XParticle> remove_ref = new List<XParticle>();

        public bool IsActive { get { return Active; } }

        /*
         * Must not create instances without prior loading of 
         * - XBase.GraphicsDevice
         * - XBase.Game
         * and XBase.Content etc
         */
        private XParticle() { }
        
        /// <summary>
        /// Runs on first use, so XBase.Initialize must have loaded particleeffect before any
        /// particle is made.
        /// </summary>
        static XParticle()
        {
            particles = new List<XParticle>();

            /*
             * Setting up the XParticle Effect
             */
            particleeffect.CurrentTechnique = particleeffect.Techniques["PointSprites"];
        }

        /// <summary>
        /// Draw the particles with dynamic update of various parameters 
        /// </summary>
        /// <param name="gameTime"></param>
        public static void DrawParticles(GameTime gameTime)
        {
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.One;
            // One-to-one blending adds each sprite's colour to what is already drawn. SourceBlend
            // and DestinationBlend stay at One after this call.
            device.RenderState.DestinationBlend = Blend.One;

            // Holds every particle that expires in this call.
            remove_ref.Clear();

            foreach (XParticle effect in particles)
            {
                /*
                 * 1. Check its instantaneous life 
                 * 2. Set matrix parameters 
                 *      - Correct unwanted c_animation accumulation 
                 */
                effect.die_time += (float)gameTime.ElapsedGameTime.TotalSeconds;

                // The static transform comes first, then the accumulated continuous one, then the
                // translation to the start position.
                effect.world = effect.s_animation * effect.current_frame * effect.Position;

                // current_frame starts as c_animation, so after n draws in which time passes it
                // equals c_animation to the power n+1. With a 1 degree rotation, the tenth draw
                // shows 10 degrees.
                if (gameTime.ElapsedGameTime > TimeSpan.Zero)
                    effect.current_frame *= effect.c_animation;

                /*
                 * Call the Drawer code 
                 */
                effect.DrawParticle();

                /* If time has come, remove from the list 
                 * and align someone else 
                 */

                if (effect.die_time >= effect.lifespan && effect.lifespan != -999) 
                {
                    effect.Active = false;
                    remove_ref.Add(effect);
                }
            }

            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.PointSpriteEnable = false;

            // Removal waits until after the loop, because changing the list inside foreach throws
            // InvalidOperationException. Expiry clears Active, as StopEffect does.
            particles.RemoveAll(remove_ref.Contains);
        }

        public XParticle(Texture2D ref_texture, Matrix continuous_animation, Matrix static_animation, int life)
        {
            texture = ref_texture;
            InitParticle(continuous_animation, static_animation, life);
        }
        public XParticle(string asset, Matrix continuous_animation, Matrix static_animation, int life)
        {
            texture = Content.Load<Texture2D>(asset);
            InitParticle(continuous_animation, static_animation, life);
        }

        private void InitParticle(Matrix continuous_animation, Matrix static_animation, int life)
        {
            c_animation = continuous_animation;
            s_animation = static_animation;
            // Seconds, taken from an int. A value of -999 means the particle never expires.
            lifespan = life;
            Active = false;

            /* Initialize Vertex declaration */
            vDec = new VertexDeclaration(device, VertexPointSprite.VertexElements);

            /* Texture size and rendering position can be VARIED */
            vPS = new VertexPointSprite[1];
        }

        /// <summary>
        /// StartEffect
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="size"></param>
        public void StartEffect(Vector3 Position, float size)
        {
            // Starting a particle already in the list does nothing, so its age and animation are
            // not reset.
            if (!particles.Contains(this))
            {
                /*
                 * Initilaize particle parameters
                 */
                die_time = 0;
                Active = true;
                vPS[0] = new VertexPointSprite(Vector3.Zero, size);
                this.Position = Matrix.CreateTranslation(Position);
                current_frame = c_animation;


                particles.Add(this);
            }
        }

        public void StopEffect()
        {
            Active = false;
            
            if (particles.Contains(this)) 
                particles.Remove(this);
        }
        
        /// <summary>
        /// <para> DrawParticle</para>
        /// <para>Draws particles after updating effect parameters </para>
        /// </summary>
        protected void DrawParticle()
        { 
            // World and texture are set per particle on the shared effect, so each particle needs
            // its own Begin and End.
            particleeffect.Parameters["xWorld"].SetValue(world);
            particleeffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
            particleeffect.Parameters["xTexture"].SetValue(texture);

            particleeffect.Begin();
            foreach (EffectPass pass in particleeffect.CurrentTechnique.Passes)
            {
                pass.Begin();

                device.VertexDeclaration = vDec;
                device.DrawUserPrimitives<VertexPointSprite>(PrimitiveType.PointList, vPS, 0, vPS.Length);

                pass.End();
            }
            particleeffect.End();
        }
    }
}
