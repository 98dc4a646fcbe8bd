// STAND-IN for the Windows-only effect compiler: this is not real HLSL. It is the placeholder
// source that stubs/EffectPipeline (StubEffectProcessor) turns into an OpenGL MonoGame effect,
// holding only what the game needs: the parameters and technique that src/Water.cs sets, and how
// the position is made. No waves, reflection or bump mapping: one flat sea colour.

float4x4 WorldViewProjection;
float4x4 ReflectionViewProjection;
texture ReflectionMap;
texture WaterBumpMap;
float WaveLength;
float WaveHeight;
float Time;
float WindForce;
float3 WindDirection;
float3 LightDirection;
float3 CameraPosition;
float4 ambientLightColor;
float4 diffuseLightColor;
float4 specularLightColor;
float specularPower;
float rippleStrength;

technique Water
{
    pass P0
    {
        Position = POSITION * WorldViewProjection;
        Color = float4(0.1, 0.3, 0.55, 1);
    }
}
