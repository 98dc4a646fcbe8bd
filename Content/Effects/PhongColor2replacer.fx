// STAND-IN for the Windows-only effect compiler: this is not real HLSL. It is the placeholder
// source that stubs/EffectPipeline (StubEffectProcessor) turns into an OpenGL MonoGame effect,
// holding only what the game needs: the parameters and techniques that src/Ship.cs (the hull) and
// src/Material.cs set, and how the position is made. No lighting: one flat colour.

float4x4 World;
float4x4 WorldStatic;
float4x4 WorldCameraViewProjection;
float3 CameraPosition;
float3 directionToLight;
float4 ambientLightColor;
float4 diffuseLightColor;
float4 specularLightColor;
float specularPower;
float specularIntensity;
float4 PrimaryColor = float4(0.6, 0.15, 0.1, 1);   // the player's colour, set by Ship.Draw
bool TextureEnabled;                               // Material.ChangeEffectUsedByModel
texture Texture;

technique PerPixelDiffuseAndPhongWithColorReplacement
{
    pass P0
    {
        Position = POSITION * WorldCameraViewProjection;
        Color = PrimaryColor;
    }
}

technique PerPixelDiffuseAndPhong
{
    pass P0
    {
        Position = POSITION * WorldCameraViewProjection;
        Color = float4(0.45, 0.3, 0.15, 1);                // wood
    }
}
