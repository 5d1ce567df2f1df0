// Xploit's scene shader: the shadow map seen from the light, the camera's depth and light
// intensity, and the shadowed scene.

float4x4 xWorldViewProjection;
float4x4 xWorld;
float4x4 xViewProjection;
float4x4 xLightsWorldViewProjection;
float3 xLightPos;
float xLightPower;
float xAmbient;
float3 xCameraPos;
texture xShadowMap;
texture xTexture;
bool xSolidBrown;
texture xLightShapeTexture;

#include "XLighting.fxh"

SceneVertex SceneVS(float4 inPos : POSITION, float3 inNormal : NORMAL, float2 inTexCoords : TEXCOORD0,
                    out float4 outPos : POSITION)
{
    SceneVertex Output;
    float4 worldPosition = mul(inPos, xWorld);
    outPos = mul(inPos, xWorldViewProjection);
    Output.LightPosition = mul(inPos, xLightsWorldViewProjection);
    Output.TexCoords = inTexCoords;
    Output.Normal = normalize(mul(inNormal, (float3x3)xWorld));
    Output.WorldPosition = worldPosition.xyz;
    float4 cameraPosition = mul(worldPosition, xViewProjection);
    Output.Depth = cameraPosition.z / cameraPosition.w;
    return Output;
}

ShadowVertex ShadowMapVS(float4 inPos : POSITION)
{
    ShadowVertex Output;
    Output.Position = mul(inPos, xLightsWorldViewProjection);
    Output.Position2D = Output.Position;
    return Output;
}

technique DepthIntensity
{
    pass Pass0 { VertexShader = compile vs_3_0 SceneVS(); PixelShader = compile ps_3_0 DepthIntensityPS(); }
}

technique ShadowMap
{
    pass Pass0 { VertexShader = compile vs_2_0 ShadowMapVS(); PixelShader = compile ps_2_0 ShadowMapPS(); }
}

technique ShadowedScene
{
    pass Pass0 { VertexShader = compile vs_3_0 SceneVS(); PixelShader = compile ps_3_0 ShadowedScenePS(); }
}
