/*
 * Five minigame kinds, Hidden through Labirynth, with values zero to four in order.
 */
using UnityEngine;

public enum MiniGameType
{
	Hidden, Parts, TD, Puzzle, Labirynth
}
