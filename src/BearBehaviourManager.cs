/*
 * Shared static list of bear positions; IsLookChar scans it for bears within range.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BearBehaviourManager
{
    //List of Bear
    public static List<Vector3> bear_position = new List<Vector3>();
}
