// Xploit's lighting, shared by XSceneShader and XSkinnedShader, which declare the parameters it reads.

sampler TextureSampler = sampler_state { texture = <xTexture>; magfilter = LINEAR; minfilter = LINEAR; mipfilter = LINEAR; AddressU = wrap; AddressV = wrap; };
sampler ShadowMapSampler = sampler_state { texture = <xShadowMap>; magfilter = POINT; minfilter = POINT; mipfilter = POINT; AddressU = clamp; AddressV = clamp; };
sampler ShapeSampler = sampler_state { texture = <xLightShapeTexture>; magfilter = LINEAR; minfilter = LINEAR; mipfilter = LINEAR; AddressU = clamp; AddressV = clamp; };

struct SceneVertex
{
    float4 LightPosition : TEXCOORD0;
    float2 TexCoords : TEXCOORD1;
    float3 Normal : TEXCOORD2;
    float3 WorldPosition : TEXCOORD3;
    float Depth : TEXCOORD4;
};

// Light reaching the pixel: the light's power through its shape texture, nothing where the shadow
// map holds a nearer depth or outside the light's view, plus the ambient light.
float Intensity(SceneVertex PSIn)
{
    float2 lightTexCoords = PSIn.LightPosition.xy / PSIn.LightPosition.w * float2(0.5, -0.5) + 0.5;
    float lightDepth = PSIn.LightPosition.z / PSIn.LightPosition.w;
    float diffuse = saturate(dot(normalize(xLightPos - PSIn.WorldPosition), PSIn.Normal)) * xLightPower
                  * tex2D(ShapeSampler, lightTexCoords).r;
    if (any(saturate(lightTexCoords) != lightTexCoords) || tex2D(ShadowMapSampler, lightTexCoords).r < lightDepth - 0.005)
        diffuse = 0;
    float3 reflected = reflect(normalize(PSIn.WorldPosition - xLightPos), PSIn.Normal);
    float specular = pow(saturate(dot(reflected, normalize(xCameraPos - PSIn.WorldPosition))), 16) * diffuse;
    return diffuse + specular + xAmbient;
}

float4 ShadowedScenePS(SceneVertex PSIn) : COLOR0
{
    float4 baseColor = xSolidBrown ? float4(0.5, 0.3, 0.1, 1) : tex2D(TextureSampler, PSIn.TexCoords);
    return float4(baseColor.rgb * Intensity(PSIn), baseColor.a);
}

float4 DepthIntensityPS(SceneVertex PSIn) : COLOR0
{
    return float4(PSIn.Depth, saturate(Intensity(PSIn)), 0, 1);
}

struct ShadowVertex
{
    float4 Position : POSITION;
    float4 Position2D : TEXCOORD0;
};

float4 ShadowMapPS(ShadowVertex PSIn) : COLOR0
{
    return PSIn.Position2D.z / PSIn.Position2D.w;
}
