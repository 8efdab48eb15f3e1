// Stand-in for Unity's Renderer, MeshRenderer, TrailRenderer and LineRenderer (UnityEngine),
// written for this game's build; not Unity's code. Nothing is drawn; a renderer keeps its
// materials (handing out its own copies through `material`/`materials`, as Unity does), its
// enabled state and its world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool renderer_enabled = true;
        private Material[] shared_materials = { Material.CreateDefault() };
        private Material[] own_materials = new Material[0];

        /// <summary>Unity 3: a renderer is a Component with an enabled switch of its own.</summary>
        public bool enabled
        {
            get { return renderer_enabled; }
            set { renderer_enabled = value; }
        }

        /// <summary>The first material, made this renderer's own copy on first use.</summary>
        public Material material
        {
            get
            {
                if (shared_materials.Length == 0 || shared_materials[0] == null)
                {
                    return null;
                }
                return Own(0);
            }
            set { sharedMaterial = value; }
        }

        public Material sharedMaterial
        {
            get { return shared_materials.Length == 0 ? null : shared_materials[0]; }
            set
            {
                if (shared_materials.Length == 0)
                {
                    shared_materials = new Material[1];
                }
                shared_materials[0] = value;
            }
        }

        /// <summary>All materials, each made this renderer's own copy on first use; a new array each time.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared_materials.Length; i++)
                {
                    if (shared_materials[i] != null)
                    {
                        Own(i);
                    }
                }
                return (Material[])shared_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared_materials.Clone(); }
            set { shared_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        private Material Own(int index)
        {
            Material shared = shared_materials[index];
            foreach (Material m in own_materials)
            {
                if (ReferenceEquals(m, shared))
                {
                    return shared;
                }
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            shared_materials[index] = copy;
            List<Material> owned = new List<Material>(own_materials);
            owned.Add(copy);
            own_materials = owned.ToArray();
            return copy;
        }

        /// <summary>The world box of the MeshFilter's mesh, or a unit box at the position when there is none.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = go == null ? null : go.GetComponent(typeof(MeshFilter)) as MeshFilter;
                Mesh mesh = filter == null ? null : filter.sharedMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.one);
                }
                return WorldBounds(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        /// <summary>The axis-aligned box around a box carried by the matrix.</summary>
        internal static Bounds WorldBounds(Bounds local, Matrix4x4 matrix)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds world = new Bounds(matrix.MultiplyPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                world.Encapsulate(matrix.MultiplyPoint(corner));
            }
            return world;
        }

        /// <summary>True when the renderer is on and some enabled camera sees part of its bounds.</summary>
        public bool isVisible
        {
            get
            {
                if (!renderer_enabled || go == null || !go.active)
                {
                    return false;
                }
                Bounds b = bounds;
                foreach (Camera cam in Camera.allCameras)
                {
                    if (cam.Sees(b))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        internal override void AfterClone(Object original)
        {
            shared_materials = (Material[])shared_materials.Clone();
            own_materials = new Material[0];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count)
        {
            Array.Resize(ref positions, Math.Max(0, count));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
        }

        internal override void AfterClone(Object original)
        {
            base.AfterClone(original);
            positions = (Vector3[])positions.Clone();
        }
    }
}
