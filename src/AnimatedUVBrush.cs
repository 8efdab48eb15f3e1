/*
 * Maps a mesh's UVs onto one cell of a grid-shaped texture atlas. SetStartParam has to run first:
 * it caches this object's mesh, its vertices and its original UVs, then applies the cell chosen by
 * the public fields. Both SetSpriteAnimation overloads turn a frame index (carried in fps) into a
 * column and row, scale the cached UVs down to one cell and shift them onto that cell. The results
 * are then written back to the mesh. The parameterless overload reads the fields instead of
 * arguments.
 */
using UnityEngine;

public class AnimatedUVBrush : MonoBehaviour
{
	public int col_number;
	public int row_number;
	public int col_count = 4;
	public int row_count = 4;
	public int total_cells = 16;
	public int fps = 0;

	Vector2 offset;
	MeshFilter mf;
	Mesh mesh;
	Vector3[] verts;
	Vector2[] base_uvs;
	int old_fps;

	void Start ()
	{
	}

	public void SetStartParam()
	{
		// Unity's MeshFilter.mesh returns an instance owned by this object, so the UV edits below
		// do not change the shared mesh asset.
		mf = this.GetComponent(typeof(MeshFilter)) as MeshFilter;
		mesh = mf.mesh;
		verts = mesh.vertices;
		base_uvs = mesh.uv;
		SetSpriteAnimation(col_count, row_count, row_number, col_number, total_cells, fps);
	}

	public void SetSpriteAnimation(int col_count, int row_count, int row_number, int col_number, int total_cells, int fps)
	{
		// The frame index wraps into 0..total_cells-1. A negative input leaves a negative
		// remainder, which is clamped to 0 rather than wrapped. A total_cells of zero throws,
		// because this is an integer modulo.
		fps = fps % total_cells;
		if (fps < 0)
		{
			fps = 0;
		}
		int index = fps;

		Vector2 size = new Vector2(1.0f / col_count, 1.0f / row_count);

		int uIndex = index % col_count;
		int vIndex = index / col_count;

		// V is measured from the bottom of the texture, so rows are counted down from the top.
		// col_number and row_number shift the grid origin by whole cells. Example: a 4x4 grid,
		// index 5, both shifts 0 gives size 0.25, uIndex 1, vIndex 1 and offset (0.25, 1 - 0.25 -
		// 0.25 = 0.5).
		offset = new Vector2((uIndex + col_number) * size.x, 1.0f - size.y - (vIndex + row_number) * size.y);

		// Relies on base_uvs having one entry per cached vertex. Both arrays are null until
		// SetStartParam has run.
		int size2 = verts.Length;
		Vector2[] uvs = new Vector2[size2];
		for (int i = 0; i < size2; i++)
		{
            // The mesh's original UVs are scaled and offset, so each call starts from the full
            // 0..1 quad instead of stacking on an earlier call's result.
            uvs[i] = base_uvs[i];

			uvs[i] = new Vector2(uvs[i].x * size.x, uvs[i].y * size.y);
            uvs[i] += offset;
        }

		mesh.uv = uvs;
	}

	public void SetSpriteAnimation()
	{
		// Unlike the other overload, this one writes the wrapped value back into the fps field.
		fps = fps % total_cells;
		if (fps < 0)
		{
			fps = 0;
		}
		int index = fps;

		Vector2 size = new Vector2(1.0f / col_count, 1.0f / row_count);

		int uIndex = index % col_count;
		int vIndex = index / col_count;

		offset = new Vector2((uIndex + col_number) * size.x, 1.0f - size.y - (vIndex + row_number) * size.y);

		int size2 = verts.Length;
		Vector2[] uvs = new Vector2[size2];
		for (int i = 0; i < size2; i++)
		{
            uvs[i] = base_uvs[i];

			uvs[i] = new Vector2(uvs[i].x * size.x, uvs[i].y * size.y);
            uvs[i] += offset;
            Debug.Log(uvs[i]);
        }
		mesh.uv = uvs;
	}
}
