/*
 * Two game kinds, crow and frog; crow is zero, so it is the default value.
 */
using UnityEngine;


public enum GameType
{
	crow,
	frog
}
