// STAND-IN for the Windows-only effect compiler: this is not real HLSL. It is the placeholder
// source that stubs/EffectPipeline (StubEffectProcessor) turns into an OpenGL MonoGame effect,
// holding only what the game needs: the effect of the skinned models (Models\Seagul,
// Models\Kracken), with the parameters and technique that src/Seagul.cs and src/Squid.cs set, and
// how the position is made. No lighting: one flat colour.

float4x4 Bones[59];        // the skin transforms; 59 as in the XNA 3.1 skinned-model sample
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
bool TextureEnabled;
texture Texture;           // a material texture the model may carry

technique AnimationPerPixelPhongTechnique
{
    pass P0
    {
        // Sum of Bones[BLENDINDICES0[i]] * BLENDWEIGHT0[i], then the matrix the game sets.
        Position = SKIN(Bones) * WorldCameraViewProjection;
        Color = float4(0.7, 0.7, 0.68, 1);
    }
}
