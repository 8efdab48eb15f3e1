/*
 * Shows one cell of a sprite-sheet texture by setting the material's main texture scale to one
 * cell and its offset to the chosen cell. Despite its name, fps is used as the frame index.
 */
using UnityEngine;

public class AnimatedTextureBrush : MonoBehaviour 
{
	public int col_count = 4;
	public int row_count = 4;
	public int col_number;		//Sprite grid element number
	public int row_number;
	public int total_cells = 16;
	public int fps;
	
	private Vector2 offset;
	
	GameObject user;
	
	void Start()
	{
		user = this.gameObject;
		SetSpriteAnimation(col_count,row_count,row_number,col_number,total_cells,fps);
	}
	
	void Update()
	{
	}
	
	public void SetSpriteAnimation(int col_count, int row_count, int row_number, int col_number, int total_cells, int fps)
	{
		// The frame wraps into the range 0 to total_cells − 1, and a negative remainder is clamped
		// to 0.
		fps %= total_cells;
		if (fps < 0) fps = 0;
		int index = fps;
		Vector2 size = new Vector2(1.0f / col_count, 1.0f / row_count);

		int uIndex = index % col_count;
		int vIndex = index / col_count;

		// V is flipped because the UV origin is at the bottom. For example, on a 4×4 grid at frame
		// 5 with a zero base, the cell is (0.25, 1 − 0.25 − 0.25) = (0.25, 0.5).
		offset = new Vector2((col_number + uIndex) * size.x, 
			1.0f - size.y - (row_number + vIndex) * size.y);

		user.renderer.material.SetTextureOffset ("_MainTex", offset);
		user.renderer.material.SetTextureScale ("_MainTex", size);
	}
	
	public void SetSpriteAnimation()
	{
		// Unlike the overload above, this one wraps the fps field itself, so the stored value
		// changes.
		fps %= total_cells;
		if (fps < 0) fps = 0;
		int index = fps;
		Vector2 size = new Vector2(1.0f / col_count, 1.0f / row_count);

		int uIndex = index % col_count;
		int vIndex = index / col_count;

		offset = new Vector2((col_number + uIndex) * size.x, 
			1.0f - size.y - (row_number + vIndex) * size.y);

		user.renderer.material.SetTextureOffset ("_MainTex", offset);
		user.renderer.material.SetTextureScale ("_MainTex", size);
	}
}
