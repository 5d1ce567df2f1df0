// Xploit's particle shader: one textured point sprite, which the device blends additively.

float4x4 xWorld;
float4x4 xViewProjection;
texture xTexture;

sampler SpriteSampler = sampler_state { texture = <xTexture>; magfilter = LINEAR; minfilter = LINEAR; mipfilter = LINEAR; AddressU = clamp; AddressV = clamp; };

void SpriteVS(float4 inPos : POSITION, float inSize : PSIZE, out float4 outPos : POSITION, out float outSize : PSIZE)
{
    outPos = mul(mul(inPos, xWorld), xViewProjection);
    outSize = inSize;
}

float4 SpritePS(float2 texCoords : TEXCOORD0) : COLOR0
{
    return tex2D(SpriteSampler, texCoords);
}

technique PointSprites
{
    pass Pass0
    {
        PointSpriteEnable = true;
        VertexShader = compile vs_2_0 SpriteVS();
        PixelShader = compile ps_2_0 SpritePS();
    }
}
