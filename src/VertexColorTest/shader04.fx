// The ship (VerySimple), the particles (Billboard) and the shield (TransformVertexColor).
float4x4 WorldViewProj;
float3 sunVector;
texture meshTexture;
texture bumpMap;
texture damageMap;

sampler meshSampler = sampler_state { Texture = <meshTexture>; MinFilter = Linear; MagFilter = Linear; };
sampler bumpSampler = sampler_state { Texture = <bumpMap>; MinFilter = Linear; MagFilter = Linear; };
sampler damageSampler = sampler_state { Texture = <damageMap>; MinFilter = Linear; MagFilter = Linear; };
sampler particleSampler : register(s0);

struct VS_OUT
{
    float4 pos : POSITION;
    float2 tex : TEXCOORD0;
    float3 normal : TEXCOORD1;
    float4 color : COLOR0;
};

VS_OUT vsMesh(float4 pos : POSITION, float3 normal : NORMAL, float2 tex : TEXCOORD0)
{
    VS_OUT o;
    o.pos = mul(pos, WorldViewProj);
    o.tex = tex;
    o.normal = normal;
    o.color = float4(1, 1, 1, 1);
    return o;
}

VS_OUT vsPoint(float4 pos : POSITION, float4 color : COLOR0)
{
    VS_OUT o;
    o.pos = mul(pos, WorldViewProj);
    o.tex = float2(0, 0);
    o.normal = float3(0, 0, 0);
    o.color = color;
    return o;
}

// The ship, lit by sunVector through the normals perturbed by bumpMap.
float4 psShip(VS_OUT i) : COLOR
{
    float3 normal = normalize(i.normal + tex2D(bumpSampler, i.tex).xyz * 2 - 1);
    float light = saturate(dot(normal, normalize(sunVector))) * 0.8 + 0.2;
    return float4(light, light, light, 1);
}

// The particles: point sprites with the texture of stage 0.
float4 psParticle(VS_OUT i) : COLOR
{
    return tex2D(particleSampler, i.tex) * i.color;
}

// The shield: meshTexture, with damageMap glowing by the hit value kept in the normal's x.
float4 psShield(VS_OUT i) : COLOR
{
    float glow = saturate(i.normal.x);
    return tex2D(meshSampler, i.tex) + tex2D(damageSampler, i.tex) * glow;
}

technique VerySimple
{
    pass P0
    {
        VertexShader = compile vs_2_0 vsMesh();
        PixelShader = compile ps_2_0 psShip();
    }
}

technique Billboard
{
    pass P0
    {
        VertexShader = compile vs_2_0 vsPoint();
        PixelShader = compile ps_2_0 psParticle();
    }
}

technique TransformVertexColor
{
    pass P0
    {
        VertexShader = compile vs_2_0 vsMesh();
        PixelShader = compile ps_2_0 psShield();
    }
}
