// Anaglyph.glsl: the pixel shader of the Anaglyph effect (technique Technique1, one pass), in GLSL
// for MonoGame DesktopGL. Content/EffectWriter.cs packs it, as it stands, into Anaglyph.xnb.
// It runs after SpriteBatch's own vertex shader, which hands on vFrontColor and vTexCoord0.
// Each "#define Name ps_uniforms_vec4[i].c" line is a float effect parameter (default 1).
// The eyes are bound here with layout(binding): were they effect samplers, EffectPass.Apply
// would clear GraphicsDevice.Textures[1], where the game puts the left eye.
#version 130
#extension GL_ARB_shading_language_420pack : require

uniform vec4 ps_uniforms_vec4[1];
#define Intensity ps_uniforms_vec4[0].x
#define Saturation ps_uniforms_vec4[0].y
#define Brightness ps_uniforms_vec4[0].z

layout(binding = 0) uniform sampler2D ps_s0; // right eye: the texture SpriteBatch draws
layout(binding = 1) uniform sampler2D ps_s1; // left eye: GraphicsDevice.Textures[1]
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

vec3 withSaturation(vec3 c)
{
    return mix(vec3(dot(c, vec3(0.299, 0.587, 0.114))), c, Saturation);
}

void main()
{
    vec4 right = texture2D(ps_s0, vTexCoord0.xy);
    vec3 r = withSaturation(right.rgb);
    vec3 l = withSaturation(texture2D(ps_s1, vTexCoord0.xy).rgb);
    // Intensity goes from the eyes simply blended to the full red/cyan anaglyph.
    vec3 c = mix((l + r) * 0.5, vec3(l.r, r.g, r.b), Intensity) * Brightness;
    gl_FragColor = vec4(c, right.a) * vFrontColor;
}
