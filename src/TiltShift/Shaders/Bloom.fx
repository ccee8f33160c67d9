// Bloom: the bloom combine on the one input, which brightens the picture toward white.
// BloomIntensity 0 with the rest at 1 leaves the picture as it is; alpha is unchanged.
sampler2D input : register(s0);
float bloomIntensity : register(c0);
float baseIntensity : register(c1);
float bloomSaturation : register(c2);
float baseSaturation : register(c3);

float3 AdjustSaturation(float3 color, float saturation)
{
    float gray = dot(color, float3(0.3, 0.59, 0.11));
    return lerp(gray, color, saturation);
}

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 color = tex2D(input, uv);
    float3 bloom = AdjustSaturation(color.rgb, bloomSaturation) * bloomIntensity;
    float3 base = AdjustSaturation(color.rgb, baseSaturation) * baseIntensity;

    // Darken the base where the bloom is bright so the sum does not burn out
    base *= 1 - saturate(bloom);
    color.rgb = base + bloom;
    return color;
}
