// Xploit's skinned shader: XSceneShader's passes and lighting for a mesh whose vertices carry bone
// indices and weights. The bones already hold the model's world transform.

float4x4 xBones[60];
float4x4 xViewProjection;
float4x4 xLightsViewProjection;
float3 xLightPos;
float xLightPower;
float xAmbient;
float3 xCameraPos;
texture xShadowMap;
texture xTexture;
bool xSolidBrown;
texture xLightShapeTexture;

#include "XLighting.fxh"

float4x4 Skin(float4 indices, float4 weights)
{
    float4x4 skin = 0;
    for (int i = 0; i < 4; i++)
        skin += xBones[indices[i]] * weights[i];
    return skin;
}

SceneVertex SkinnedVS(float4 inPos : POSITION, float3 inNormal : NORMAL, float2 inTexCoords : TEXCOORD0,
                      float4 inIndices : BLENDINDICES0, float4 inWeights : BLENDWEIGHT0, out float4 outPos : POSITION)
{
    SceneVertex Output;
    float4x4 skin = Skin(inIndices, inWeights);
    float4 worldPosition = mul(inPos, skin);
    outPos = mul(worldPosition, xViewProjection);
    Output.LightPosition = mul(worldPosition, xLightsViewProjection);
    Output.TexCoords = inTexCoords;
    Output.Normal = normalize(mul(inNormal, (float3x3)skin));
    Output.WorldPosition = worldPosition.xyz;
    Output.Depth = outPos.z / outPos.w;
    return Output;
}

ShadowVertex SkinnedShadowMapVS(float4 inPos : POSITION, float4 inIndices : BLENDINDICES0, float4 inWeights : BLENDWEIGHT0)
{
    ShadowVertex Output;
    Output.Position = mul(mul(inPos, Skin(inIndices, inWeights)), xLightsViewProjection);
    Output.Position2D = Output.Position;
    return Output;
}

technique DepthIntensity
{
    pass Pass0 { VertexShader = compile vs_3_0 SkinnedVS(); PixelShader = compile ps_3_0 DepthIntensityPS(); }
}

technique ShadowMap
{
    pass Pass0 { VertexShader = compile vs_2_0 SkinnedShadowMapVS(); PixelShader = compile ps_2_0 ShadowMapPS(); }
}

technique ShadowedScene
{
    pass Pass0 { VertexShader = compile vs_3_0 SkinnedVS(); PixelShader = compile ps_3_0 ShadowedScenePS(); }
}
