/*
 * Manages single-point sprite particles. StartEffect adds an instance to a shared active list.
 * DrawParticles, run from XBase.EndDraw, advances and draws every listed particle with additive
 * blending, then drops those whose lifespan has run out. Each particle is placed by combining a
 * fixed static transform with a continuous transform that compounds over time, then translating
 * the result to the start position. The static constructor reads the shared particle effect, so
 * XBase.Initialize must run before this class is first used.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xploit
{
    public class XParticle : SceneBase
    {
        private Texture2D texture;
        private float lifespan;
        private float die_time;
        private Matrix c_animation;
        private Matrix s_animation;
        private Matrix current_frame;
        private Matrix world;
        private bool Active;
        private bool s_first;

        private Matrix Position;
        private VertexDeclaration vDec;
        private VertexPointSprite[] vPS;
        private static List<XParticle> particles;
        /// <summary>
        /// Expired particles are collected here and removed after the loop, because removing them
        /// from particles while it is being enumerated would throw.
        /// </summary>
        private static List<XParticle> remove_ref = new List<XParticle>();

        static XParticle()
        {
            particles = new List<XParticle>();
            particleeffect.CurrentTechnique = particleeffect.Techniques["PointSprites"];
        }

        public static void DrawParticles(GameTime gameTime)
        {
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.AlphaBlendEnable = true;
            // One/One blending adds each sprite's colour onto what is already drawn, so
            // overlapping sprites brighten.
            device.RenderState.SourceBlend = Blend.One;
            device.RenderState.DestinationBlend = Blend.One;

            foreach (XParticle xp in particles)
            {
                xp.die_time += (float)gameTime.ElapsedGameTime.TotalSeconds;
                // With row vectors the left matrix applies first: when s_first is set, the static
                // transform comes before the current continuous frame; otherwise it comes after.
                xp.world = (xp.s_first) ? xp.s_animation * xp.current_frame : xp.current_frame * xp.s_animation;
                xp.world *= xp.Position;
                // The continuous animation compounds on every call in which time passes. For
                // example, a 1° rotation reaches 60° after 60 such calls.
                if (gameTime.ElapsedGameTime > TimeSpan.Zero)
                    xp.current_frame *= xp.c_animation;
                xp.DrawParticle();
                // Both die_time and lifespan are in seconds, and a lifespan of -999 never expires.
                // For example, life 2 at 60 frames per second expires on about the 120th
                // final-pass call, and the particle is still drawn in that frame.
                if (xp.die_time >= xp.lifespan && xp.lifespan != -999 )
                {
                    xp.Active = false;
                    remove_ref.Add(xp);
                }
            }

            device.RenderState.AlphaBlendEnable = false;
            device.RenderState.PointSpriteEnable = false;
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

        private XParticle() { }

        public XParticle(Texture2D ref_texture, int life)
        {
            texture = ref_texture;
            InitParticle(life);
        }

        public XParticle(String asset, int life)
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
            // Starting a particle that is already running does nothing, so its timer and animation
            // are not reset.
            if (!particles.Contains(this))
            {
                c_animation = continuous_animation;
                s_animation = static_animation;
                s_first = static_first;
                die_time = 0.0f;
                Active = true;
                // The single vertex sits at the origin; world moves it into place, and size
                // becomes its point size.
                vPS[0] = new VertexPointSprite(Vector3.Zero, size);
                this.Position = Matrix.CreateTranslation(Position);
                // The frame starts one continuous step in, so the first drawn frame already
                // carries one application of continuous_animation.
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

        protected void DrawParticle()
        {
            particleeffect.Parameters["xWorld"].SetValue(world);
            particleeffect.Parameters["xViewProjection"].SetValue(camera.viewProjection);
            particleeffect.Parameters["xTexture"].SetValue(texture);
            particleeffect.Begin();

            foreach (EffectPass pass in particleeffect.CurrentTechnique.Passes)
            {
                pass.Begin();
                device.VertexDeclaration = vDec;
                // Draws the one point once per shader pass.
                device.DrawUserPrimitives(PrimitiveType.PointList, vPS, 0, vPS.Length);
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
        /// Position takes bytes 0 to 11 and point size the four bytes from offset 12, which gives
        /// the 16 bytes in SizeInBytes.
        /// </summary>
        public static readonly VertexElement[] VertexElements =
            {
                new VertexElement(0,  0, VertexElementFormat.Vector3,    
                    VertexElementMethod.Default, VertexElementUsage.Position,  0),
                new VertexElement(0, 12, VertexElementFormat.Single,
                    VertexElementMethod.Default, VertexElementUsage.PointSize, 0)
            };

        public static int SizeInBytes = 16;
    }
}
