/*
 * Copies the inherited transform, renderer and audio properties once, in Awake, into same-named
 * public fields for subclasses.
 */
using UnityEngine;

public class MonoBehaviourEx : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;

    [HideInInspector]
    public Renderer renderer;

    [HideInInspector]
    public AudioSource audio;

    void Awake()
    {
        this.transform = base.transform;
        this.renderer = base.renderer;
        this.audio = base.audio;
    }
}
