// STAND-IN for the Windows-only effect compiler: this is not real HLSL. It is the placeholder
// source that stubs/EffectPipeline (StubEffectProcessor) turns into an OpenGL MonoGame effect,
// holding only what the game needs: the parameters and technique that src/Ship.cs (rope ladder)
// and src/Material.cs set, and how the position is made. One flat colour.

float4x4 World;
float4x4 ViewProjection;
bool TextureEnabled;                               // Material.ChangeEffectUsedByModel
texture Texture;

technique RopeLadder
{
    pass P0
    {
        Position = POSITION * World * ViewProjection;
        Color = float4(0.55, 0.42, 0.25, 1);               // rope
    }
}
