/*
 * Two modes in which Easy is an alias of First, so both compare equal as zero.
 */
using UnityEngine;

public enum MinigameDifficultyMode { First, Second, Easy = First }
