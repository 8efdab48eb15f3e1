/*
 * Drops a meteor object diagonally onto a grid cell and, on landing, fades it out and applies its
 * effect to the level. Start picks a random speed, a random drop distance and, for secondary
 * pieces, a random scale. Update then lowers distance by speed times Level.game_delta_time and
 * places the object at start_position offset by that distance. When distance reaches 0 the landing
 * runs once: emitters stop, fades start and destruction is scheduled. The main meteor then
 * explodes the cell given by SetPoint, while other pieces may destroy the block there.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Timers;

public class MeteoritMove : MonoBehaviour
{
    [SerializeField]
    private bool is_main;
    [SerializeField]
    private GameObject effect;
    private GameObject create_effect;
    [SerializeField]
    private GameObject rain_effect;
    /// <summary>
    /// Target cell set by SetPoint; it has to be set before landing, because the landing calls pass
    /// it to Level.
    /// </summary>
    private int column, row;
    private Vector3 start_position;
    private Level level;
    private bool effect_started;
    [SerializeField]
    private bool destroy_block;
    /// <summary>
    /// When true, distance is not clamped at 0, so the object keeps flying past start_position
    /// after landing, and a non-main piece skips the block effect.
    /// </summary>
    public bool dont_have_tile;
    public bool play_sound = true;

    public bool random_speed = true;
    [SerializeField]
    private float speed_min = 10;
    [SerializeField]
    private float speed_max = 20;
    private float speed = 10;
    [SerializeField]
    private bool random_distance = true;
    [SerializeField]
    private float distance_min = 500;
    [SerializeField]
    private float distance_max = 600;
    private float distance = 500;
    [SerializeField]
    private float min_scale = 0.3f;
    [SerializeField]
    private float destroy_time = 3;
    [SerializeField]
    private float speed_disappear = 5;

    void Start()
    {
        level = Level.instance;
        if (random_speed) SetSpeed(UnityEngine.Random.Range(speed_min, speed_max));
        // Captured before SetDistance raises the object, so start_position is the landing point;
        // Update rebuilds the position from it every frame.
        start_position = transform.position;
        if (random_distance) SetDistance(UnityEngine.Random.Range(distance_min, distance_max));
        if (!is_main)
        {
            // Secondary pieces get a uniform scale picked from min_scale to 1.
            float k = UnityEngine.Random.Range(min_scale, 1.0f);
            transform.localScale = new Vector3(k, k, k);
        }
        else if(play_sound) Level.sound_control.PlaySound("magic_apply_bomb_fly", transform.position);
    }

    void Update()
    {
        distance -= speed * Level.game_delta_time;
        if (distance < 0 && !dont_have_tile) distance = 0;
        // effect_started makes the landing run once, even though distance stays at or below 0
        // afterwards.
        if (distance <= 0 && !effect_started)
        {
            ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
            foreach (ParticleEmitter pe in pes) pe.emit = false;
            FadeObject[] fo = GetComponentsInChildren<FadeObject>();
            foreach (FadeObject fadeObject in fo)
            {
                // A fade set from low to high is swapped so it runs from high to low, and only in
                // that case does speed_disappear replace its speed.
                if (fadeObject.maximum < fadeObject.minimum)
                {
                    float old_max = fadeObject.maximum;
                    fadeObject.maximum = fadeObject.minimum;
                    fadeObject.minimum = old_max;
                    fadeObject.speed = speed_disappear;
                }
                fadeObject.play_automatically = true;
                fadeObject.Play();
            }
            // Destruction waits destroy_time seconds so the fade has time to play.
            StartCoroutine(WaitAndDestroy(destroy_time));
            effect_started = true;
            if (is_main)
            {
                // The main meteor hands the explosion at its cell to Level and plays the impact
                // sound when sound is enabled.
                level.ExplodeMeteorit(column, row);
                if(play_sound) Level.sound_control.PlaySound("magic_apply_bomb", transform.position);
            }
            else if(!dont_have_tile)
            {
                if (create_effect == null && effect != null) 
                {
                    create_effect = (GameObject)Instantiate(effect, transform.position, Quaternion.identity);
                    create_effect.transform.parent = transform;
                }
                if (destroy_block)
                {
                    level.ExplodeBlock(column, row, true);
                    level.ExplodeBonusesNearBlock(column, row);
                    Level.SetSaveCameraPos();
                    level.SmallShake(1);
                }
            }
            // Spawns rain_effect at the world origin only while Level.rain_started is false.
            if (rain_effect != null && !Level.rain_started)
            {
                Instantiate(rain_effect, Vector3.zero, Quaternion.identity);
            }
        }
        // Offsets shrink to zero at landing. With destroy_block and distance 300 the object sits
        // 100 left, 300 above and 100 back of start_position; otherwise it sits 300 left and 300
        // above.
        if (destroy_block) transform.position = new Vector3(start_position.x - distance / 3, start_position.y + distance, start_position.z - distance / 3);
        else transform.position = new Vector3(start_position.x - distance, start_position.y + distance, start_position.z);
    }
    IEnumerator WaitAndDestroy(float _time)
    {
        yield return new WaitForSeconds(_time);
        if(gameObject != null) Destroy(gameObject);
    }
    public void SetSpeed(float _speed)
    {
        speed = _speed;
    }
    public void SetDistance(float _distance)
    {
        distance = _distance;
        // Lifts the object by the new distance; Update replaces this position on its next call.
        transform.position = new Vector3(transform.position.x, transform.position.y + distance, transform.position.z);
    }
    public void SetPoint(int _col, int _row)
    {
        column = _col;
        row = _row;
    }
}
