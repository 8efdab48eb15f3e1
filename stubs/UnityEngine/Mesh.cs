// Stand-in for Unity's Mesh, CombineInstance and MeshFilter (UnityEngine), written for this game's
// build; not Unity's code. A mesh keeps real vertex data and submesh triangle lists, recalculates
// normals and bounds, and merges meshes; the getters hand out copies, as Unity's do.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] mesh_vertices = new Vector3[0];
        private Vector3[] mesh_normals = new Vector3[0];
        private Vector2[] mesh_uv = new Vector2[0];
        private Color[] mesh_colors = new Color[0];
        private List<int[]> submeshes = new List<int[]> { new int[0] };
        private Bounds mesh_bounds;

        public Mesh()
        {
            name = "";
        }

        /// <summary>Setting a different count resizes the other vertex channels; fewer vertices than the triangles use is refused.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])mesh_vertices.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                foreach (int[] triangles in submeshes)
                {
                    foreach (int index in triangles)
                    {
                        if (index >= v.Length)
                        {
                            Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                            return;
                        }
                    }
                }
                if (v.Length != mesh_vertices.Length)
                {
                    Array.Resize(ref mesh_normals, mesh_normals.Length == 0 ? 0 : v.Length);
                    Array.Resize(ref mesh_uv, mesh_uv.Length == 0 ? 0 : v.Length);
                    Array.Resize(ref mesh_colors, mesh_colors.Length == 0 ? 0 : v.Length);
                }
                mesh_vertices = (Vector3[])v.Clone();
                RecalculateBounds();
            }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])mesh_normals.Clone(); }
            set { SetChannel(ref mesh_normals, value, "normals"); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])mesh_uv.Clone(); }
            set { SetChannel(ref mesh_uv, value, "uv"); }
        }

        public Color[] colors
        {
            get { return (Color[])mesh_colors.Clone(); }
            set { SetChannel(ref mesh_colors, value, "colors"); }
        }

        private void SetChannel<T>(ref T[] channel, T[] value, string what)
        {
            T[] v = value ?? new T[0];
            if (v.Length != 0 && v.Length != mesh_vertices.Length)
            {
                Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            channel = (T[])v.Clone();
        }

        /// <summary>Setting it leaves one submesh.</summary>
        public int[] triangles
        {
            // The triangles property has only a setter in this stub. In Unity it also has a
            // getter, which returns the triangles of every submesh in one array.
            set
            {
                if (!CheckTriangles(value))
                {
                    return;
                }
                submeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return submeshes.Count; }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= submeshes.Count)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])submeshes[submesh].Clone();
        }

        private bool CheckTriangles(int[] triangles)
        {
            if (triangles == null)
            {
                return true;
            }
            if (triangles.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            foreach (int index in triangles)
            {
                if (index < 0 || index >= mesh_vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return false;
                }
            }
            return true;
        }

        public Bounds bounds
        {
            get { return mesh_bounds; }
        }

        public void RecalculateBounds()
        {
            if (mesh_vertices.Length == 0)
            {
                mesh_bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = mesh_vertices[0];
            Vector3 max = mesh_vertices[0];
            foreach (Vector3 v in mesh_vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            mesh_bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the area-weighted sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sum = new Vector3[mesh_vertices.Length];
            foreach (int[] t in submeshes)
            {
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = mesh_vertices[t[i]];
                    Vector3 b = mesh_vertices[t[i + 1]];
                    Vector3 c = mesh_vertices[t[i + 2]];
                    Vector3 n = Vector3.Cross(b - a, c - a);
                    sum[t[i]] += n;
                    sum[t[i + 1]] += n;
                    sum[t[i + 2]] += n;
                }
            }
            for (int i = 0; i < sum.Length; i++)
            {
                sum[i] = sum[i].sqrMagnitude > 0f ? sum[i].normalized : Vector3.zero;
            }
            mesh_normals = sum;
        }

        public void Clear()
        {
            mesh_vertices = new Vector3[0];
            mesh_normals = new Vector3[0];
            mesh_uv = new Vector2[0];
            mesh_colors = new Color[0];
            submeshes = new List<int[]> { new int[0] };
            mesh_bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            CombineMeshes(combine, true, true);
        }

        /// <summary>
        /// Replaces this mesh by the given meshes' submeshes, each moved by its matrix, as one
        /// submesh or one submesh per entry. Entries without a mesh are left out.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<CombineInstance> parts = new List<CombineInstance>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh != null && c.subMeshIndex >= 0 && c.subMeshIndex < c.mesh.subMeshCount)
                {
                    parts.Add(c);
                }
            }
            bool any_normals = parts.Exists(c => c.mesh.mesh_normals.Length > 0);
            bool any_uv = parts.Exists(c => c.mesh.mesh_uv.Length > 0);
            bool any_colors = parts.Exists(c => c.mesh.mesh_colors.Length > 0);
            List<Vector3> v = new List<Vector3>();
            List<Vector3> n = new List<Vector3>();
            List<Vector2> uv_list = new List<Vector2>();
            List<Color> color_list = new List<Color>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance c in parts)
            {
                Mesh m = c.mesh;
                Matrix4x4 matrix = useMatrices ? c.transform : Matrix4x4.identity;
                Matrix4x4 normal_matrix = matrix.inverse.transpose;
                int offset = v.Count;
                for (int i = 0; i < m.mesh_vertices.Length; i++)
                {
                    v.Add(matrix.MultiplyPoint(m.mesh_vertices[i]));
                    if (any_normals)
                    {
                        n.Add(i < m.mesh_normals.Length ? normal_matrix.MultiplyVector(m.mesh_normals[i]).normalized : Vector3.zero);
                    }
                    if (any_uv)
                    {
                        uv_list.Add(i < m.mesh_uv.Length ? m.mesh_uv[i] : new Vector2(0f, 0f));
                    }
                    if (any_colors)
                    {
                        color_list.Add(i < m.mesh_colors.Length ? m.mesh_colors[i] : new Color(1f, 1f, 1f, 1f));
                    }
                }
                int[] source = m.submeshes[c.subMeshIndex];
                int[] moved = new int[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    moved[i] = source[i] + offset;
                }
                if (mergeSubMeshes)
                {
                    merged.AddRange(moved);
                }
                else
                {
                    subs.Add(moved);
                }
            }
            Clear();
            mesh_vertices = v.ToArray();
            mesh_normals = n.ToArray();
            mesh_uv = uv_list.ToArray();
            mesh_colors = color_list.ToArray();
            submeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : subs;
            if (submeshes.Count == 0)
            {
                submeshes.Add(new int[0]);
            }
            RecalculateBounds();
        }

        internal override void AfterClone(Object original)
        {
            mesh_vertices = (Vector3[])mesh_vertices.Clone();
            mesh_normals = (Vector3[])mesh_normals.Clone();
            mesh_uv = (Vector2[])mesh_uv.Clone();
            mesh_colors = (Color[])mesh_colors.Clone();
            List<int[]> copy = new List<int[]>();
            foreach (int[] t in submeshes)
            {
                copy.Add((int[])t.Clone());
            }
            submeshes = copy;
        }

        /// <summary>A copy of this mesh that belongs to one MeshFilter.</summary>
        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.name = name + " Instance";
            copy.mesh_vertices = mesh_vertices;
            copy.mesh_normals = mesh_normals;
            copy.mesh_uv = mesh_uv;
            copy.mesh_colors = mesh_colors;
            copy.submeshes = submeshes;
            copy.mesh_bounds = mesh_bounds;
            copy.AfterClone(this);
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class MeshFilter : Component
    {
        private Mesh shared_mesh;
        private Mesh own_mesh;

        /// <summary>The first read gives this filter its own copy of the shared mesh, as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (shared_mesh == null)
                {
                    // This stub returns null when no mesh is set. Unity's MeshFilter.mesh instead
                    // creates a new mesh, assigns it and returns it.
                    return null;
                }
                if (!ReferenceEquals(shared_mesh, own_mesh))
                {
                    own_mesh = shared_mesh.Copy();
                    shared_mesh = own_mesh;
                }
                return shared_mesh;
            }
            set
            {
                shared_mesh = value;
                own_mesh = value;
            }
        }

        public Mesh sharedMesh
        {
            get { return shared_mesh; }
            set { shared_mesh = value; }
        }

        internal override void AfterClone(Object original)
        {
            own_mesh = null;
        }
    }
}
