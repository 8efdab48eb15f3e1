/*
 * Five game states from load to victory; load is zero, the default value.
 */
using UnityEngine;


public enum StateGame
{
	load,
	play,
	pause,
	gameover,
	victory
}
