/*
 * Draws a straight beam between two points by spawning chain_tile at the origin and filling its
 * LineRenderer. SetParentAndChildPos must store the raised endpoints before Start runs, because
 * Start reads them only once.
 */
using UnityEngine;

public class ChainLightEffect : MonoBehaviour
{
    private Vector3 parent_pos, child_pos;
    public GameObject chain_tile;

    void Start()
    {
        GameObject go = (GameObject) Instantiate(chain_tile, Vector3.zero, Quaternion.identity);

        var lineRenderer = go.GetComponentInChildren<LineRenderer>();      

        var dist = (parent_pos - child_pos).magnitude;
        lineRenderer.SetVertexCount((int)(dist / 128 + 2));

        for (int i = 0; i < dist / 128 + 1; i++) 
        {
            // t advances 128/dist per point, so for dist 256 the points land at t = 0, 0.5 and 1.
            Vector3 pos = Vector3.Lerp(parent_pos, child_pos, i / (dist / 128));
            lineRenderer.SetPosition(i, pos);
        }

        Vector3 delta = child_pos - parent_pos;
        var dist2 = delta.magnitude / 512;

        lineRenderer.SetWidth(128 * dist2, 128 * dist2);
    }

    void Update()
    {
    }

    public void SetParentAndChildPos(Vector3 _parent_pos, Vector3 _child_pos)
    {
        parent_pos = _parent_pos;
        child_pos = _child_pos;
        parent_pos.y += 20.0f;
        child_pos.y += 10.0f;
    }
}
