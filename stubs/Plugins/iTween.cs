// Small working replacement for iTween (an outside tweening library a Unity project imports into
// its Assets), written for this game from its callers; not iTween's code. Only what the game
// calls: FadeTo (time, alpha, includeChildren), Stop, PutOnPath.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public string type;
    private float duration;
    private float elapsed;
    private float target_alpha;
    private readonly List<Material> materials = new List<Material>();
    private readonly List<float> start_alphas = new List<float>();

    /// <summary>Fades the alpha of the object's materials (and its children's when asked) to "alpha" over "time".</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent(typeof(iTween)) as iTween;
        tween.type = "fade";
        tween.duration = args.Contains("time") ? System.Convert.ToSingle(args["time"]) : 1f;
        tween.target_alpha = args.Contains("alpha") ? System.Convert.ToSingle(args["alpha"]) : 0f;
        bool include_children = !args.Contains("includeChildren") || (bool)args["includeChildren"];
        Component[] renderers = include_children ? target.GetComponentsInChildren(typeof(Renderer)) : target.GetComponents(typeof(Renderer));
        foreach (Renderer r in renderers)
        {
            foreach (Material m in r.materials)
            {
                tween.materials.Add(m);
                tween.start_alphas.Add(m.color.a);
            }
        }
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        float k = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i] != null)
            {
                Color c = materials[i].color;
                c.a = Mathf.Lerp(start_alphas[i], target_alpha, k);
                materials[i].color = c;
            }
        }
        if (k >= 1f)
        {
            Destroy(this);
        }
    }

    /// <summary>Stops every tween on the object.</summary>
    public static void Stop(GameObject target)
    {
        Stop(target, null);
    }

    /// <summary>Stops the tweens of the type ("fade", ...) on the object.</summary>
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponents(typeof(iTween)))
        {
            if (type == null || tween.type == type)
            {
                Destroy(tween);
            }
        }
    }

    /// <summary>Places the transform at a fraction (0..1) of a smooth curve through the points.</summary>
    public static void PutOnPath(Transform target, Vector3[] path, float percent)
    {
        target.position = PointOnPath(path, percent);
    }

    /// <summary>Catmull-Rom curve through the points, its ends extended by mirroring the neighbours.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        if (path.Length == 1)
        {
            return path[0];
        }
        int segments = path.Length - 1;
        float u = Mathf.Clamp01(percent) * segments;
        int i = Mathf.Min((int)u, segments - 1);
        float t = u - i;
        Vector3 p1 = path[i];
        Vector3 p2 = path[i + 1];
        Vector3 p0 = i > 0 ? path[i - 1] : p1 + (p1 - p2);
        Vector3 p3 = i + 2 < path.Length ? path[i + 2] : p2 + (p2 - p1);
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (-p0 + 3f * p1 - 3f * p2 + p3) * t3);
    }
}
