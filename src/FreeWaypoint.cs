/*
 * Holds a list of linked waypoints, so waypoints form a graph.
 */
using UnityEngine;
using System.Collections.Generic;


public class FreeWaypoint : MonoBehaviour
{
    public List<FreeWaypoint> link = new List<FreeWaypoint>();
}
