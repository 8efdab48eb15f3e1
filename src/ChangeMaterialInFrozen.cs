/*
 * Switches the renderer between three animated materials, numbered 0 standard, 1 other and 2 over,
 * and reconfigures AnimatedTexture for each. Each setter first calls CheckVar, so it can run
 * before Start. The standard material is whichever one the renderer has at that first call, and
 * repeating the current state does nothing.
 */
using UnityEngine;

public class ChangeMaterialInFrozen : MonoBehaviourEx {

    public Material other_mat;
    public int other_mat_total_cells;
    public int other_mat_fps;


    public Material over_mat;
    public int over_mat_total_cells;
    public int over_mat_fps;


    public int standart_mat_total_cells;
    public int standart_mat_fps;


    Material standart_mat;
    AnimatedTexture anim_tex;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {	
	}

    /// <summary>
    /// Holds the current state, 0, 1 or 2. Because it starts at 0, SetStandartMaterial does nothing
    /// until another state has been set.
    /// </summary>
    int cur_mat_num = 0;

    void CheckVar()
    {
        if (anim_tex == null)
            anim_tex = (AnimatedTexture)GetComponent(typeof(AnimatedTexture));
        if (standart_mat == null)
            standart_mat = renderer.material;
    }

    public void SetStandartMaterial()
    {
        CheckVar();
        if (cur_mat_num == 0)
            return;
        cur_mat_num = 0;

        renderer.material = standart_mat;
        anim_tex.loop = true;
        anim_tex.total_cells = standart_mat_total_cells;
        anim_tex.fps = standart_mat_fps;
        anim_tex.Play();
    }

    public void SetOtherMaterial()
    {
        CheckVar();
        if (cur_mat_num == 1)
            return;
        cur_mat_num = 1;
        renderer.material = other_mat;

        // Other and over play once with random_flag off, and only standard loops.
        anim_tex.loop = false;
        anim_tex.random_flag = false;
        anim_tex.total_cells = other_mat_total_cells;
        anim_tex.fps = other_mat_fps;
        anim_tex.Play();
    }

    public void SetOverMaterial()
    {
        CheckVar();
        if (cur_mat_num == 2)
            return;
        cur_mat_num = 2;
        renderer.material = over_mat;

        anim_tex.loop = false;
        anim_tex.random_flag = false;
        anim_tex.total_cells = over_mat_total_cells;
        anim_tex.fps = over_mat_fps;
        anim_tex.Play();

    }

    public bool IsCurrentAnimFinished()
    {
        // Uses the cached anim_tex without calling CheckVar, so a setter or GetCurrentAnim must
        // have run first.
        return anim_tex.IsFinished();
    }

    public AnimatedTexture GetCurrentAnim()
    {
        CheckVar();
        return anim_tex;
    }
}
