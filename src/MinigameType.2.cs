/*
 * Nine minigame kinds; Undefined is zero and so is the default for any unset field.
 */
using UnityEngine;

public enum MinigameType { Undefined, Match2, Hidden, Sokoban, FindDifferences, Mail, Frogs, FindObject, GlowWorms }
