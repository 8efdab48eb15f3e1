using UnityEngine;

/// <summary>
/// Shortcuts that change one part of a value: one world coordinate of a transform, or the alpha of
/// a colour (a Color is a struct, so A returns the changed copy).
/// </summary>
public static class Extender
{
	public static void X(this Transform t, float x)
	{
		Vector3 pos = t.position;
		pos.x = x;
		t.position = pos;
	}

	public static void Y(this Transform t, float y)
	{
		Vector3 pos = t.position;
		pos.y = y;
		t.position = pos;
	}

	public static void Z(this Transform t, float z)
	{
		Vector3 pos = t.position;
		pos.z = z;
		t.position = pos;
	}

	public static Color A(this Color c, float a)
	{
		c.a = a;
		return c;
	}
}
