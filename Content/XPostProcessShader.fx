// Xploit's post-processing: one technique per ShaderType, each a pixel shader over the captured
// scene (xScreenTexture) and the depth/intensity capture (xDITexture: depth in red, light intensity
// in green). xScreenX and xScreenY are one texel; xScaleFactor is the effect's strength.

texture xScreenTexture;
texture xDITexture;
float xScreenX;
float xScreenY;
float xScaleFactor;

sampler ScreenSampler = sampler_state { texture = <xScreenTexture>; magfilter = POINT; minfilter = POINT; mipfilter = POINT; AddressU = clamp; AddressV = clamp; };
sampler DISampler = sampler_state { texture = <xDITexture>; magfilter = POINT; minfilter = POINT; mipfilter = POINT; AddressU = clamp; AddressV = clamp; };

float Grey(float4 color)
{
    return dot(color.rgb, float3(0.3, 0.59, 0.11));
}

// How sharply the depth changes around the texel: above 1 on an object's outline.
float Edge(float2 t)
{
    float2 dx = float2(xScreenX, 0), dy = float2(0, xScreenY);
    return abs(4 * tex2D(DISampler, t).r - tex2D(DISampler, t + dx).r - tex2D(DISampler, t - dx).r
               - tex2D(DISampler, t + dy).r - tex2D(DISampler, t - dy).r) * 100 * xScaleFactor;
}

float4 NonePS(float2 t : TEXCOORD0) : COLOR0
{
    return tex2D(ScreenSampler, t);
}

float4 ToonShadedPS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(round(color.rgb * 3) / 3 * step(Edge(t), 1), color.a);
}

float4 OutlinedPS(float2 t : TEXCOORD0) : COLOR0
{
    return tex2D(ScreenSampler, t) * step(Edge(t), 1);
}

// Pencil on paper: strokes on the outlines, hatching where little light falls.
float4 SketchedPS(float2 t : TEXCOORD0) : COLOR0
{
    float hatch = (frac((t.x / xScreenX + t.y / xScreenY) / 6) < 0.5 && tex2D(DISampler, t).g < 0.5) ? 0.6 : 1;
    float shade = saturate(1 - Edge(t)) * hatch;
    return float4(shade, shade, shade, 1);
}

float4 BlackAndWhitePS(float2 t : TEXCOORD0) : COLOR0
{
    float shade = step(0.5, Grey(tex2D(ScreenSampler, t)) * xScaleFactor);
    return float4(shade, shade, shade, 1);
}

float4 GreyScalePS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(lerp(color.rgb, Grey(color), saturate(xScaleFactor)), color.a);
}

float4 EmbossedPS(float2 t : TEXCOORD0) : COLOR0
{
    float2 d = float2(xScreenX, xScreenY);
    float shade = 0.5 + (Grey(tex2D(ScreenSampler, t - d)) - Grey(tex2D(ScreenSampler, t + d))) * 2 * xScaleFactor;
    return float4(shade, shade, shade, 1);
}

float4 BlurPS(float2 t : TEXCOORD0) : COLOR0
{
    float2 dx = float2(xScreenX, 0) * xScaleFactor, dy = float2(0, xScreenY) * xScaleFactor;
    return (tex2D(ScreenSampler, t) + tex2D(ScreenSampler, t + dx) + tex2D(ScreenSampler, t - dx)
            + tex2D(ScreenSampler, t + dy) + tex2D(ScreenSampler, t - dy)) / 5;
}

// The picture wobbles and its colours turn.
float4 DruggedPS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t + float2(sin(t.y * 40), cos(t.x * 40)) * 0.01 * xScaleFactor);
    return float4(color.gbr, color.a);
}

float4 MRedPS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(color.r, color.gb * saturate(1 - 0.5 * xScaleFactor), color.a);
}

float4 MBluePS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(color.rg * saturate(1 - 0.5 * xScaleFactor), color.b, color.a);
}

float4 MGreenPS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(color.r * saturate(1 - 0.5 * xScaleFactor), color.g, color.b * saturate(1 - 0.5 * xScaleFactor), color.a);
}

float4 NegativePS(float2 t : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, t);
    return float4(1 - color.rgb, color.a);
}

technique None { pass Pass0 { PixelShader = compile ps_2_0 NonePS(); } }
technique ToonShaded { pass Pass0 { PixelShader = compile ps_2_0 ToonShadedPS(); } }
technique Outlined { pass Pass0 { PixelShader = compile ps_2_0 OutlinedPS(); } }
technique Sketched { pass Pass0 { PixelShader = compile ps_2_0 SketchedPS(); } }
technique BlackAndWhite { pass Pass0 { PixelShader = compile ps_2_0 BlackAndWhitePS(); } }
technique GreyScale { pass Pass0 { PixelShader = compile ps_2_0 GreyScalePS(); } }
technique Embossed { pass Pass0 { PixelShader = compile ps_2_0 EmbossedPS(); } }
technique Blur { pass Pass0 { PixelShader = compile ps_2_0 BlurPS(); } }
technique Drugged { pass Pass0 { PixelShader = compile ps_2_0 DruggedPS(); } }
technique MRed { pass Pass0 { PixelShader = compile ps_2_0 MRedPS(); } }
technique MBlue { pass Pass0 { PixelShader = compile ps_2_0 MBluePS(); } }
technique MGreen { pass Pass0 { PixelShader = compile ps_2_0 MGreenPS(); } }
technique Negative { pass Pass0 { PixelShader = compile ps_2_0 NegativePS(); } }
