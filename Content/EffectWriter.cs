// EffectWriter.cs: the MSBuild task (run by Content/Anaglyph.targets) that packs a GLSL pixel
// shader into an XNB holding a MonoGame MGFX 10 effect for DesktopGL, the format that
// MonoGame.Framework's EffectReader and Effect read; mgfxc, which makes it otherwise, needs Windows.
// The effect has one technique with one pass: this pixel shader, no vertex shader, no render states.
// Each "#define Name ps_uniforms_vec4[i].c" line of the shader becomes a float parameter, default 1,
// kept in one constant buffer that MonoGame uploads to the GLSL array ps_uniforms_vec4.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

public class EffectWriter : Task
{
    [Required] public string Source { get; set; }
    [Required] public string Output { get; set; }
    [Required] public string Technique { get; set; }

    public override bool Execute()
    {
        string glsl = File.ReadAllText(Source);
        MatchCollection uniforms = Regex.Matches(glsl, @"#define (\w+) ps_uniforms_vec4\[(\d+)\]\.([xyzw])");
        var body = new MemoryStream();
        var w = new BinaryWriter(body);

        int rows = 0;
        foreach (Match m in uniforms)
            rows = Math.Max(rows, int.Parse(m.Groups[2].Value) + 1);
        w.Write(1);                                   // constant buffers
        w.Write("ps_uniforms_vec4");
        w.Write((short)(rows * 16));
        w.Write(uniforms.Count);
        for (int i = 0; i < uniforms.Count; i++)
        {
            w.Write(i);                               // parameter index, byte offset
            w.Write((ushort)(int.Parse(uniforms[i].Groups[2].Value) * 16 + "xyzw".IndexOf(uniforms[i].Groups[3].Value) * 4));
        }

        byte[] code = Encoding.ASCII.GetBytes(glsl);
        w.Write(1);                                   // shaders
        w.Write(false);                               // a pixel shader
        w.Write(code.Length);
        w.Write(code);
        w.Write((byte)0);                             // samplers: the shader binds its own
        w.Write((byte)1);                             // constant buffers used: 0
        w.Write((byte)0);
        w.Write((byte)0);                             // vertex attributes

        w.Write(uniforms.Count);                      // parameters
        foreach (Match m in uniforms)
        {
            w.Write((byte)0);                         // EffectParameterClass.Scalar
            w.Write((byte)3);                         // EffectParameterType.Single
            w.Write(m.Groups[1].Value);
            w.Write("");                              // semantic
            w.Write(0);                               // annotations
            w.Write((byte)1);                         // rows, columns
            w.Write((byte)1);
            w.Write(0);                               // elements, struct members
            w.Write(0);
            w.Write(1f);
        }

        w.Write(1);                                   // techniques
        w.Write(Technique);
        w.Write(0);
        w.Write(1);                                   // passes
        w.Write("Pass1");
        w.Write(0);
        w.Write(-1);                                  // vertex shader: none, SpriteBatch's stays
        w.Write(0);                                   // pixel shader
        w.Write(false);                               // blend, depth-stencil, rasterizer states
        w.Write(false);
        w.Write(false);
        w.Flush();
        byte[] effect = body.ToArray();

        int key = -2128831035;                        // FNV-1a, the effect cache key
        foreach (byte b in effect)
            key = (key ^ b) * 16777619;
        var xnb = new MemoryStream();
        var x = new BinaryWriter(xnb);
        x.Write(Encoding.ASCII.GetBytes("XNBd"));     // d: DesktopGL
        x.Write((byte)5);                             // XNB version, flags: uncompressed
        x.Write((byte)0);
        x.Write(0);                                   // file size, set below
        x.Write((byte)1);                             // type readers
        x.Write("Microsoft.Xna.Framework.Content.EffectReader, Microsoft.Xna.Framework.Graphics");
        x.Write(0);
        x.Write((byte)0);                             // shared resources
        x.Write((byte)1);                             // the asset: type reader 1
        x.Write(effect.Length + 14);
        x.Write(Encoding.ASCII.GetBytes("MGFX"));
        x.Write((byte)10);                            // MGFX version, profile 0: OpenGL
        x.Write((byte)0);
        x.Write(key);
        x.Write(effect);
        x.Write(Encoding.ASCII.GetBytes("MGFX"));
        x.Seek(6, SeekOrigin.Begin);
        x.Write((int)xnb.Length);

        Directory.CreateDirectory(Path.GetDirectoryName(Output));
        File.WriteAllBytes(Output, xnb.ToArray());
        return true;
    }
}
