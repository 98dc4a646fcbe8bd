// STAND-IN for MonoGame's effect compiler (EffectProcessor), which needs Windows tools (or Wine)
// and cannot run on this project's machines. It does not compile HLSL. It reads the small
// placeholder .fx files in Content/Effects (parameter declarations, techniques, and per pass which
// matrices make the position and which flat colour is drawn; see StubEffectParser for the syntax)
// and writes MonoGame's compiled-effect format (MGFX version 10, profile 0 = OpenGL) holding GLSL
// that transforms the geometry and draws one flat colour: no lighting, reflection or bump mapping.
using System;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace EffectPipeline
{
    /// <summary>
    /// Builds a placeholder effect (imported by MonoGame's EffectImporter) into an MGFX effect for
    /// the OpenGL platforms; the game loads it with Content.Load&lt;Effect&gt;.
    /// </summary>
    [ContentProcessor(DisplayName = "StubEffectProcessor")]
    public class StubEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));
            if (context != null && context.TargetPlatform != TargetPlatform.DesktopGL)
                throw new InvalidContentException(
                    "StubEffectProcessor writes OpenGL (DesktopGL) effects only, not " + context.TargetPlatform + ".",
                    input.Identity);

            StubEffect effect;
            try
            {
                effect = StubEffectParser.Parse(input.EffectCode ?? string.Empty);
            }
            catch (StubEffectException e)
            {
                throw new InvalidContentException(e.Message, input.Identity, e);
            }

            byte[] mgfx = MgfxWriter.Write(effect);
            context?.Logger.Log(string.Format("StubEffectProcessor: {0} techniques, {1} parameters, {2} bytes",
                effect.Techniques.Count, effect.Parameters.Count, mgfx.Length));
            return new CompiledEffectContent(mgfx);
        }
    }
}
