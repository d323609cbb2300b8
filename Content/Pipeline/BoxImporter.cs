using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;

/// <summary>
/// Placeholder models: each line "Name Size X Y Z" of a .box file becomes a box (with normals)
/// under a node, so a bone, Name, that the box turns about and that stands at X Y Z; an empty
/// file is one box of size 400 named after the file.
/// </summary>
[ContentImporter(".box", DefaultProcessor = "ModelProcessor", DisplayName = "Box Importer")]
public class BoxImporter : ContentImporter<NodeContent>
{
    public override NodeContent Import(string filename, ContentImporterContext context)
    {
        var root = new NodeContent { Identity = new ContentIdentity(filename) };
        var axes = new[] { Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ };
        var lines = File.ReadAllLines(filename).Where(l => l.Trim() != "")
            .DefaultIfEmpty(Path.GetFileNameWithoutExtension(filename) + " 400 0 0 0");
        foreach (var line in lines)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var f = w.Skip(1).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            var mb = MeshBuilder.StartMesh(w[0]);
            int normal = mb.CreateVertexChannel<Vector3>(VertexChannelNames.Normal());
            mb.SetMaterial(new BasicMaterialContent());
            // Four corners for each face (axis n), so that its normal is its own.
            for (int i = 0; i < 6; i++)
            {
                Vector3 n = axes[i % 3] * (i < 3 ? 1 : -1), u = axes[(i + 1) % 3], v = Vector3.Cross(n, u);
                foreach (var c in new[] { n - u - v, n + u - v, n + u + v, n - u + v })
                    mb.CreatePosition(c * f[0] / 2);
            }
            for (int i = 0; i < 6; i++)
            {
                mb.SetVertexChannelData(normal, axes[i % 3] * (i < 3 ? 1 : -1));
                // Clockwise seen from outside: XNA's front faces.
                foreach (int k in new[] { 0, 2, 1, 0, 3, 2 })
                    mb.AddTriangleVertex(4 * i + k);
            }
            var mesh = mb.FinishMesh();
            mesh.Transform = Matrix.CreateTranslation(f[1], f[2], f[3]);
            root.Children.Add(mesh);
        }
        return root;
    }
}
