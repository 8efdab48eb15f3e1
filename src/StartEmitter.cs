/*
 * Drives a ParticleEmitter on the same object on timers: emission switches on after
 * start_emit_time and off after finish_emit_time. When destroy_parent is set, the parent object is
 * destroyed after destroy_parent_time. For rain with destroy_parent set, it raises the shared
 * Level.rain_started flag on start and clears it when the parent is destroyed.
 */
using UnityEngine;
using System.Collections;

public class StartEmitter : MonoBehaviour
{
    [SerializeField]
    private bool destroy_parent;
    [SerializeField]
    private bool is_rain;
    [SerializeField]   
    private float start_emit_time = 1f;
    [SerializeField]   
    private float finish_emit_time = 1f;
    [SerializeField]   
    private float destroy_parent_time = 1f;

    void Start()
    {
        if ( (is_rain) && (destroy_parent) )
        {
            Level.rain_started = true;
        }
        StartCoroutine(WaitAndStartEmitter(start_emit_time, true));
        // Both timers start together and count from Start, so finish_emit_time is a delay from
        // Start, not a duration after emission begins.
        StartCoroutine(WaitAndStartEmitter(finish_emit_time, false));
        if (destroy_parent)
        {
            StartCoroutine(WaitAndDestroyParent(destroy_parent_time));
        }
    }

    private IEnumerator WaitAndStartEmitter(float _time, bool _emit)
    {
        yield return new WaitForSeconds(_time);

        var pe = (ParticleEmitter)GetComponent<ParticleEmitter>();
        pe.emit = _emit;

        yield break;
    }

    private IEnumerator WaitAndDestroyParent(float _time)
    {
        yield return new WaitForSeconds(_time);

        // With no parent, nothing is destroyed and Level.rain_started stays set.
        if (transform.parent != null)
        {
            if ((is_rain) && (Level.rain_started))
            {
                Level.rain_started = false;
            }
            Destroy(transform.parent.gameObject);
        }

        yield break;
    }
}
