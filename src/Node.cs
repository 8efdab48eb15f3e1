/*
 * Grid cell with column, row and a pass ability clamped to at least 0; only 0 counts as passable.
 */
using UnityEngine;

public class Node
{
	public int column, row;
	int pass_ability;

	public Node(int _column, int _row)
	{
		column = _column;
		row = _row;
		pass_ability = 0;
	}

	public bool IsPass()
	{
		return pass_ability == 0;
	}

	public int PassAbility
	{
		get { return pass_ability; }
		set { if (value < 0) value = 0;  pass_ability = value; }
	}
}
