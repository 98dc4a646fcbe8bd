// STAND-IN for MonoGame's Windows-only effect compiler: parser of the placeholder effect text.
//
// The placeholder .fx files are not real HLSL. They hold only what the stand-in needs, in an
// HLSL-like form (// and /* */ comments; statements end with ';'):
//
//   float Width;                     float3 ViewDirection;         float4 ambientLightColor;
//   float4 PrimaryColor = float4(0.8, 0.1, 0.1, 1);               (initial values are optional)
//   float4x4 World;                  float4x4 Bones[59];           bool TextureEnabled = false;
//   texture Texture;                 (also texture2D / Texture2D)
//   sampler ImageSampler = sampler_state { Texture = <Image>; };  (optional; other states ignored)
//
//   technique NAME
//   {
//       pass NAME
//       {
//           Position = <position>;
//           Color = <colour>;
//       }
//   }
//
// <position>, evaluated per vertex, XNA row-vector order (v * M1 * M2 ...):
//   POSITION * M1 * M2 ...          the vertex POSITION0 times float4x4 parameters
//   SKIN(Bones) * M1 ...            POSITION0 blended first by the float4x4 array Bones with the
//                                   vertex's BLENDINDICES0 / BLENDWEIGHT0 (sum of Bones[i] * weight)
//   BILLBOARD(World, ViewProjection, ViewDirection, Width, Height)
//                                   a quad of Width x Height facing ViewDirection, centred on
//                                   POSITION0 * World; TEXCOORD0 (0..1) picks the corner
//                                   ((0,0) top left); then times ViewProjection
// <colour>, the flat colour of every pixel: a product (component-wise, with '*') of
//   float4(r, g, b, a)   a float4 parameter   a float parameter   tex2D(texture or sampler)
//   (tex2D samples at the vertex TEXCOORD0)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EffectPipeline
{
    /// <summary>A fault in a placeholder effect source, with its line.</summary>
    public class StubEffectException : Exception
    {
        public StubEffectException(string message) : base(message) { }
    }

    public enum StubParamKind { Bool, Float, Float2, Float3, Float4, Float4x4, Texture, Texture2D }

    public class StubParameter
    {
        public string Name;
        public StubParamKind Kind;
        /// <summary>Array length; 0 for a single value.</summary>
        public int ArrayLength;
        public string Semantic = "";
        /// <summary>Initial value of a non-array numeric parameter (rows * columns floats).</summary>
        public float[] Initial;

        public bool IsTexture => Kind == StubParamKind.Texture || Kind == StubParamKind.Texture2D;

        /// <summary>float4 registers one element takes in a constant buffer.</summary>
        public int RegistersPerElement => Kind == StubParamKind.Float4x4 ? 4 : 1;

        public int Registers => RegistersPerElement * Math.Max(1, ArrayLength);

        public int Rows => Kind switch
        {
            StubParamKind.Float4x4 => 4,
            StubParamKind.Texture or StubParamKind.Texture2D => 0,
            _ => 1,
        };

        public int Columns => Kind switch
        {
            StubParamKind.Float2 => 2,
            StubParamKind.Float3 => 3,
            StubParamKind.Float4 or StubParamKind.Float4x4 => 4,
            StubParamKind.Texture or StubParamKind.Texture2D => 0,
            _ => 1,
        };
    }

    public enum StubPositionSource { Position, Skin, Billboard }

    public class StubPosition
    {
        public StubPositionSource Source;
        /// <summary>SKIN: the bones array. BILLBOARD: World, ViewProjection, ViewDirection, Width, Height.</summary>
        public List<string> Arguments = new List<string>();
        /// <summary>Matrices applied after the source, in order.</summary>
        public List<string> Matrices = new List<string>();
    }

    public enum StubColorFactorKind { Constant, Parameter, Texture }

    public class StubColorFactor
    {
        public StubColorFactorKind Kind;
        public float[] Constant;
        /// <summary>Parameter name; for Texture the texture parameter.</summary>
        public string Name;
    }

    public class StubPass
    {
        public string Name;
        public StubPosition Position;
        public List<StubColorFactor> Color;
    }

    public class StubTechnique
    {
        public string Name;
        public List<StubPass> Passes = new List<StubPass>();
    }

    public class StubEffect
    {
        public List<StubParameter> Parameters = new List<StubParameter>();
        public List<StubTechnique> Techniques = new List<StubTechnique>();

        public StubParameter Find(string name) => Parameters.Find(p => p.Name == name);
    }

    public static class StubEffectParser
    {
        private struct Token
        {
            public string Text;
            public int Line;
            public bool IsNumber;
            public override string ToString() => Text;
        }

        private sealed class Reader
        {
            private readonly List<Token> _tokens;
            private int _pos;

            public Reader(List<Token> tokens) { _tokens = tokens; }

            public bool AtEnd => _pos >= _tokens.Count;

            public Token Peek(int ahead = 0)
            {
                int i = _pos + ahead;
                if (i < _tokens.Count)
                    return _tokens[i];
                int line = _tokens.Count > 0 ? _tokens[_tokens.Count - 1].Line : 1;
                return new Token { Text = "<end of file>", Line = line };
            }

            public Token Next()
            {
                Token t = Peek();
                if (!AtEnd)
                    _pos++;
                return t;
            }

            public bool Accept(string text)
            {
                if (!AtEnd && Peek().Text == text)
                {
                    _pos++;
                    return true;
                }
                return false;
            }

            public Token Expect(string text)
            {
                Token t = Next();
                if (t.Text != text)
                    throw Error(t, "expected '" + text + "' but found '" + t.Text + "'");
                return t;
            }

            public string Identifier(string what)
            {
                Token t = Next();
                if (t.IsNumber || t.Text.Length == 0 || !(char.IsLetter(t.Text[0]) || t.Text[0] == '_'))
                    throw Error(t, "expected " + what + " but found '" + t.Text + "'");
                return t.Text;
            }

            public float Number()
            {
                bool negative = Accept("-");
                if (!negative)
                    Accept("+");
                Token t = Next();
                if (!t.IsNumber)
                    throw Error(t, "expected a number but found '" + t.Text + "'");
                string text = t.Text.TrimEnd('f', 'F');
                if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    throw Error(t, "bad number '" + t.Text + "'");
                return negative ? -value : value;
            }
        }

        private static StubEffectException Error(Token at, string message) =>
            new StubEffectException("line " + at.Line + ": " + message);

        public static StubEffect Parse(string source)
        {
            var reader = new Reader(Tokenize(source));
            var effect = new StubEffect();
            var samplers = new Dictionary<string, string>(); // sampler name -> texture name

            while (!reader.AtEnd)
            {
                Token first = reader.Peek();
                switch (first.Text)
                {
                    case "technique":
                        reader.Next();
                        effect.Techniques.Add(ParseTechnique(reader, effect, samplers, first));
                        break;
                    case "sampler":
                    case "sampler2D":
                    case "SamplerState":
                        reader.Next();
                        ParseSampler(reader, effect, samplers);
                        break;
                    default:
                        // Every other top-level statement is read as a parameter declaration. A
                        // shader function, which a real effect file holds, therefore fails here:
                        // for "float4 PS(...)" the type and name are read, and then the expected
                        // ';' meets '('.
                        ParseParameter(reader, effect, samplers);
                        break;
                }
            }

            if (effect.Techniques.Count == 0)
                throw new StubEffectException("the effect declares no technique");
            return effect;
        }

        private static void ParseParameter(Reader reader, StubEffect effect, Dictionary<string, string> samplers)
        {
            Token typeToken = reader.Next();
            // Only these scalar, vector, 4x4 matrix and texture types are known. Types that real
            // HLSL accepts, such as int, other matrix sizes or structs, end here as unknown
            // declarations.
            StubParamKind kind = typeToken.Text switch
            {
                "bool" => StubParamKind.Bool,
                "float" => StubParamKind.Float,
                "float2" => StubParamKind.Float2,
                "float3" => StubParamKind.Float3,
                "float4" => StubParamKind.Float4,
                "float4x4" or "matrix" => StubParamKind.Float4x4,
                "texture" or "Texture" => StubParamKind.Texture,
                "texture2D" or "Texture2D" => StubParamKind.Texture2D,
                _ => throw Error(typeToken, "unknown declaration '" + typeToken.Text +
                    "' (expected bool, float, float2, float3, float4, float4x4, texture, sampler or technique)"),
            };

            Token nameToken = reader.Peek();
            var param = new StubParameter { Name = reader.Identifier("a parameter name"), Kind = kind };
            if (effect.Find(param.Name) != null || samplers.ContainsKey(param.Name))
                throw Error(nameToken, "'" + param.Name + "' is declared twice");

            if (reader.Accept("["))
            {
                Token countToken = reader.Peek();
                float count = reader.Number();
                if (count < 1 || count > 255 || count != Math.Floor(count))
                    throw Error(countToken, "array length must be a whole number from 1 to 255");
                if (param.IsTexture)
                    throw Error(countToken, "texture arrays are not supported");
                param.ArrayLength = (int)count;
                reader.Expect("]");
            }
            if (reader.Accept(":"))
                param.Semantic = reader.Identifier("a semantic");

            if (reader.Accept("="))
            {
                Token at = reader.Peek();
                if (param.IsTexture || param.ArrayLength > 0)
                    throw Error(at, "only single numeric parameters take an initial value");
                float[] values = ParseInitializer(reader, param);
                if (values.Length != param.Rows * param.Columns)
                    throw Error(at, "'" + param.Name + "' needs " + (param.Rows * param.Columns) +
                        " initial values, found " + values.Length);
                param.Initial = values;
            }
            reader.Expect(";");
            effect.Parameters.Add(param);
        }

        private static float[] ParseInitializer(Reader reader, StubParameter param)
        {
            var values = new List<float>();
            if (param.Kind == StubParamKind.Bool && (reader.Peek().Text == "true" || reader.Peek().Text == "false"))
            {
                values.Add(reader.Next().Text == "true" ? 1f : 0f);
                return values.ToArray();
            }
            string close = null;
            if (reader.Accept("{"))
                close = "}";
            else if (reader.Peek().Text.StartsWith("float", StringComparison.Ordinal) && reader.Peek(1).Text == "(")
            {
                reader.Next();
                reader.Next();
                close = ")";
            }
            if (close == null)
            {
                values.Add(reader.Number());
                return values.ToArray();
            }
            do
            {
                values.Add(reader.Number());
            } while (reader.Accept(","));
            reader.Expect(close);
            return values.ToArray();
        }

        private static void ParseSampler(Reader reader, StubEffect effect, Dictionary<string, string> samplers)
        {
            Token nameToken = reader.Peek();
            string name = reader.Identifier("a sampler name");
            if (effect.Find(name) != null || samplers.ContainsKey(name))
                throw Error(nameToken, "'" + name + "' is declared twice");
            reader.Expect("=");
            reader.Expect("sampler_state");
            reader.Expect("{");
            string texture = null;
            while (!reader.Accept("}"))
            {
                string state = reader.Identifier("a sampler state");
                reader.Expect("=");
                if (state.Equals("Texture", StringComparison.OrdinalIgnoreCase))
                {
                    string close = reader.Accept("<") ? ">" : reader.Accept("(") ? ")" : null;
                    Token textureToken = reader.Peek();
                    texture = reader.Identifier("a texture name");
                    StubParameter p = effect.Find(texture);
                    if (p == null || !p.IsTexture)
                        throw Error(textureToken, "'" + texture + "' is not a texture declared above");
                    if (close != null)
                        reader.Expect(close);
                }
                else
                {
                    // Filter and address states have no effect in the stand-in.
                    while (!reader.AtEnd && reader.Peek().Text != ";")
                        reader.Next();
                }
                reader.Expect(";");
            }
            reader.Expect(";");
            if (texture == null)
                throw Error(nameToken, "sampler '" + name + "' names no Texture");
            samplers[name] = texture;
        }

        private static StubTechnique ParseTechnique(Reader reader, StubEffect effect, Dictionary<string, string> samplers, Token at)
        {
            var technique = new StubTechnique { Name = reader.Identifier("a technique name") };
            if (effect.Techniques.Exists(t => t.Name == technique.Name))
                throw Error(at, "technique '" + technique.Name + "' is declared twice");
            reader.Expect("{");
            while (!reader.Accept("}"))
            {
                Token passToken = reader.Expect("pass");
                var pass = new StubPass { Name = reader.Identifier("a pass name") };
                reader.Expect("{");
                while (!reader.Accept("}"))
                {
                    Token key = reader.Next();
                    reader.Expect("=");
                    // A pass takes only Position and Color, each once. Real effect passes name
                    // VertexShader and PixelShader with compile and may set render states such as
                    // blending, and none of these are accepted here.
                    if (key.Text == "Position" && pass.Position == null)
                        pass.Position = ParsePosition(reader, effect);
                    else if ((key.Text == "Color" || key.Text == "Colour") && pass.Color == null)
                        pass.Color = ParseColor(reader, effect, samplers);
                    else
                        throw Error(key, "a pass holds one 'Position = ...;' and one 'Color = ...;', found '" + key.Text + "'");
                    reader.Expect(";");
                }
                if (pass.Position == null || pass.Color == null)
                    throw Error(passToken, "pass '" + pass.Name + "' needs both Position and Color");
                technique.Passes.Add(pass);
            }
            if (technique.Passes.Count == 0)
                throw Error(at, "technique '" + technique.Name + "' has no pass");
            return technique;
        }

        private static StubParameter Require(Reader reader, StubEffect effect, string what, params StubParamKind[] kinds)
        {
            Token t = reader.Peek();
            string name = reader.Identifier(what);
            StubParameter p = effect.Find(name);
            if (p == null)
                throw Error(t, "'" + name + "' is not a parameter declared above");
            if (Array.IndexOf(kinds, p.Kind) < 0)
                throw Error(t, "'" + name + "' should be " + what);
            return p;
        }

        private static StubPosition ParsePosition(Reader reader, StubEffect effect)
        {
            var position = new StubPosition();
            Token source = reader.Next();
            switch (source.Text)
            {
                case "POSITION":
                case "POSITION0":
                    position.Source = StubPositionSource.Position;
                    break;
                case "SKIN":
                {
                    position.Source = StubPositionSource.Skin;
                    reader.Expect("(");
                    Token at = reader.Peek();
                    StubParameter bones = Require(reader, effect, "a float4x4 array", StubParamKind.Float4x4);
                    if (bones.ArrayLength == 0)
                        throw Error(at, "'" + bones.Name + "' should be a float4x4 array");
                    position.Arguments.Add(bones.Name);
                    reader.Expect(")");
                    break;
                }
                case "BILLBOARD":
                    position.Source = StubPositionSource.Billboard;
                    reader.Expect("(");
                    position.Arguments.Add(RequireSingle(reader, effect, "a float4x4 (world)", StubParamKind.Float4x4).Name);
                    reader.Expect(",");
                    position.Arguments.Add(RequireSingle(reader, effect, "a float4x4 (view-projection)", StubParamKind.Float4x4).Name);
                    reader.Expect(",");
                    position.Arguments.Add(RequireSingle(reader, effect, "a float3 (view direction)", StubParamKind.Float3, StubParamKind.Float4).Name);
                    reader.Expect(",");
                    position.Arguments.Add(RequireSingle(reader, effect, "a float (width)", StubParamKind.Float).Name);
                    reader.Expect(",");
                    position.Arguments.Add(RequireSingle(reader, effect, "a float (height)", StubParamKind.Float).Name);
                    reader.Expect(")");
                    return position; // the view-projection is already part of it
                default:
                    throw Error(source, "Position must start with POSITION, SKIN(...) or BILLBOARD(...), found '" + source.Text + "'");
            }
            while (reader.Accept("*"))
                position.Matrices.Add(RequireSingle(reader, effect, "a float4x4", StubParamKind.Float4x4).Name);
            return position;
        }

        private static StubParameter RequireSingle(Reader reader, StubEffect effect, string what, params StubParamKind[] kinds)
        {
            Token t = reader.Peek();
            StubParameter p = Require(reader, effect, what, kinds);
            if (p.ArrayLength != 0)
                throw Error(t, "'" + p.Name + "' should be " + what + ", not an array");
            return p;
        }

        private static List<StubColorFactor> ParseColor(Reader reader, StubEffect effect, Dictionary<string, string> samplers)
        {
            var factors = new List<StubColorFactor>();
            do
            {
                Token t = reader.Peek();
                if (t.Text == "float4" && reader.Peek(1).Text == "(")
                {
                    reader.Next();
                    reader.Next();
                    var values = new float[4];
                    for (int i = 0; i < 4; i++)
                    {
                        if (i > 0)
                            reader.Expect(",");
                        values[i] = reader.Number();
                    }
                    reader.Expect(")");
                    factors.Add(new StubColorFactor { Kind = StubColorFactorKind.Constant, Constant = values });
                }
                else if (t.Text == "tex2D")
                {
                    reader.Next();
                    reader.Expect("(");
                    Token nameToken = reader.Peek();
                    string name = reader.Identifier("a texture or sampler");
                    if (samplers.TryGetValue(name, out string texture))
                        name = texture;
                    StubParameter p = effect.Find(name);
                    if (p == null || !p.IsTexture)
                        throw Error(nameToken, "'" + name + "' is not a texture or sampler declared above");
                    if (reader.Accept(","))
                        reader.Expect("TEXCOORD0");
                    reader.Expect(")");
                    factors.Add(new StubColorFactor { Kind = StubColorFactorKind.Texture, Name = p.Name });
                }
                else
                {
                    StubParameter p = RequireSingle(reader, effect, "a float4 or float", StubParamKind.Float4, StubParamKind.Float);
                    factors.Add(new StubColorFactor { Kind = StubColorFactorKind.Parameter, Name = p.Name });
                }
            } while (reader.Accept("*"));
            return factors;
        }

        private static List<Token> Tokenize(string source)
        {
            var tokens = new List<Token>();
            int line = 1;
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                if (c == '\n')
                {
                    line++;
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < source.Length && source[i + 1] == '/')
                {
                    while (i < source.Length && source[i] != '\n')
                        i++;
                }
                else if (c == '/' && i + 1 < source.Length && source[i + 1] == '*')
                {
                    int end = source.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                        throw new StubEffectException("line " + line + ": unclosed /* comment");
                    for (int k = i; k < end; k++)
                        if (source[k] == '\n')
                            line++;
                    i = end + 2;
                }
                else if (c == '#')
                {
                    // Any '#' line is rejected, whereas the real effect compiler runs a C-style
                    // preprocessor, so #include, #define and #if cannot be used in these files.
                    throw new StubEffectException("line " + line + ": preprocessor lines are not supported by the stand-in");
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < source.Length && (char.IsLetterOrDigit(source[i]) || source[i] == '_'))
                        i++;
                    tokens.Add(new Token { Text = source.Substring(start, i - start), Line = line });
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < source.Length && char.IsDigit(source[i + 1])))
                {
                    int start = i;
                    while (i < source.Length && (char.IsDigit(source[i]) || source[i] == '.'))
                        i++;
                    if (i < source.Length && (source[i] == 'e' || source[i] == 'E'))
                    {
                        i++;
                        if (i < source.Length && (source[i] == '+' || source[i] == '-'))
                            i++;
                        while (i < source.Length && char.IsDigit(source[i]))
                            i++;
                    }
                    if (i < source.Length && (source[i] == 'f' || source[i] == 'F'))
                        i++;
                    tokens.Add(new Token { Text = source.Substring(start, i - start), Line = line, IsNumber = true });
                }
                else if ("{}()[];,=*:<>-+".IndexOf(c) >= 0)
                {
                    tokens.Add(new Token { Text = c.ToString(), Line = line });
                    i++;
                }
                else
                {
                    throw new StubEffectException("line " + line + ": unexpected character '" + c + "'");
                }
            }
            return tokens;
        }
    }
}
