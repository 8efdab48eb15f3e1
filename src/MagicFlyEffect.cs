/*
 * Flies a magic effect from its start point to a target in one second of game time, arcing upward
 * and growing, then applies its result. Callers configure it first: SetMagicFlaskNumber picks a
 * colour and a button purpose, whose position is found on the first Update by searching objects
 * tagged "MagicButton"; SetGoToCharacter sets a character, hero or block target directly. On
 * arrival emission stops, child faders hide, the object is destroyed after three seconds, and
 * either the button gains mana or the target loses life or is notified.
 */
using UnityEngine;

public class MagicFlyEffect : MonoBehaviour {
    public float start_scale = 0.2f;
    public int magic_cost = 1;

    public Color color_for_effect_1;
    public Color color_for_effect_2;
    public Color color_for_effect_3;
    public Color color_for_effect_4;
    public Color color_for_effect_5;
    public Color color_for_effect_6;
    public Color color_for_effect_7;
    public Color color_for_effect_8;
    public Color color_for_effect_9;

    public GameObject injury_effect;
    public float trajectory_y_max = 80;
    // Use this for initialization
    void Start () {
        // The start position is read here, so any move before the first frame becomes the launch
        // point.
        start_pos = this.transform.position;
        time = 0;
        set_go_to = false;
    }

		float time;

    public Vector3 target_offset;
    private int magic_flask_num = 1;

    MagicButton target_button;

    bool is_character = false;
    Hero girl;
    Character nexus;
    Block door;
    Vector3	go_to;
    Vector3 start_pos;

    public bool max_mana;
    public int bonus_line;

    bool	set_go_to;
    bool	go_to_finish;

    // Update is called once per frame
    void Update () {
    
        // time is also the Lerp factor, so every flight lasts one second of game time whatever the
        // distance.
        time += Level.game_delta_time;
        
        if(go_to_finish)
            return;

        if (!set_go_to)
        {
            // Resolved lazily so it runs after SetMagicFlaskNumber; for character targets
            // magic_flask_num is 9, matching no case, so go_to stays as SetGoToCharacter set it.
            SetGoToPosition();
            set_go_to = true;
        }

        // A character target whose life has reached zero removes the effect mid-flight.
        if (is_character && nexus != null && nexus.IsLifeZero())
        {
            Destroy(this.gameObject);
            return;
        }
				
		Vector3 goto_interpolate = Vector3.Lerp(start_pos, go_to, time);
        // line_scale is the remaining fraction of the path, from 1 at launch to 0 on arrival.
        float line_scale = ((go_to - goto_interpolate).magnitude) / (go_to - start_pos).magnitude;
        // Scale grows from start_scale to 1; with start_scale 0.2, halfway gives 1 - 0.5 * 0.8 =
        // 0.6, doubled to 1.2 for max_mana.
        float scale = 1 - line_scale * (1 - start_scale);
        if (max_mana)
            scale *= 2.0f;

        this.transform.localScale = new Vector3(scale, scale, scale);
        // Arc height is trajectory_y_max * sin(pi * remaining): zero at both ends and 80 at the
        // midpoint by default.
        line_scale = trajectory_y_max * Mathf.Sin(line_scale * Mathf.PI);
        this.transform.position = new Vector3(goto_interpolate.x, goto_interpolate.y + line_scale, goto_interpolate.z);
        // Mathf-style clamping makes Lerp return go_to exactly once time reaches 1, ending the
        // flight.
        if(goto_interpolate == go_to)
        {
            go_to_finish = true;
            ParticleEmitter em = (ParticleEmitter)GetComponentInChildren<ParticleEmitter>();
            em.emit = false;

            FadeController[] fc = this.GetComponentsInChildren<FadeController>();
            foreach (FadeController f in fc)
            {
                f.Hide();
            }

            // The delay lets the faders and remaining particles finish before removal.
            Destroy(this.gameObject, 3.0f);

            // Character targets are hit in the order set by SetGoToCharacter: Character, else
            // Hero, else Block.
            if (is_character)
            {
                //character life loosing
                if (nexus != null)
                    nexus.TakePartOfLife(5.0f);
                if (girl != null)
                {
                    Level.ai_take_hero_life = true;
                    girl.CheckForNexusMagic();
                }
                if (door != null)
                {
                    door.CheckForNexusMagic();
                }
                if (injury_effect != null)
                {
                    GameObject inj = (GameObject)Instantiate(injury_effect, this.transform.position, Quaternion.identity);
                    inj.transform.Rotate(new Vector3(270, 0, 0));
                }
            }
            else
            {
                //magic button filling
                if (target_button != null)
                {
                    if (max_mana)
                    {
                        // 100 exceeds any default maximum, so ManaCount clamps it to a full
                        // button.
                        target_button.AddMana(100, true);
                    }
                    else
                    {
                        // bonus_line scales the reward: 0 gives magic_cost, 1 doubles it, 2 or
                        // more quadruples it; with magic_cost 1 and bonus_line 2 the button gains
                        // 4.
                        if (bonus_line == 0)
                            target_button.AddMana(magic_cost, true);
                        if (bonus_line == 1)
                            target_button.AddMana(magic_cost * 2, true);
                        if (bonus_line >= 2)
                            target_button.AddMana(magic_cost * 4, true);
                    }
                }
            }
        }
	}

    public		void SetMagicFlaskNumber(int _number, int _combo_count)
    {
        is_character = false;

        // Numbers outside 1..8 fall back to 1.
        if (_number >= 1 && _number <= 8)
            magic_flask_num = _number;
        else
            magic_flask_num = 1;

        SetEffectColors();

        // Forces SetGoToPosition to run again on the next Update with the new number.
        set_go_to = false;
        ParticleEmitter pe = (ParticleEmitter)GetComponentInChildren(typeof(ParticleEmitter));

        // Combo count is capped at 8 before scaling.
        if (_combo_count > 8)
            _combo_count = 8;
        // Particle size is multiplied by combo/3 + 1: combo 3 doubles it, combo 8 gives about 3.67
        // times; sizes are multiplied in place, so each call scales further.
        pe.minSize = pe.minSize * (_combo_count / 3.0f + 1);
        pe.maxSize = pe.maxSize * (_combo_count / 3.0f + 1);
    }

    public void SetGoToCharacter(GameObject _character, int _combo_count)
    {
        is_character = true;
        go_to = _character.transform.position;
        go_to += target_offset;
        // The target point sits 30 units above the character's position plus target_offset.
        go_to.y += 30;

        nexus = (Character)_character.GetComponent(typeof(Character));
        if (nexus == null)
        {
            girl = (Hero)_character.GetComponent(typeof(Hero));
            if (girl == null)
            {
                door = (Block)_character.GetComponent(typeof(Block));
            }
        }

        // 9 matches no case in SetGoToPosition and makes SetEffectColors return early.
        magic_flask_num = 9;
    }

    void	SetGoToPosition()
    {
        switch (magic_flask_num)
        {
            case 1: go_to = FlaskPos("game clone") + target_offset; break;
            case 2: go_to = FlaskPos("game gift") + target_offset; break;
            case 3: go_to = FlaskPos("game chain") + target_offset; break;
            case 4: go_to = FlaskPos("game teleport") + target_offset; break;
            case 5: go_to = FlaskPos("game bomb") + target_offset; break;
            case 6: go_to = FlaskPos("game earthquake") + target_offset; break;
            case 7: go_to = FlaskPos("game tile") + target_offset; break;
            case 8: go_to = FlaskPos("game impuls") + target_offset; break;
        }
    }

    private Vector3 FlaskPos(string _name)
    {
        // The first tagged object whose MagicButton purpose matches wins and becomes
        // target_button; with no match the effect flies to the origin and target_button keeps its
        // earlier value.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("MagicButton");
        for (int i = 0; i < gos.Length; i++)
        {
            MagicButton mb = (MagicButton)gos[i].GetComponent(typeof(MagicButton));
            if (mb != null && mb.purpose_in_menu == _name)
            {
                target_button = mb;
                return gos[i].transform.position;
            }
        }

        return new Vector3(0, 0, 0);
    }

    void SetEffectColors()
    {
        // Character flights keep the prefab's own colours.
        if (magic_flask_num == 9) return;

        Color col;
        switch (magic_flask_num)
        {
            case 1: col = color_for_effect_1; break;
            case 2: col = color_for_effect_2; break;
            case 3: col = color_for_effect_3; break;
            case 4: col = color_for_effect_4; break;
            case 5: col = color_for_effect_5; break;
            case 6: col = color_for_effect_6; break;
            case 7: col = color_for_effect_7; break;
            case 8: col = color_for_effect_8; break;
            case 9: col = color_for_effect_9; break;
            default: col = color_for_effect_1; break;
        }

        Component[] ps = this.GetComponentsInChildren(typeof(MeshRenderer));
        for (int i = 0; i < ps.Length; i++)
        {
            MeshRenderer mr = (MeshRenderer)ps[i];
            // Only materials using these two shaders are retinted; their RGB becomes the flask
            // colour while alpha is kept.
            if (mr.material.shader.name == "fairy/Particles/Additive" || mr.material.shader.name == "fairy/Transparent/VertexLit")
            {
                Color cl = mr.material.GetColor("_Color");
                cl.r = col.r;
                cl.g = col.g;
                cl.b = col.b;
                mr.material.SetColor("_Color", cl);
            }
        }

        //ParticleAnimator
        ParticleAnimator pa = (ParticleAnimator)GetComponentInChildren(typeof(ParticleAnimator));
        if (pa != null)
        {
            // Keys 1 to 3 of the colour animation take the flask colour; keys 0 and 4 keep the
            // prefab's colour.
            Color[] cs = pa.colorAnimation;
            cs[1].r = col.r;
            cs[1].g = col.g;
            cs[1].b = col.b;
            cs[2].r = col.r;
            cs[2].g = col.g;
            cs[2].b = col.b;
            cs[3].r = col.r;
            cs[3].g = col.g;
            cs[3].b = col.b;

            pa.colorAnimation = cs;
        }
    }
}
