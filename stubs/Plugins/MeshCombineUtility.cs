// Small working replacement for MeshCombineUtility of Unity's standard assets, written for this
// game from its callers; not Unity's code. Merges mesh instances into one mesh in a common space.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>
    /// One mesh holding every instance's submesh, its vertices and normals moved by the instance's
    /// matrix. Triangle lists are kept as lists; strips are not generated.
    /// </summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<Color> colors = new List<Color>();
        List<int> triangles = new List<int>();
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh == null)
            {
                continue;
            }
            Vector3[] v = combine.mesh.vertices;
            Vector3[] n = combine.mesh.normals;
            Vector2[] t = combine.mesh.uv;
            Color[] c = combine.mesh.colors;
            int offset = vertices.Count;
            for (int i = 0; i < v.Length; i++)
            {
                vertices.Add(combine.transform.MultiplyPoint(v[i]));
                normals.Add(i < n.Length ? combine.transform.MultiplyVector(n[i]).normalized : Vector3.up);
                uv.Add(i < t.Length ? t[i] : Vector2.zero);
                colors.Add(i < c.Length ? c[i] : Color.white);
            }
            foreach (int index in combine.mesh.GetTriangles(combine.subMeshIndex))
            {
                triangles.Add(index + offset);
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = "Combined Mesh";
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();
        mesh.colors = colors.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
