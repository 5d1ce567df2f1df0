// Stand-in for XNA Framework 3.1: a plain graphics device. It rasterizes nothing and runs no
// shader; textures and render targets are real pixels, Clear fills the bound target, GetTexture
// copies a target into its texture and Texture2D.Save writes a real PNG.
using System;
using System.IO;
using Microsoft.Xna.Framework;
using StbImageWriteSharp;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat { Color }
    [Flags] public enum ClearOptions { Target = 1, DepthBuffer = 2 }
    public enum Blend { One }
    public enum ImageFileFormat { Png }
    public enum PrimitiveType { PointList }
    public enum SpriteBlendMode { None, AlphaBlend }
    public enum SpriteSortMode { Deferred, Immediate }
    public enum SaveStateMode { SaveState }
    public enum VertexElementFormat { Single, Vector3 }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, PointSize }

    public struct Viewport
    {
        public int Width, Height;

        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class DisplayMode
    {
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
    }

    public class RenderState
    {
        public bool DepthBufferEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
    }

    public class GraphicsDevice
    {
        private Texture2D backBuffer, target;

        public Viewport Viewport { get; private set; }
        public DisplayMode DisplayMode { get; private set; }
        public RenderState RenderState { get; private set; }
        public VertexDeclaration VertexDeclaration { get; set; }

        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
            DisplayMode = new DisplayMode();
            RenderState = new RenderState();
            target = backBuffer = new Texture2D(width, height);
        }

        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            // The index is ignored, so only one target is ever bound. XNA sets the target at that
            // index, allowing several at once.
            target = renderTarget == null ? backBuffer : renderTarget.surface;
        }

        public void Clear(ClearOptions options, Color color, float depth, int stencil)
        {
            // Depth and stencil are ignored, as this device has no depth buffer. Only the Target
            // flag does anything.
            if ((options & ClearOptions.Target) != 0)
                Array.Fill(target.pixels, color);
        }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount)
            where T : struct
        { }
    }

    public class Texture2D
    {
        internal readonly int width, height;
        internal readonly Color[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : this(width, height) { }

        internal Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void Save(string filename, ImageFileFormat format)
        {
            byte[] rgba = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                rgba[4 * i] = pixels[i].R;
                rgba[4 * i + 1] = pixels[i].G;
                rgba[4 * i + 2] = pixels[i].B;
                rgba[4 * i + 3] = pixels[i].A;
            }
            using (FileStream stream = File.Create(filename))
                new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
        }
    }

    public class RenderTarget2D
    {
        internal readonly Texture2D surface;
        private readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
        {
            surface = new Texture2D(width, height);
            texture = new Texture2D(width, height);
        }

        /// <summary>The target's one texture, holding a copy of what the target holds now.</summary>
        public Texture2D GetTexture()
        {
            surface.pixels.CopyTo(texture.pixels, 0);
            return texture;
        }
    }

    public class SpriteFont
    {
        internal SpriteFont() { }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        /// <summary>
        /// Draw and DrawString leave every target unchanged here. XNA's SpriteBatch renders the
        /// queued sprites, for Deferred at End.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Color color) { }
        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color) { }
        public void End() { }
    }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
                             VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex)
        { }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }
}
