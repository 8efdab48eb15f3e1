/*
 * Searches the NodeManager grid for a route between two cells. The best-first search moves only to
 * the four orthogonal neighbours and enters only nodes whose IsPass is true. Candidate routes are
 * Path2 chains, ordered in a PriorityQueue by cost plus a distance estimate. The first route to
 * reach the destination is unwound into a list and, when requested, straightened by dropping nodes
 * that a sampled straight line can skip. The Vector2 overloads take a column and row, and reject
 * cells that are off the grid or identical.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PathFinder
{
    public PathFinder()
    {
    }

    public static List<Node> FindPath(Vector2 _start, Vector2 _end)
    {
        Node start = NodeManager.GetNode((int)_start.x,(int)_start.y);
        Node destination = NodeManager.GetNode((int)_end.x, (int)_end.y);
        if (start == null || destination == null || start == destination)
        {
            return null;
        }

        float _distance;
        return FindPath(start, destination, true, out _distance);        
    }

    public static bool CheckPath(Vector2 _start, Vector2 _end)
    {
        float _distance;
        return CheckPath(_start, _end, out _distance);
    }

    public static bool CheckPath(Vector2 _start, Vector2 _end, out float _distance)
    {
        Node start = NodeManager.GetNode((int)_start.x,(int)_start.y);
        Node destination = NodeManager.GetNode((int)_end.x, (int)_end.y);
        if (start == null || destination == null || start == destination)
        {
            _distance = 0;
            return false;
        }

        // CheckPath runs the search without smoothing and reports only whether a route exists.
        if (FindPath(start, destination, false, out _distance) == null)
            return false;

        return true;
    }

    public static List<Node> FindPath(Node start, Node destination)
    {
        float _distance;
        return FindPath(start,destination,false, out _distance);
    }

    public static List<Node> FindPath(Node start, Node destination, bool _fill_and_smoth, out float _distance)
    {    
        _distance = 0;
        // A blocked destination returns null at once, without exploring the whole reachable area.
        if(!destination.IsPass())
            return null;

        List<Node> visitedNodes = new List<Node>();

        PriorityQueue prioritizedPaths = new PriorityQueue();

        prioritizedPaths.Enqueue(0, new Path2(start));

        while (!prioritizedPaths.IsEmpty)
        {
            Path2 currentPath = prioritizedPaths.Dequeue();
            // A node can be queued by several routes; only the first one dequeued, the one with
            // the lowest priority, expands it.
            if (visitedNodes.Contains(currentPath.LastStep))
                continue;

            if (currentPath.LastStep.Equals(destination))
            {
                return Smooth(currentPath, _fill_and_smoth);
            }

            visitedNodes.Add(currentPath.LastStep);

            for (int col = -1; col < 2; col++)
            {
                for (int row = -1; row < 2; row++)
                {
                    if (col == 0 && row == 0)
                        continue;

                    // Because == binds tighter than ^, this reads (col==0) ^ (row!=0), which is
                    // true only when both offsets are non-zero; diagonals are skipped and the four
                    // orthogonal neighbours remain.
                    if (col==0 ^ row==0 == false)
                        continue;

                    Node node = currentPath.LastStep;

                    if (node.column + col < 0 || node.column + col >= NodeManager.map_size.x || node.row + row < 0 || node.row + row >= NodeManager.map_size.y)
                        continue;

                    Node step = NodeManager.GetNode(node.column + col, node.row + row);

                    if (!step.IsPass())
                        continue;

                    float stepCost = Distance(currentPath.LastStep, step);
                    // _distance sums the cost of every step pushed during the search, not only the
                    // steps of the returned route.
                    _distance+=stepCost;
                    Path2 nextPath = currentPath.AddStep(step, stepCost);
                    prioritizedPaths.Enqueue(nextPath.TotalCost + Estimate(step, destination), nextPath);
                }
            }
        }
        return null;
    }

    static float Distance(Node _node_1, Node _node_2)
    {
        // Cells sharing a column or a row cost 10; any other pair costs 140.
        if (_node_1.column == _node_2.column || _node_1.row == _node_2.row)
            return 10;
        return 140;
    }

    static float Estimate(Node _node)
    {
        return 0;
    }

    static float Estimate(Node _curr, Node _end)
    {
        // This is 100 times the Manhattan distance: 3 columns and 2 rows away gives 10 * (30 + 20)
        // = 500, which far outweighs the 10 per step, so nodes that look nearer are expanded
        // first.
        return 10 * (10*Mathf.Abs(_curr.column - _end.column) + 10*Mathf.Abs(_curr.row - _end.row));
    }

    private static List<Node> Smooth(Path2 _path, bool _smooth)
    {
        List<Node> path = new List<Node>();
        path.Add(_path.LastStep);
        // Walks back to the start, inserting at the front so the list runs from start to
        // destination.
        while (_path.PreviousSteps != null)
        {
            _path = _path.PreviousSteps;
            path.Insert(0, _path.LastStep);
        }

        if (path.Count <= 2 || !_smooth)
            return path;

        // For each kept node, finds the farthest later node reachable in a straight line and
        // removes the nodes between them; A, B, C, D with a clear line from A to D becomes A, D.
        for (int i = 0; i < path.Count - 1; i++)
        {
            Node start_node = path[i];
            for (int j = path.Count - 1; j > i + 1; j--)
            {
                if(j - i - 1  > 0 && LineFindPath(start_node, path[j]))
                {
                    path.RemoveRange(i+1,j-i-1);
                    break;
                }
            }
        }

        return path;
    }

    static bool LineFindPath(Node _start, Node _end)
    {
        Vector3 start = NodeManager.GetMapPos(_start.column, _start.row);
        Vector3 end = NodeManager.GetMapPos(_end.column, _end.row);
        Vector3 curr = start;

        Vector2 old_curr = NodeManager.CalcMapPoint(start);
        Vector2 map_curr = new Vector2(_start.column, _start.row);

        Vector2 base_map_curr;
        // Samples the line between the two world centres in steps of 0.01 up to t = 1, checking
        // each cell as it is entered.
        for (float t = 0.0f; t < 1.0f; )
        {
            t += 0.01f;
            if(t>1.0f)
                t = 1.0f;
            curr = Vector3.Lerp(start, end, t);

            old_curr = NodeManager.CalcMapPoint(curr);
            if ((int)old_curr.x != map_curr.x || (int)old_curr.y != map_curr.y)
            {
                base_map_curr = map_curr;
                map_curr.x = (int)old_curr.x;
                map_curr.y = (int)old_curr.y;
                if (!NodeManager.IsNodePass((int)map_curr.x, (int)map_curr.y))
                {
                    return false;
                }
                // When one sample changes both column and row, the two cells beside that corner
                // must also be passable, so the line can't slip between two blocked cells.
                if ((int)base_map_curr.x != (int)old_curr.x && (int)base_map_curr.y != (int)old_curr.y)
                {
                    if(!NodeManager.IsNodePass((int)base_map_curr.x+((int)old_curr.x-(int)base_map_curr.x), (int)base_map_curr.y) ||
                       !NodeManager.IsNodePass((int)base_map_curr.x, (int)base_map_curr.y+((int)old_curr.y-(int)base_map_curr.y)))
                    {
                        Debug.Log ("zashli");
                        return false;                        
                    }
                }
            }
        }
        return true;
    }
}
