/*
 * A base GUI control that holds content, a screen rectangle and visible, enabled and active flags.
 * It runs show and hide transitions as per-frame coroutine steps. Show or Hide stores a step
 * method in func, and Update starts one coroutine from it each frame until that step clears func.
 * Only then are the m and k keys accepted.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/UI/UIControl")]


public class UIControl:MonoBehaviour
{
	
	public GUIContent ui_content;
	
	public Rect ui_rect;
	
	public static float ui_scale_factor = 1;

	private bool is_visible = true;
	private bool is_enabled = true;
	private bool is_active = true;
	
	
	public void GenerateUIContent(string s)
	{
		ui_content = new GUIContent(s);
	}
	public void GenerateUIContent(Texture2D tx)
	{
		ui_content = new GUIContent(tx);
	}
	
	/// <summary>
	/// If the GUI is already disabled, this control's Enable is turned off for good. While the
	/// control is hidden, GUI.enabled is left as it was.
	/// </summary>
	protected void ControlOnGUI()
	{
		if(!GUI.enabled)
		{
			Enable=false;
		}
		if(!Visible)
			return;
		if(!Enable)
		{
			GUI.enabled = false;
		}
		else
		{
			GUI.enabled = true;
		}
	}
	
	
	protected delegate IEnumerator FuncDelegate(); 
	
	protected void Start () {
		func = null;
	}
	/// <summary>
	/// A new coroutine starts each frame, so each call of Showing or Hiding acts as one step of the
	/// transition.
	/// </summary>
	protected void Update () {
		if(func!=null)
		{
			StartCoroutine(func());
		}
		if(func == null)
		{
			if(Input.GetKeyUp("m"))
				Hide();
			if(Input.GetKeyUp("k"))
				Show();
		}
		
	}
	
	protected float s;
	protected float h;
	protected FuncDelegate func;
	
	
	public virtual IEnumerator Showing()
	{	yield return 0;
		
	}
	
	public virtual IEnumerator Hiding()
	{	yield return 0;
	}
	
	public void Show()
	{
		Visible=true;
		func = new FuncDelegate(this.Showing);
	}
	
	public void Hide()
	{
		Active = false;
		func = new FuncDelegate(this.Hiding);
	}

	public bool Enable
	{
		get{return is_enabled;}
		set{is_enabled = value;}
	}
	
	public bool Active
	{
		get{return is_active;}
		set{is_active = value;}
	}
	
	public bool Visible
	{
		get{return is_visible;}
		set{is_visible=value;}
	}

}
