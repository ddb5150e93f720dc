// Stand-in for Managed DirectX 9: the D3DX mesh, read from text .x files or made as a sphere, with
// PositionNormalTextured vertices and 16-bit indices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.DirectX.Direct3D
{
    public struct ExtendedMaterial { }

    public struct IntersectInformation
    {
        public int FaceIndex;
        public float U, V, Dist;
    }

    public class Mesh
    {
        CustomVertex.PositionNormalTextured[] vertices;
        ushort[] indices;

        Mesh(CustomVertex.PositionNormalTextured[] vertices, ushort[] indices)
        {
            this.vertices = vertices;
            this.indices = indices;
        }

        public int NumberVertices { get { return vertices.Length; } }
        public int NumberFaces { get { return indices.Length / 3; } }

        /// <summary>
        /// Reads the Mesh block of a text .x file: its vertices and faces (polygons made into
        /// triangle fans), MeshTextureCoords and the number of materials in MeshMaterialList.
        /// </summary>
        public static Mesh FromFile(string filename, MeshFlags options, Device device, out ExtendedMaterial[] materials)
        {
            string text = File.ReadAllText(FileNames.resolve(filename));
            List<string> tokens = Regex.Matches(text, @"[A-Za-z_]\w*|[-+]?[\d.]+(?:[eE][-+]?\d+)?|\{")
                .Cast<Match>().Select(m => m.Value).ToList();
            int at = after(tokens, "Mesh", 0);
            var vertices = new CustomVertex.PositionNormalTextured[(int)number(tokens, ref at)];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i].X = number(tokens, ref at);
                vertices[i].Y = number(tokens, ref at);
                vertices[i].Z = number(tokens, ref at);
            }
            var indices = new List<ushort>();
            for (int faces = (int)number(tokens, ref at); faces > 0; faces--)
            {
                int corners = (int)number(tokens, ref at);
                ushort[] face = new ushort[corners];
                for (int i = 0; i < corners; i++)
                    face[i] = (ushort)number(tokens, ref at);
                for (int i = 2; i < corners; i++)
                    indices.AddRange(new[] { face[0], face[i - 1], face[i] });
            }
            at = after(tokens, "MeshTextureCoords", at);
            if (at > 0)
            {
                int count = (int)number(tokens, ref at);
                for (int i = 0; i < count; i++)
                {
                    vertices[i].Tu = number(tokens, ref at);
                    vertices[i].Tv = number(tokens, ref at);
                }
            }
            at = after(tokens, "MeshMaterialList", 0);
            materials = new ExtendedMaterial[at > 0 ? (int)number(tokens, ref at) : 0];
            return new Mesh(vertices, indices.ToArray());
        }

        // The position behind the opening brace of the first block of that name from start on, or 0.
        static int after(List<string> tokens, string block, int start)
        {
            int at = tokens.IndexOf(block, start);
            return at < 0 ? 0 : tokens.IndexOf("{", at) + 1;
        }

        static float number(List<string> tokens, ref int at)
        {
            return float.Parse(tokens[at++], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A pole on each end of the Z axis and stacks - 1 rings of slices vertices between them,
        /// normals pointing out.
        /// </summary>
        public static Mesh Sphere(Device device, float radius, int slices, int stacks)
        {
            var vertices = new CustomVertex.PositionNormalTextured[slices * (stacks - 1) + 2];
            for (int i = 0; i < vertices.Length; i++)
            {
                int ring = i == 0 ? 0 : i == vertices.Length - 1 ? stacks : (i - 1) / slices + 1;
                double theta = ring * Math.PI / stacks;
                double phi = (i - 1) % slices * 2 * Math.PI / slices;
                vertices[i].Nx = (float)(Math.Sin(theta) * Math.Cos(phi));
                vertices[i].Ny = (float)(Math.Sin(theta) * Math.Sin(phi));
                vertices[i].Nz = (float)Math.Cos(theta);
                vertices[i].X = vertices[i].Nx * radius;
                vertices[i].Y = vertices[i].Ny * radius;
                vertices[i].Z = vertices[i].Nz * radius;
            }
            var indices = new List<ushort>();
            int last = vertices.Length - 1;
            for (int j = 0; j < slices; j++)
            {
                int next = (j + 1) % slices;
                indices.AddRange(new[] { 0, 1 + j, 1 + next }.Select(n => (ushort)n));
                for (int ring = 0; ring < stacks - 2; ring++)
                {
                    int a = 1 + ring * slices, b = a + slices;
                    indices.AddRange(new[] { a + j, b + j, a + next, a + next, b + j, b + next }.Select(n => (ushort)n));
                }
                indices.AddRange(new[] { last, last - slices + next, last - slices + j }.Select(n => (ushort)n));
            }
            return new Mesh(vertices, indices.ToArray());
        }

        public Mesh Clone(MeshFlags options, VertexFormats vertexFormat, Device device)
        {
            return new Mesh((CustomVertex.PositionNormalTextured[])vertices.Clone(), (ushort[])indices.Clone());
        }

        /// <summary>
        /// Each vertex normal is the sum of the normals of the faces that use it, normalized.
        /// </summary>
        public void ComputeNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int f = 0; f < indices.Length; f += 3)
            {
                Vector3 a = vertices[indices[f]].Position;
                Vector3 normal = Vector3.Cross(vertices[indices[f + 1]].Position - a, vertices[indices[f + 2]].Position - a);
                for (int k = 0; k < 3; k++)
                    sums[indices[f + k]] += normal;
            }
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 n = Vector3.Dot(sums[i], sums[i]) > 0 ? Vector3.Normalize(sums[i]) : sums[i];
                vertices[i].Nx = n.X;
                vertices[i].Ny = n.Y;
                vertices[i].Nz = n.Z;
            }
        }

        /// <summary>
        /// Hands out the mesh's own vertices, so what is written stays.
        /// </summary>
        public Array LockVertexBuffer(Type typeVertex, LockFlags flags, params int[] ranks)
        {
            return vertices;
        }

        public void UnlockVertexBuffer() { }

        public Array LockIndexBuffer(Type typeIndex, LockFlags flags, params int[] ranks)
        {
            return indices;
        }

        public void UnlockIndexBuffer() { }

        public void DrawSubset(int attributeId) { }

        public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation closestHit)
        {
            IntersectInformation[] hits;
            bool hit = Intersect(rayPos, rayDir, out hits);
            closestHit = hits.OrderBy(h => h.Dist).FirstOrDefault();
            return hit;
        }

        /// <summary>
        /// Tests the ray against every triangle, from either side (Moeller-Trumbore).
        /// </summary>
        public bool Intersect(Vector3 rayPos, Vector3 rayDir, out IntersectInformation[] allHits)
        {
            var hits = new List<IntersectInformation>();
            for (int f = 0; f < indices.Length / 3; f++)
            {
                Vector3 a = vertices[indices[f * 3]].Position;
                Vector3 edge1 = vertices[indices[f * 3 + 1]].Position - a;
                Vector3 edge2 = vertices[indices[f * 3 + 2]].Position - a;
                Vector3 p = Vector3.Cross(rayDir, edge2);
                float det = Vector3.Dot(edge1, p);
                if (det == 0)
                    continue;
                Vector3 s = rayPos - a;
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, edge1);
                float v = Vector3.Dot(rayDir, q) / det;
                float dist = Vector3.Dot(edge2, q) / det;
                if (u >= 0 && v >= 0 && u + v <= 1 && dist >= 0)
                    hits.Add(new IntersectInformation { FaceIndex = f, U = u, V = v, Dist = dist });
            }
            allHits = hits.ToArray();
            return allHits.Length > 0;
        }
    }
}
