/*
 * Point-sprite particles: each is one vertex at the origin, moved by a world matrix built from a
 * static transform, an accumulated continuous transform and a translation to its position. Started
 * particles sit in a static list that DrawParticles walks; StartEffect adds them, and StopEffect
 * or expiry removes them. The static constructor reads particleeffect, so XBase.Initialize must
 * run before XParticle is first touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XParticle : GameContext
    {
        Texture2D texture;
        /// <summary>
        /// Both in seconds: lifespan comes from the constructor's int, and die_time counts up from
        /// zero after StartEffect.
        /// </summary>
        float lifespan, die_time;
        /// <summary>
        /// s_animation is applied as is each frame, while c_animation multiplies into current_frame
        /// each step.
        /// </summary>
        Matrix c_animation, s_animation, current_frame;
        Matrix world;
        bool Active;
        bool s_first;
        Matrix Position;
        VertexDeclaration vDec;
        VertexPointSprite[] vPS;
        
        /// <summary>
        /// particles holds only started particles; remove_ref is a reusable scratch list emptied
        /// after each draw pass.
        /// </summary>
        static List<XParticle> particles;
        static List<XParticle> remove_ref = new List<XParticle>();
        
        static XParticle()
        {
            particles = new List<XParticle>();

            // Sets the technique once on the shared effect, so anything else changing it affects
            // every particle.
            particleeffect.CurrentTechnique = particleeffect.Techniques["PointSprites"];
        }

        /// <summary>
        /// Draws every started particle with additive blending (One/One). Each call adds the
        /// frame's elapsed seconds to every particle's clock and, when time passes, advances its
        /// animation by one step.
        /// </summary>
        public static void DrawParticles(GameTime gameTime)
        {
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;

            foreach(XParticle ref_particle in particles)
            {
                ref_particle.die_time += ((float)gameTime.ElapsedGameTime.TotalSeconds);

                // Example: with static a translation by (1,0,0) and continuous a Y rotation,
                // s_first true offsets then rotates, so the sprite circles the origin; false
                // rotates then offsets, so it stays at (1,0,0).
                if (ref_particle.s_first)
                    ref_particle.world = ref_particle.s_animation * ref_particle.current_frame;
                else
                    ref_particle.world = ref_particle.current_frame * ref_particle.s_animation;


                // The translation comes last, so Position moves the whole animated result.
                ref_particle.world *= ref_particle.Position;
                // Compounds each call in which time passes. current_frame starts as c_animation, so
                // after n such calls it is c_animation raised to the power n+1.
                if (gameTime.ElapsedGameTime > TimeSpan.Zero)
                    ref_particle.current_frame *= ref_particle.c_animation;

                ref_particle.DrawParticle();

                // A lifespan of -999 means the particle never expires. Every particle that expires
                // in this pass is held and stops being active.
                if (ref_particle.die_time >= ref_particle.lifespan && ref_particle.lifespan != -999.0f)
                {
                    ref_particle.Active = false;
                    remove_ref.Add(ref_particle);
                }
            }
            // Turns blending and point sprites off again so later drawing is not additive.
            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.PointSpriteEnable = false;

            // Removal waits until after the loop because a List cannot change during foreach.
            particles.RemoveAll(remove_ref.Contains);
            remove_ref.Clear();
        }
        
        public bool IsActive
        {
            get
            {
                return Active;
            }
        }

        private XParticle()
        {
        }

        /// <summary>
        /// life is the lifespan in seconds; -999 keeps the particle alive until StopEffect.
        /// </summary>
        public XParticle(Texture2D ref_texture, int life)
        {
            texture = ref_texture;
            InitParticle(life);
        }

        public XParticle(string asset, int life)
        {
            texture = Content.Load<Texture2D>(asset);
            InitParticle(life);
        }

        private void InitParticle(int life)
        {
            lifespan = life;
            Active = false;
            vDec = new VertexDeclaration(device, VertexPointSprite.VertexElements);
            vPS = new VertexPointSprite[1];
        }

        public void StartEffect(Vector3 Position, Matrix continuous_animation, Matrix static_animation, bool static_first, float size)
        {
            // A running particle ignores the call, and its settings and clock are left as they
            // are.
            if (particles.Contains(this))
                return;

            c_animation = continuous_animation;
            s_animation = static_animation;
            s_first = static_first;

            die_time = 0.0f;

            Active = true;
            
            // The vertex stays at the origin; only the world matrix moves it, and size is its
            // point size.
            vPS[0] = new VertexPointSprite(Vector3.Zero, size);

            this.Position = Matrix.CreateTranslation(Position);
            // Starting at c_animation means the first drawn frame already has one step of motion.
            current_frame = c_animation;

            particles.Add(this);
        }

        public void StopEffect()
        {
            // Also removes it at once, so later passes do not draw it.
            Active = false;
            if (particles.Contains(this))
                particles.Remove(this);
        }

        protected void DrawParticle()
        {
            particleeffect.Parameters["xWorld"].SetValue(world);
            particleeffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
            particleeffect.Parameters["xTexture"].SetValue(texture);

            // The effect is begun and ended once per particle, after the parameters above are set.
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

    internal struct VertexPointSprite
    {
        private Vector3 position;
        private float pointSize;
        
        public VertexPointSprite(Vector3 position, float pointSize)
        {
            this.position = position;
            this.pointSize = pointSize;
        }

        /// <summary>
        /// Offsets 0 and 12: a 12-byte Vector3 position followed by a 4-byte size, which is why
        /// SizeInBytes is 16.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
            {
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, 12, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.PointSize, 0),
            };

        public static int SizeInBytes = 16;
    }
}
