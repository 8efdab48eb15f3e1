/*
 * Rebuilds one mesh on this object from child MeshFilters with Mesh.CombineMeshes, and hides the
 * source renderers. find_combine_controlers decides which filters count. If set, only children
 * whose CombineController reports NeedCombine count; otherwise every child filter except this
 * object's own does. CombineController calls Combine whenever its NeedCombine changes, so the
 * merged mesh follows which parts may be merged.
 */
using UnityEngine;
using System.Collections.Generic;

public class CombineChildrenForBlock : MonoBehaviour
{
    [SerializeField]
    private bool auto_start = false;

    [SerializeField]
    private bool find_combine_controlers = true;

    private Mesh combined_mesh;

    void Start()
    {
        if (auto_start)
        {
            Combine();
        }
    }

    public void Combine()
    {
        foreach (Transform t in transform)
        {
            // Children are offset by this object's position before it moves to the origin with
            // identity rotation. This lets each child's localToWorldMatrix below serve as its
            // placement in this object's mesh.
            t.position += transform.position;
        }
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
       
        Component[] cc = GetComponentsInChildren<CombineController>();
        List<MeshFilter> mf = new List<MeshFilter>();

        if (find_combine_controlers)
        {
            foreach (CombineController c in cc)
            {
                if (c.NeedCombine)
                {
                    MeshFilter i_mf = c.GetComponent<MeshFilter>();

                    if (i_mf != null)
                    {
                        mf.Add(i_mf);
                    }
                }
            }
        } 
        else
        {
            Component[] components = GetComponentsInChildren<MeshFilter>();
            foreach (MeshFilter m in components)
            {
                if (m.gameObject != gameObject)
                {
                    mf.Add(m);
                }
            }
        }

        // With nothing to merge, the renderer is hidden and the old mesh stays assigned.
        if (mf.Count == 0)
        {
            if (renderer != null)
            {
                renderer.enabled = false;
            }
            return;
        }

        if (GetComponent<MeshFilter>() == null)
        {
            gameObject.AddComponent("MeshFilter");
        }

        if (GetComponent<MeshRenderer>() == null)
        {
            gameObject.AddComponent("MeshRenderer");
        }

        renderer.enabled = true;

        CombineInstance[] combiner = new CombineInstance[mf.Count];

        // Filters without a mesh are skipped. good_meshes_count indexes the next slot to fill.
        int good_meshes_count = 0;
        for (int i = 0; i < mf.Count; i++)
        {
            MeshFilter filter = mf[i];

            if (filter.sharedMesh == null)
            {
                continue;
            }

            combiner[good_meshes_count].mesh = filter.sharedMesh;
            combiner[good_meshes_count++].transform = filter.transform.localToWorldMatrix;

            filter.renderer.enabled = false;
        }

        // The new mesh is assigned before the old one is destroyed.
        Mesh previous_mesh = combined_mesh;
        combined_mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = combined_mesh;
        combined_mesh.CombineMeshes(combiner);
        if (previous_mesh != null)
        {
            Destroy(previous_mesh);
        }
        // All merged parts draw with the first filter's shared material.
        renderer.material = mf[0].renderer.sharedMaterial;
    }

}
