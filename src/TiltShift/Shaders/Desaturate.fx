// Desaturate: blends each pixel toward its gray value.
// Saturation 1 leaves the picture as it is, 0 makes it gray; alpha is unchanged.
sampler2D input : register(s0);
float saturation : register(c0);

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 color = tex2D(input, uv);
    float gray = dot(color.rgb, float3(0.299, 0.587, 0.114));
    color.rgb = lerp(gray, color.rgb, saturation);
    return color;
}
