// Stand-in for XNA Framework 3.1: the content manager. In place of built .xnb files it reads an
// Effect from <asset>.fx, a Texture2D from <asset>.png, a SpriteFont from <asset>.spritefont and a
// Model from <asset>.json (the README says how that file is written), under RootDirectory in the
// program's own folder, and hands out the same object for the same asset name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public string RootDirectory { get; set; } = "";

        public T Load<T>(string assetName)
        {
            // A missing file surfaces here as an IOException from File, such as
            // FileNotFoundException. XNA's Load throws ContentLoadException instead.
            if (!loaded.TryGetValue(assetName, out object asset))
            {
                string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName);
                if (typeof(T) == typeof(Effect))
                    asset = ReadEffect(File.ReadAllText(path + ".fx"));
                else if (typeof(T) == typeof(Texture2D))
                    asset = ReadTexture(path + ".png");
                else if (typeof(T) == typeof(SpriteFont))
                    asset = File.Exists(path + ".spritefont") ? new SpriteFont() : throw new FileNotFoundException(path + ".spritefont");
                else if (typeof(T) == typeof(Model))
                    asset = ReadModel(File.ReadAllText(path + ".json"));
                else
                    throw new NotSupportedException(typeof(T).Name);
                loaded[assetName] = asset;
            }
            return (T)asset;
        }

        private static Effect ReadEffect(string source)
        {
            source = Regex.Replace(source, @"//.*|/\*[\s\S]*?\*/", "");

            // Parameters are the declarations at the file's top level: what braces enclose is left out.
            StringBuilder top = new StringBuilder();
            int depth = 0;
            foreach (char c in source)
            {
                if (c == '}') depth--;
                if (depth == 0) top.Append(c);
                if (c == '{') depth++;
            }
            // Only bare declarations of the form type name; or type name[N]; become parameters. A
            // declaration with an initializer, a semantic or a register, such as float x = 1; or a
            // sampler_state block, is left out. XNA lists every parameter of the compiled effect.
            IEnumerable<EffectParameter> parameters =
                Regex.Matches(top.ToString(), @"(?<=^|[;}])\s*\w+\s+(\w+)\s*(\[\s*\d+\s*\])?\s*;")
                     .Select(m => new EffectParameter(m.Groups[1].Value, null));

            IEnumerable<EffectTechnique> techniques =
                Regex.Matches(source, @"technique\s+(\w+)\s*\{((?:[^{}]|\{[^{}]*\})*)\}")
                     .Select(m => new EffectTechnique(m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, @"\bpass\s+\w+").Count));
            return new Effect(techniques.ToList(), parameters.ToList());
        }

        private static Texture2D ReadTexture(string path)
        {
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
            Texture2D texture = new Texture2D(image.Width, image.Height);
            for (int i = 0; i < texture.pixels.Length; i++)
                texture.pixels[i] = new Color(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2]) { A = image.Data[4 * i + 3] };
            return texture;
        }

        private Model ReadModel(string json)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            options.Converters.Add(new MatrixConverter());
            ModelFile file = JsonSerializer.Deserialize<ModelFile>(json, options);

            List<ModelBone> bones = new List<ModelBone>();
            foreach (BoneFile bone in file.Bones)
                bones.Add(new ModelBone { Index = bones.Count, Parent = bone.Parent < 0 ? null : bones[bone.Parent], Transform = bone.Transform });

            // Parts that name the same texture share one BasicEffect, as parts of one material do in a
            // built model.
            Dictionary<string, BasicEffect> effects = new Dictionary<string, BasicEffect>();
            List<ModelMesh> meshes = file.Meshes.Select(mesh => new ModelMesh
            {
                ParentBone = bones[mesh.Bone],
                MeshParts = mesh.Parts.Select(part => new ModelMeshPart
                {
                    Effect = effects.TryGetValue(part.Texture ?? "", out BasicEffect effect) ? effect
                        : effects[part.Texture ?? ""] = new BasicEffect { Texture = part.Texture == null ? null : Load<Texture2D>(part.Texture) }
                }).ToList()
            }).ToList();

            object tag = file.Tag == null ? null : file.Tag.Value.Deserialize(Type.GetType(file.Tag.Type, true), options);
            return new Model(bones, meshes, tag);
        }

        private record ModelFile(BoneFile[] Bones, MeshFile[] Meshes, TagFile Tag);
        private record BoneFile(int Parent, Matrix Transform);
        private record MeshFile(int Bone, PartFile[] Parts);
        private record PartFile(string Texture);
        private record TagFile(string Type, JsonElement Value);

        /// <summary>A matrix is written as its sixteen numbers, row by row (M11, M12, ... M44).</summary>
        private class MatrixConverter : JsonConverter<Matrix>
        {
            public override Matrix Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                float[] m = JsonSerializer.Deserialize<float[]>(ref reader);
                return new Matrix(new System.Numerics.Matrix4x4(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7],
                                                                m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]));
            }

            public override void Write(Utf8JsonWriter writer, Matrix value, JsonSerializerOptions options)
            {
                throw new NotSupportedException();
            }
        }
    }
}
