/*
 * Drives one clickable konvert: hovering fades its top's emission colour toward a hover colour,
 * and a click lifts, flips and scales it face down, waits, then flips it back and lowers it. The
 * flip runs in the RotateCor coroutine, which reads curves, scale, shadow offset and delays from
 * the MailManager singleton and restarts itself for the return flip. The shared flag
 * konvert_is_in_the_air is set for the whole flip-wait-flip cycle and blocks clicks on every
 * konvert meanwhile. finished_rotating stays false for the same span, and MailManager polls it to
 * report whether any konvert is rotating.
 */
using UnityEngine;
using System.Collections;

public class LetterLogic : MonoBehaviour
{
    private Lerper emission_hover_lerper;

    public Transform shadow_transform;

    ParticleEmitter fx_emitter;
    public float time_before_flip = 3f;
    public bool is_rotating;
    Vector3 original_shadow_pos;
    Vector3 v1, v2, v3;
    private float original_scale_factor;
    private Vector3 original_konvert_shadow_scale;
    private Color original_emission_color;
    private Renderer konvert_renderer;
    private bool allow_sound = true;
    public float off_set = 1200;
    int wait_counter;
    Vector3 original_konvert_position;
    float factor;
    float prerotate_time = 1f;
    float prerotate_factor;
    private float time_to_rotate = 1f;
    public bool face_up = true;
    public bool finished_rotating = true;
    private bool can_flip = true;

    private void Awake()
    {
        // Captured before any flip moves the shadow; both flip directions lerp to or from this
        // resting position.
        original_shadow_pos = shadow_transform.position;
        emission_hover_lerper = new Lerper();
    }

    private void Start()
    {
        original_konvert_position = transform.position;
        // v1 is the resting rotation, v2 the same with x at 180, and v3 with x at 359.9, so the
        // return flip keeps turning the same way instead of lerping from 180 back down toward 0.
        v1 = transform.eulerAngles;
        v2 = v1;
        v2.x = 180;
        v3 = v1;
        v3.x = 359.9f;
        original_scale_factor = transform.localScale.x;

        original_konvert_shadow_scale = shadow_transform.localScale;
        fx_emitter = shadow_transform.Find("konvert_fx").particleEmitter;
        konvert_renderer = transform.Find("pf_KonvertTop").renderer;
        original_emission_color = konvert_renderer.material.GetColor("_Emission");

        // MailManager.I is set here because Awake, where it is assigned, runs on active scene
        // objects before any Start. A speed of 2 gives a 0.5 second fade.
        emission_hover_lerper.lerpTime = 1 / MailManager.I.emission_hover_speed;
    }

    private void Update()
    {
        // The colour is rewritten only while the lerper is moving; a currentFloat of 0 gives the
        // original colour and 1 the hover colour.
        if (emission_hover_lerper.isLerping)
        {
            Color c = Color.Lerp(original_emission_color, MailManager.I.konvert_emission_hover_color, emission_hover_lerper.currentFloat);
            konvert_renderer.material.SetColor("_Emission", c);
        }
    }

    private void OnMouseEnter()
    {
        // No highlight starts while is_dragrotating is set; OnMouseExit checks only noIndexMode,
        // so a highlight still fades out during a drag.
        if (MailManager.I.is_dragrotating)
            return;

        if (MailManager.I.noIndexMode)
            return;

        if (emission_hover_lerper != null)
        {
            emission_hover_lerper.direction = 1;
            emission_hover_lerper.isLerping = true;
        }
    }

    private void OnMouseExit()
    {
        if (MailManager.I.noIndexMode)
            return;

        if (emission_hover_lerper != null)
        {
            emission_hover_lerper.direction = -1;
            emission_hover_lerper.isLerping = true;
        }
    }

    private void AllowSound()
    {
        allow_sound = true;
    }

    private void OnMouseDown()
    {
        if (MailManager.I.noIndexMode)
            return;

        if (!can_flip) return; // ждем, пока закончится кулдон от первого переворота

        // Any konvert still in its cycle blocks clicks here, because the flag lives on the shared
        // MailManager, not on this object.
        if (MailManager.I.konvert_is_in_the_air)
            return;

        // Throttles the click sound: after one play, further clicks are silent until AllowSound
        // runs allow_sound_delay seconds later (1.5 by the field's default).
        if (allow_sound)
        {
            SoundControl.I.PlaySound("hidden_correct", Vector3.zero, null);
            allow_sound = false;
            Invoke("AllowSound", MailManager.I.allow_sound_delay);
        }

        if (!is_rotating)
        {
            // The string overload is needed so StopCoroutine can find a RotateCor started by name.
            // Before the flip, wait_counter is reset and every marka is asked to check its
            // position against this konvert.
            StopCoroutine("RotateCor");

            if (!is_rotating)
            {
                wait_counter = 0;
                MailManager.I.CheckAllMarkaPositions(transform);
            }

            StartCoroutine("RotateCor");
        }
    }

    public void DontWait()
    {
        wait_counter++;
    }

    public float GetRotateFactor()
    {
        return prerotate_factor;
    }

    IEnumerator RotateCor()
    {
        // finished_rotating is set back to true only at the end of the return flip, so it stays
        // false through the face-down wait too.
        finished_rotating = false;
        is_rotating = true;

        Vector3 tp = transform.position;
        // The loop sets y absolutely on its first pass, before the frame is drawn, so this lift is
        // overwritten; the drop by off_set comes only after the return flip.
        tp.y += off_set;
        transform.position = tp;

        Vector3 tmpv1 = v1;
        Vector3 tmpv2 = v2;
        float s1 = original_scale_factor;
        float s2 = MailManager.I.konvert_scale_factor;
        Vector3 offset1 = original_shadow_pos;
        Vector3 offset2 = original_shadow_pos + MailManager.I.konvert_shadow_offset;
        AnimationCurve tmp_scale_curve_1 = MailManager.I.konvert_scale_curve;
        AnimationCurve tmp_scale_curve_2 = MailManager.I.konvert_scale_curve_2;
        AnimationCurve tmp_rotate_curve_1 = MailManager.I.konvert_rotation_curve;
        AnimationCurve tmp_rotate_curve_2 = MailManager.I.konvert_rotation_curve_2;
        // With an original y of 0 and off_set 1200, the first flip rises from 1200 to 1400; the
        // return flip swaps these and goes from 1400 to 1200, then drops by 1200 to 0.
        float height_offset1 = original_konvert_position.y + off_set;
        float height_offset2 = original_konvert_position.y + off_set + 200;

        // Face down means this run is the return flip, so every from/to pair is swapped and x
        // turns from 180 to 359.9.
        if (!face_up)
        {
            tmpv1 = v2;
            tmpv2 = v3;
            float tttt = s1;
            s1 = s2;
            s2 = tttt;
            float ht = height_offset1;
            height_offset1 = height_offset2;
            height_offset2 = ht;

            Vector3 tmp_offset = offset1;
            offset1 = offset2;
            offset2 = tmp_offset;

            AnimationCurve tmpc = tmp_scale_curve_1;
            tmp_scale_curve_1 = tmp_scale_curve_2;
            tmp_scale_curve_2 = tmpc;

            AnimationCurve tmpr = tmp_rotate_curve_1;
            tmp_rotate_curve_1 = tmp_rotate_curve_2;
            tmp_rotate_curve_2 = tmpr;
        }
        else
        {
            MailManager.I.konvert_is_in_the_air = true;
        }

        float t = 0;
        // t grows by Time.deltaTime after each yield, so the last pass has a factor below 1;
        // height and rotation are snapped to their end values after the loop.
        while (t < time_to_rotate)
        {
            factor = t / time_to_rotate;

            float rotation_value = MailManager.I.konvert_rotation_curve.Evaluate(factor);

            transform.eulerAngles = Vector3.Lerp(tmpv1, tmpv2, rotation_value);
            float s = Mathf.Lerp(s1, s2, MailManager.I.konvert_scale_curve.Evaluate(factor));

            Vector3 sp = Vector3.Lerp(offset1, offset2, MailManager.I.konvert_shadow_offset_curve.Evaluate(factor));
            shadow_transform.position = sp;
            transform.localScale = Vector3.one * s;
            shadow_transform.localScale = original_konvert_shadow_scale * s;
            Vector3 pppos = transform.position;
            // Height moves linearly with factor, while rotation, scale and shadow offset follow
            // MailManager's curves.
            pppos.y = Mathf.Lerp(height_offset1, height_offset2, factor);
            transform.position = pppos;

            prerotate_factor = Mathf.Clamp01(t / prerotate_time);

            yield return null;

            t += Time.deltaTime;
        }

        Vector3 p3 = transform.position;
        p3.y = Mathf.Lerp(height_offset1, height_offset2, 1);
        transform.position = p3;

        // Ends the cycle: particles burst, the flags clear, the konvert drops by off_set to its
        // resting height, and Deparent goes to this object and its children, which need not handle
        // it.
        if (!face_up)
        {
            fx_emitter.Emit();
            finished_rotating = true;
            MailManager.I.konvert_is_in_the_air = false;

            Vector3 tp2 = transform.position;
            tp2.y -= off_set;
            transform.position = tp2;

            gameObject.BroadcastMessage("Deparent", SendMessageOptions.DontRequireReceiver);
        }
        // tmpv1 and tmpv2 were chosen from the old face_up value, so the rotation snap below still
        // matches this run.
        face_up = !face_up;

        transform.eulerAngles = Vector3.Lerp(tmpv1, tmpv2, 1);

        is_rotating = false;

        // After the first flip it waits time_before_flip seconds and starts the return flip; after
        // the return flip it plays the sound and broadcasts ShowShadow.
        if (!face_up)
        {
            yield return new WaitForSeconds(time_before_flip);
            StartCoroutine("RotateCor");
        }
        else
        {
            SoundControl.I.PlaySound("hidden_correct",Vector3.zero,null);
            transform.BroadcastMessage("ShowShadow", SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// While can_flip is false, OnMouseDown ignores clicks; EnableFlip runs konvert_afterflip_delay
    /// seconds later to allow them again.
    /// </summary>
    private void SetAfterFlipDelay()
    {
        can_flip = false;
        Invoke("EnableFlip", MailManager.I.konvert_afterflip_delay);
    }

    private void EnableFlip()
    {
        can_flip = true;
    }
}
