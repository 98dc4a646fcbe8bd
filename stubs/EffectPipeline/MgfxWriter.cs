// STAND-IN for MonoGame's Windows-only effect compiler: writes a parsed placeholder effect as
// MonoGame's compiled-effect bytes (MGFX version 10, profile 0 = OpenGL), the layout read by
// Microsoft.Xna.Framework.Graphics.Effect (ReadEffect, ReadParameters, ReadPasses), Shader and
// ConstantBuffer in MonoGame.Framework (DesktopGL). The shaders are GLSL 1.10 text made here:
//  - one constant buffer per shader stage, set by MonoGame as `uniform vec4 vs_uniforms_vec4[n]`
//    (vertex) or `ps_uniforms_vec4[n]` (pixel); each parameter the stage uses takes whole float4
//    registers (a float4x4 four, holding the columns of the XNA matrix, as EffectParameter.SetValue
//    stores it), so `v * M` is four dot products;
//  - samplers bound by uniform name (ps_s0, ps_s1, ...) to texture slots filled from the texture
//    parameters;
//  - vertex attributes named vs_v0.. and tagged with usage and index (POSITION0, TEXCOORD0,
//    BLENDINDICES0, BLENDWEIGHT0);
//  - `uniform vec4 posFixup`, filled by MonoGame's GraphicsDevice, applied as MonoGame's own
//    (MojoShader) shaders do: y flip for render targets, half-pixel offset, and depth from
//    Direct3D's 0..w to OpenGL's -w..w.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EffectPipeline
{
    public static class MgfxWriter
    {
        private const byte MgfxVersion = 10;
        /// <summary>
        /// Only the OpenGL profile is ever written, with GLSL text as the shader code; MonoGame's
        /// real effect compiler can also target the DirectX 11 profile, whose shaders are compiled
        /// bytecode.
        /// </summary>
        private const byte OpenGLProfile = 0;

        // Microsoft.Xna.Framework.Graphics enums, by value.
        private const byte ClassScalar = 0, ClassVector = 1, ClassMatrix = 2, ClassObject = 3;
        private const byte TypeBool = 1, TypeSingle = 3, TypeTexture = 5, TypeTexture2D = 7;
        private const byte UsagePosition = 0, UsageTextureCoordinate = 2, UsageBlendIndices = 6, UsageBlendWeight = 7;
        private const byte SamplerType2D = 0;

        private sealed class CBuffer
        {
            public string Name;
            public List<int> Parameters = new List<int>();
            public List<int> Offsets = new List<int>(); // bytes
            public int Size; // bytes

            public string Key => Name + ":" + string.Join(",", Parameters) + ":" + string.Join(",", Offsets);
        }

        private sealed class SamplerSlot
        {
            public string Name;
            public int Slot;
            public int Parameter;
        }

        private sealed class Attribute
        {
            public string Name;
            public byte Usage;
        }

        private sealed class Shader
        {
            public bool IsVertex;
            public string Code;
            public List<SamplerSlot> Samplers = new List<SamplerSlot>();
            public List<int> CBuffers = new List<int>();
            public List<Attribute> Attributes = new List<Attribute>();
        }

        /// <summary>Registers of the parameters one shader stage reads.</summary>
        private sealed class Layout
        {
            public readonly string Uniform;
            public readonly List<StubParameter> Order = new List<StubParameter>();
            public readonly Dictionary<string, int> Register = new Dictionary<string, int>();
            public int Count;

            public Layout(string uniform) { Uniform = uniform; }

            public int Of(StubParameter p)
            {
                if (!Register.TryGetValue(p.Name, out int r))
                {
                    r = Count;
                    Register[p.Name] = r;
                    Order.Add(p);
                    Count += p.Registers;
                }
                return r;
            }

            public string Reg(int r) => Uniform + "[" + r.ToString(CultureInfo.InvariantCulture) + "]";
        }

        public static byte[] Write(StubEffect effect)
        {
            var shaders = new List<Shader>();
            var shaderIndex = new Dictionary<string, int>();
            var cbuffers = new List<CBuffer>();
            var passShaders = new Dictionary<StubPass, (int vs, int ps)>();

            foreach (StubTechnique technique in effect.Techniques)
            {
                foreach (StubPass pass in technique.Passes)
                {
                    // Shaders here are generated from each pass's Position and Color expressions,
                    // giving one vertex and one pixel shader per pass; MonoGame's compiler instead
                    // translates the HLSL shader functions that a pass names with compile.
                    bool needsTexCoord = pass.Color.Exists(f => f.Kind == StubColorFactorKind.Texture);
                    Shader vs = VertexShader(effect, pass.Position, needsTexCoord, cbuffers);
                    Shader ps = PixelShader(effect, pass.Color, cbuffers);
                    passShaders[pass] = (Add(shaders, shaderIndex, vs), Add(shaders, shaderIndex, ps));
                }
            }

            using var body = new MemoryStream();
            using (var w = new BinaryWriter(body, Encoding.UTF8, leaveOpen: true))
            {
                w.Write(cbuffers.Count);
                foreach (CBuffer cb in cbuffers)
                {
                    w.Write(cb.Name);
                    w.Write((short)cb.Size);
                    w.Write(cb.Parameters.Count);
                    for (int i = 0; i < cb.Parameters.Count; i++)
                    {
                        w.Write(cb.Parameters[i]);
                        w.Write((ushort)cb.Offsets[i]);
                    }
                }

                w.Write(shaders.Count);
                foreach (Shader s in shaders)
                {
                    // Version 10 layout: no source file or entry point strings.
                    w.Write(s.IsVertex);
                    byte[] code = Encoding.ASCII.GetBytes(s.Code);
                    w.Write(code.Length);
                    w.Write(code);
                    w.Write((byte)s.Samplers.Count);
                    foreach (SamplerSlot sampler in s.Samplers)
                    {
                        // Every sampler is written with the 2D sampler type, whereas MonoGame's
                        // compiler writes the type the shader declares, so cube or volume samplers
                        // never come out of this stub.
                        w.Write(SamplerType2D);
                        w.Write((byte)sampler.Slot); // texture slot
                        w.Write((byte)sampler.Slot); // sampler slot
                        w.Write(false);              // no sampler state: the device's stays
                        w.Write(sampler.Name);
                        w.Write((byte)sampler.Parameter);
                    }
                    w.Write((byte)s.CBuffers.Count);
                    foreach (int cb in s.CBuffers)
                        w.Write((byte)cb);
                    w.Write((byte)s.Attributes.Count);
                    foreach (Attribute a in s.Attributes)
                    {
                        w.Write(a.Name);
                        w.Write(a.Usage);
                        w.Write((byte)0);  // usage index
                        w.Write((short)0); // location: looked up by name when linked
                    }
                }

                w.Write(effect.Parameters.Count);
                foreach (StubParameter p in effect.Parameters)
                    WriteParameter(w, p, p.Name, p.ArrayLength, p.Initial);

                w.Write(effect.Techniques.Count);
                foreach (StubTechnique technique in effect.Techniques)
                {
                    w.Write(technique.Name);
                    w.Write(0); // annotations
                    w.Write(technique.Passes.Count);
                    foreach (StubPass pass in technique.Passes)
                    {
                        w.Write(pass.Name);
                        w.Write(0); // annotations
                        w.Write(passShaders[pass].vs);
                        w.Write(passShaders[pass].ps);
                        w.Write(false); // blend state: left as the game sets it
                        w.Write(false); // depth-stencil state
                        w.Write(false); // rasterizer state
                    }
                }
            }

            byte[] bodyBytes = body.ToArray();
            using var output = new MemoryStream();
            using (var w = new BinaryWriter(output, Encoding.UTF8, leaveOpen: true))
            {
                w.Write("MGFX".ToCharArray());
                w.Write(MgfxVersion);
                w.Write(OpenGLProfile);
                // The effect key: MonoGame caches loaded effects by it, so it must differ between
                // different effects.
                w.Write(BitConverter.ToInt32(SHA256.HashData(bodyBytes), 0));
                w.Write(bodyBytes);
                w.Write("MGFX".ToCharArray());
            }
            return output.ToArray();
        }

        private static int Add(List<Shader> shaders, Dictionary<string, int> index, Shader s)
        {
            var key = new StringBuilder();
            key.Append(s.IsVertex).Append('|').Append(s.Code).Append('|').Append(string.Join(",", s.CBuffers));
            foreach (SamplerSlot sampler in s.Samplers)
                key.Append('|').Append(sampler.Name).Append('=').Append(sampler.Parameter);
            if (!index.TryGetValue(key.ToString(), out int i))
            {
                i = shaders.Count;
                shaders.Add(s);
                index[key.ToString()] = i;
            }
            return i;
        }

        private static void WriteParameter(BinaryWriter w, StubParameter p, string name, int elements, float[] initial)
        {
            byte cls, type;
            switch (p.Kind)
            {
                case StubParamKind.Bool: cls = ClassScalar; type = TypeBool; break;
                case StubParamKind.Float: cls = ClassScalar; type = TypeSingle; break;
                case StubParamKind.Float2:
                case StubParamKind.Float3:
                case StubParamKind.Float4: cls = ClassVector; type = TypeSingle; break;
                case StubParamKind.Float4x4: cls = ClassMatrix; type = TypeSingle; break;
                case StubParamKind.Texture: cls = ClassObject; type = TypeTexture; break;
                default: cls = ClassObject; type = TypeTexture2D; break;
            }
            w.Write(cls);
            w.Write(type);
            w.Write(name);
            w.Write(p.Semantic ?? "");
            w.Write(0); // annotations
            w.Write((byte)p.Rows);
            w.Write((byte)p.Columns);
            w.Write(elements);
            for (int i = 0; i < elements; i++)
                WriteParameter(w, p, "", 0, null);
            w.Write(0); // structure members
            if (elements == 0 && (type == TypeBool || type == TypeSingle))
            {
                int n = p.Rows * p.Columns;
                float[] data = new float[n];
                if (initial != null)
                {
                    // Initial values are written row by row, as declared; MonoGame keeps matrices
                    // as columns.
                    if (p.Kind == StubParamKind.Float4x4)
                        for (int r = 0; r < 4; r++)
                            for (int c = 0; c < 4; c++)
                                data[c * 4 + r] = initial[r * 4 + c];
                    else
                        Array.Copy(initial, data, n);
                }
                foreach (float f in data)
                    w.Write(f);
            }
        }

        private static CBuffer Buffer(StubEffect effect, Layout layout, List<CBuffer> cbuffers, out int index)
        {
            index = -1;
            if (layout.Count == 0)
                return null;
            var cb = new CBuffer { Name = layout.Uniform, Size = layout.Count * 16 };
            foreach (StubParameter p in layout.Order)
            {
                cb.Parameters.Add(effect.Parameters.IndexOf(p));
                cb.Offsets.Add(layout.Register[p.Name] * 16);
            }
            index = cbuffers.FindIndex(c => c.Key == cb.Key);
            if (index < 0)
            {
                index = cbuffers.Count;
                cbuffers.Add(cb);
            }
            return cb;
        }

        private static string F(float f)
        {
            string s = f.ToString("R", CultureInfo.InvariantCulture);
            if (s.IndexOf('.') < 0 && s.IndexOf('E') < 0 && s.IndexOf('e') < 0)
                s += ".0";
            return s;
        }

        /// <summary>GLSL for `v * M` (XNA row vector) with M in registers r..r+3.</summary>
        private static string Mul(Layout l, string v, string r)
        {
            return "vec4(dot(" + v + ", " + l.Uniform + "[" + r + "]), dot(" + v + ", " + l.Uniform + "[" + r + " + 1]), dot(" +
                v + ", " + l.Uniform + "[" + r + " + 2]), dot(" + v + ", " + l.Uniform + "[" + r + " + 3]))";
        }

        private static string Mul(Layout l, string v, StubEffect effect, string matrix)
        {
            return Mul(l, v, l.Of(effect.Find(matrix)).ToString(CultureInfo.InvariantCulture));
        }

        private static Shader VertexShader(StubEffect effect, StubPosition position, bool needsTexCoord, List<CBuffer> cbuffers)
        {
            var l = new Layout("vs_uniforms_vec4");
            var s = new Shader { IsVertex = true };
            var main = new StringBuilder();
            bool texCoord = needsTexCoord || position.Source == StubPositionSource.Billboard;
            bool skin = position.Source == StubPositionSource.Skin;

            main.Append("\tvec4 p = vs_v0;\n");
            if (skin)
            {
                StubParameter bones = effect.Find(position.Arguments[0]);
                int b = l.Of(bones);
                string max = F(bones.ArrayLength - 1);
                main.Append("\t// Skinning: sum of Bones[BLENDINDICES0[i]] * BLENDWEIGHT0[i].\n");
                main.Append("\tvec4 s = vec4(0.0);\n\tint b;\n");
                foreach (char c in "xyzw")
                {
                    main.Append("\tb = " + b + " + 4 * int(clamp(vs_v2." + c + " + 0.5, 0.0, " + max + "));\n");
                    main.Append("\ts += vs_v3." + c + " * " + Mul(l, "p", "b") + ";\n");
                }
                main.Append("\tp = s;\n");
            }
            if (position.Source == StubPositionSource.Billboard)
            {
                string world = position.Arguments[0], vp = position.Arguments[1];
                string eye = l.Reg(l.Of(effect.Find(position.Arguments[2])));
                string width = l.Reg(l.Of(effect.Find(position.Arguments[3])));
                string height = l.Reg(l.Of(effect.Find(position.Arguments[4])));
                main.Append("\t// Billboard: a Width x Height quad facing ViewDirection, centred on POSITION * World;\n");
                main.Append("\t// its sides are turned so that TEXCOORD0 (0,0) lands top left on screen.\n");
                main.Append("\tvec4 c = " + Mul(l, "p", effect, world) + ";\n");
                main.Append("\tvec3 eye = " + eye + ".xyz;\n");
                main.Append("\tvec3 worldUp = vec3(0.0, 1.0, 0.0);\n");
                main.Append("\tvec3 side = cross(eye, worldUp);\n");
                main.Append("\tif (dot(side, side) < 1e-12) side = vec3(1.0, 0.0, 0.0);\n");
                main.Append("\tside = normalize(side);\n");
                main.Append("\tvec3 up = cross(side, eye);\n");
                main.Append("\tif (dot(up, up) < 1e-12) up = worldUp;\n");
                main.Append("\tup = normalize(up);\n");
                main.Append("\tvec4 q0 = " + Mul(l, "c", effect, vp) + ";\n");
                main.Append("\tvec4 q1 = vec4(c.xyz + side, 1.0);\n");
                main.Append("\tq1 = " + Mul(l, "q1", effect, vp) + ";\n");
                main.Append("\tif (q1.x * q0.w < q0.x * q1.w) side = -side;\n");
                main.Append("\tvec4 q2 = vec4(c.xyz + up, 1.0);\n");
                main.Append("\tq2 = " + Mul(l, "q2", effect, vp) + ";\n");
                main.Append("\tif (q2.y * q0.w < q0.y * q2.w) up = -up;\n");
                main.Append("\tc.xyz += side * ((vs_v1.x - 0.5) * " + width + ".x) + up * ((0.5 - vs_v1.y) * " + height + ".x);\n");
                main.Append("\tp = " + Mul(l, "c", effect, vp) + ";\n");
            }
            foreach (string m in position.Matrices)
                main.Append("\tp = " + Mul(l, "p", effect, m) + ";\n");
            main.Append("\tgl_Position = p;\n");
            if (texCoord && needsTexCoord)
                main.Append("\tvTexCoord0 = vs_v1;\n");
            main.Append("\tgl_Position.y = gl_Position.y * posFixup.y;\n");
            main.Append("\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n");
            main.Append("\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n");

            var code = new StringBuilder();
            code.Append("// Stand-in shader written by StubEffectProcessor (no real effect compiler ran).\n");
            code.Append("#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n\n");
            if (l.Count > 0)
                code.Append("uniform vec4 " + l.Uniform + "[" + l.Count + "];\n");
            code.Append("uniform vec4 posFixup;\n");
            code.Append("attribute vec4 vs_v0;\n");
            s.Attributes.Add(new Attribute { Name = "vs_v0", Usage = UsagePosition });
            if (texCoord)
            {
                code.Append("attribute vec4 vs_v1;\n");
                s.Attributes.Add(new Attribute { Name = "vs_v1", Usage = UsageTextureCoordinate });
            }
            if (skin)
            {
                code.Append("attribute vec4 vs_v2;\nattribute vec4 vs_v3;\n");
                s.Attributes.Add(new Attribute { Name = "vs_v2", Usage = UsageBlendIndices });
                s.Attributes.Add(new Attribute { Name = "vs_v3", Usage = UsageBlendWeight });
            }
            if (needsTexCoord)
                code.Append("varying vec4 vTexCoord0;\n");
            code.Append("\nvoid main()\n{\n").Append(main).Append("}\n");
            s.Code = code.ToString();

            if (Buffer(effect, l, cbuffers, out int cb) != null)
                s.CBuffers.Add(cb);
            return s;
        }

        private static Shader PixelShader(StubEffect effect, List<StubColorFactor> color, List<CBuffer> cbuffers)
        {
            var l = new Layout("ps_uniforms_vec4");
            var s = new Shader { IsVertex = false };
            var terms = new List<string>();
            foreach (StubColorFactor f in color)
            {
                switch (f.Kind)
                {
                    case StubColorFactorKind.Constant:
                        terms.Add("vec4(" + F(f.Constant[0]) + ", " + F(f.Constant[1]) + ", " + F(f.Constant[2]) + ", " + F(f.Constant[3]) + ")");
                        break;
                    case StubColorFactorKind.Parameter:
                    {
                        StubParameter p = effect.Find(f.Name);
                        string reg = l.Reg(l.Of(p));
                        terms.Add(p.Kind == StubParamKind.Float ? "vec4(" + reg + ".x)" : reg);
                        break;
                    }
                    default:
                    {
                        int parameter = effect.Parameters.IndexOf(effect.Find(f.Name));
                        SamplerSlot slot = s.Samplers.Find(x => x.Parameter == parameter);
                        if (slot == null)
                        {
                            slot = new SamplerSlot { Name = "ps_s" + s.Samplers.Count, Slot = s.Samplers.Count, Parameter = parameter };
                            s.Samplers.Add(slot);
                        }
                        terms.Add("texture2D(" + slot.Name + ", vTexCoord0.xy)");
                        break;
                    }
                }
            }

            var code = new StringBuilder();
            code.Append("// Stand-in shader written by StubEffectProcessor (no real effect compiler ran).\n");
            code.Append("#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n\n");
            if (l.Count > 0)
                code.Append("uniform vec4 " + l.Uniform + "[" + l.Count + "];\n");
            foreach (SamplerSlot slot in s.Samplers)
                code.Append("uniform sampler2D " + slot.Name + ";\n");
            if (s.Samplers.Count > 0)
                code.Append("varying vec4 vTexCoord0;\n");
            code.Append("\nvoid main()\n{\n\tgl_FragColor = " + string.Join(" * ", terms) + ";\n}\n");
            s.Code = code.ToString();

            if (Buffer(effect, l, cbuffers, out int cb) != null)
                s.CBuffers.Add(cb);
            return s;
        }
    }
}
