/*
 * Three difficulty levels, Easy, Normal and Hard, with underlying values zero to two.
 */
using UnityEngine;

public enum Difficulty
{
	Easy, Normal, Hard
}
