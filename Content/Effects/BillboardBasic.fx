// STAND-IN for the Windows-only effect compiler: this is not real HLSL. It is the placeholder
// source that stubs/EffectPipeline (StubEffectProcessor) turns into an OpenGL MonoGame effect,
// holding only what the game needs: the parameters and technique that src/Billboard.cs sets, and
// how the position is made. It draws the billboard's texture, unlit.

float4x4 World;             // Matrix.CreateTranslation(position)
float4x4 ViewProjection;
float3 ViewDirection;       // the quad faces along this direction
float Width;
float Height;
texture Image;
sampler ImageSampler = sampler_state { Texture = <Image>; };

technique BillboardBasic
{
    pass P0
    {
        // The six vertices share one position; TEXCOORD0 picks the corner of a Width x Height quad.
        Position = BILLBOARD(World, ViewProjection, ViewDirection, Width, Height);
        Color = tex2D(ImageSampler);
    }
}
