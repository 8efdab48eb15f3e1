/*
 * Keeps a static, row-major grid of Node objects, each with a PassAbility counter. Obstacles raise
 * the counter and removals lower it, so overlapping shapes stack and removing one leaves the
 * others in place. CreateNodeMap must run first: it builds the list, sets every border cell to 1,
 * and computes map_offset, which every conversion between world x/z and column/row depends on.
 * Rectangles and circles in world units are turned into cell ranges and counted into the grid, and
 * the grid can be written to or read from an XML list of integers. Path2 is the linked step record
 * that PathFinder builds over these nodes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class NodeManager
{
    public static Vector2 map_size  =   new Vector2(1000.0f, 1000.0f);

    public static int cell_size_x   =   32;

    public static int cell_size_y   =   46;

    /// <summary>
    /// Computed once from the initial cell sizes; later changes to cell_size_x or cell_size_y don't
    /// update it.
    /// </summary>
    public static Vector2 cell_size = new Vector2(cell_size_x, cell_size_y);

    /// <summary>
    /// World position that, together with half a cell, places cell 0 so the grid is centred on the
    /// origin; it is set by CreateNodeMap.
    /// </summary>
    public static Vector3 map_offset = new Vector3();

    static List<Node> node_list = new List<Node>();

    /// <summary>
    /// Circles added so far, paired by index with circles_radius.
    /// </summary>
    public static List<Vector2> circles_pos = new List<Vector2>();

    public static List<float> circles_radius = new List<float>();

    public static void SaveLevel()
    {
        // Encoding.Unicode writes UTF-16, so LoadLevel has to read with the same encoding; the
        // file sits under Application.dataPath.
        TextWriter writer = new StreamWriter(Application.dataPath + "/" + "level_nodes" + ".xml",false,System.Text.Encoding.Unicode);
        Serialize (writer);        
        writer.Close();
    }

    public static void LoadLevel()
    {        
        TextReader reader = new StreamReader(Application.dataPath + "/" + "level_nodes" + ".xml",System.Text.Encoding.Unicode);        
        Deserialize (reader);                
        reader.Close();
    }

    public static void Serialize(TextWriter writer)
    {
        // One int per cell in row-major order; border cells are forced to 1 in the grid itself
        // before they are written.
        List<int> save_data = new List<int>((int)(map_size.x) * (int)(map_size.y));
        for (int row = 0; row < (int)map_size.y; row++) {
            for (int col = 0; col < (int)map_size.x; col++) {
                if (col == 0 || row == 0 || col == (int)map_size.x - 1 || row == (int)map_size.y - 1) {
                    node_list [(int)(row * map_size.x) + col].PassAbility = 1;
                }
                save_data.Add(node_list [(int)(row * map_size.x) + col].PassAbility);
            }
        }
        XmlSerializer serializer = new XmlSerializer( typeof( List<int> ) );
        serializer.Serialize( writer, save_data );
    }

    public static void Deserialize(TextReader reader)
    {
        XmlSerializer serializer = new XmlSerializer( typeof( List<int> ));
        // Expects exactly map_size.x times map_size.y values in the same order; border cells are
        // set to 1 whatever the file holds.
        List<int> save_data = (List<int> )serializer.Deserialize( reader );
        for (int row = 0; row < (int)map_size.y; row++) {
            for (int col = 0; col < (int)map_size.x; col++) {
                if (col == 0 || row == 0 || col == (int)map_size.x - 1 || row == (int)map_size.y - 1) {
                    node_list [(int)(row * map_size.x) + col].PassAbility = 1;
                } else {
                    node_list[(int)(row * map_size.x) + col].PassAbility = save_data[(int)(row * map_size.x) + col];
                }
            }
        }
    }


    public static void CreateNodeMap(Vector2 _map_size)
    {
        map_size = _map_size;
        // Counts left by earlier obstacles are discarded with the old list, while circles_pos and
        // circles_radius are left as they are.
        node_list = new List<Node>((int)(map_size.x * map_size.y));

        for (int row = 0; row < (int)map_size.y; row++) {
            for (int col = 0; col < (int)map_size.x; col++) {
                Node node = new Node(col, row);

                if(col == 0 || row == 0 || col == (int)map_size.x - 1 || row == (int)map_size.y -1)
                    node.PassAbility = 1;

                node_list.Add(node);
            }
        }
        // For example, 10 columns of 32 give -160 + 16 = -144, and 10 rows of 46 give -230 + 23 =
        // -207.
        map_offset.x = -((float)map_size.x * cell_size_x) * 0.5f + cell_size_x * 0.5f;
        map_offset.y = -((float)map_size.y * cell_size_y) * 0.5f + cell_size_y * 0.5f;
    }

    public static int GetNodePassAbility(Vector2 _pos)
    {
        Node node = GetNode(_pos);
        // Cells off the grid report 1000.
        if (node == null)
            return 1000;

        return node.PassAbility; 
    }

    public static int GetNodePassAbility(int _column, int _row)
    {
        Node node = GetNode(_column, _row);
        if (node == null)
            return 1000;

        return node.PassAbility; 
    }

    public static bool SetNodePassAbility(int _column, int _row, int _path_ability)
    {
        Node node = GetNode(_column, _row);
        if (node == null)
            return false;
        
        node.PassAbility = _path_ability;

        return true;
    }

    public static bool SetNodePassAbility(Vector2 _pos, int _path_ability)
    {
        Node node = GetNode(_pos);
        if (node == null)
            return false;

        node.PassAbility = _path_ability;

        return true;
    }

    public static bool IncrementNodePassAbility(Vector2 _pos)
    {
        Node node = GetNode(_pos);
        if (node == null)
            return false;

        node.PassAbility++;

        return true;
    }

    public static bool IncrementNodePassAbility(int _column, int _row)
    {
        Node node = GetNode(_column,_row);
        if (node == null)
            return false;

        node.PassAbility++;

        return true;
    }

    public static bool DecrementNodePassAbility(Vector2 _pos)
    {
        Node node = GetNode(_pos);
        if (node == null)
            return false;

        node.PassAbility--;

        return true;
    }

    public static bool DecrementNodePassAbility(int _column, int _row)
    {
        Node node = GetNode(_column,_row);
        if (node == null)
            return false;

        node.PassAbility--;

        return true;
    }

    public static Node GetNode(Vector2 _pos)
    {
        // The Vector2 is truncated to whole cells. Each axis is bounds-checked separately, so a
        // column equal to the width can't wrap onto the next row even when the flat index is in
        // range.
        int index = (int)_pos.y * (int)map_size.x + (int)_pos.x;
        if (index >= node_list.Count || _pos.x < 0 || _pos.y < 0  || _pos.x >= (int)map_size.x || _pos.y >= (int)map_size.y)
            return null;

        return node_list[index];
    }

    public static Node GetNode(int _column, int _row)
    {
        int index = _row * (int)map_size.x + (int)_column;
        if (index >= node_list.Count || _column < 0 || _row < 0 || _column >= (int)map_size.x || _row >= (int)map_size.y)
            return null;

        return node_list[index];
    }

    public static bool IsNodePass(int _column, int _row)
    {
        Node node = GetNode(_column,_row);

        if (node != null && node.IsPass())
            return true;

        return false;
    }

    public static void AddRectangle(Rect _rect)
    {
        AddRectangle(new Vector2(_rect.xMin, _rect.yMin), new Vector2(_rect.xMax, _rect.yMax));
    }

    public static void AddRectangle(Vector2 _left_top, Vector2 _right_bottom)
    {
        // Corners become cells, and the far cell is exclusive. With map_offset.x at -144, x from
        // -144 to -80 covers columns 0 and 1, because CalcColumn(-80) is 2.
        _left_top.x = CalcColumn((int)_left_top.x);
        _left_top.y = CalcRow ((int)_left_top.y);

        _right_bottom.x = CalcColumn((int)_right_bottom.x);
        _right_bottom.y = CalcRow ((int)_right_bottom.y);

        for (int row = (int)_left_top.y; row < _right_bottom.y; row++) {
            // A negative start jumps straight to 0, and cells past the edge end the loop, so any
            // part outside the map is dropped.
            if (row < 0)
                row = 0;
            if (row >= map_size.y)
                break;

            for (int col = (int)_left_top.x; col < _right_bottom.x; col++) {
                if (col < 0)
                    col = 0;
                if (col >= map_size.x)
                    break;

                // Increments stack: a cell under two rectangles ends up 2 higher and needs two
                // removals to return.
                IncrementNodePassAbility(col,row);
            }
        }
    }

    public static void AddCircle(Vector3 _pos, float _radius)
    {
        Debug.Log("c pos " + _pos + " r " + _radius);
        // World x and z map to the grid's x and y.
        AddCircle(new Vector2(_pos.x, _pos.z), _radius);
    }


    public static void AddCircle(Vector2 _pos, float _radius)
    {
        circles_pos.Add(_pos);
        circles_radius.Add(_radius);
        // The search box starts one cell before the circle's low edge and spans 2r/cell_size_x + 3
        // columns and 3r/cell_size_y + 3 rows.
        Rect rect = new Rect(CalcColumn((int)(_pos.x - _radius))-1, CalcRow((int)(_pos.y - _radius))-1, ((_radius * 2.0f) / (float)cell_size_x) + 3, ((_radius * 3.0f) / (float)cell_size_y) + 3);

        for (int row = (int)rect.yMin; row < (int)rect.yMax; row++) {
            if (row < 0)
                row = 0;
            if (row >= map_size.y)
                break;

            for (int col = (int)rect.xMin; col < (int)rect.xMax; col++) {
                if (col < 0)
                    col = 0;
                if (col >= map_size.x)
                    break;

                // A cell counts as covered when any of its four corners, taken as
                // CalcPosX/CalcPosY plus or minus half a cell, lies strictly inside the radius.
                if((_pos - new Vector2(CalcPosX(col) - cell_size_x * 0.5f, CalcPosY(row) - cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) + cell_size_x * 0.5f, CalcPosY(row) - cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) + cell_size_x * 0.5f, CalcPosY(row) + cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) - cell_size_x * 0.5f, CalcPosY(row) + cell_size_y * 0.5f)).magnitude < _radius
                    )
                    IncrementNodePassAbility(col,row);
            }
        }
    }

    public static void RemoveRectangle(Rect _rect)
    {
        RemoveRectangle(new Vector2(_rect.xMin, _rect.yMin), new Vector2(_rect.xMax, _rect.yMax));
    }

    public static void RemoveRectangle(Vector2 _left_top, Vector2 _right_bottom)
    {
        _left_top.x = CalcColumn((int)_left_top.x);
        _left_top.y = CalcRow ((int)_left_top.y);

        _right_bottom.x = CalcColumn((int)_right_bottom.x);
        _right_bottom.y = CalcRow ((int)_right_bottom.y);

        for (int row = (int)_left_top.y; row < _right_bottom.y; row++) {
            if (row < 0)
                row = 0;
            if (row >= map_size.y)
                break;
            
            for (int col = (int)_left_top.x; col < _right_bottom.x; col++) {
                if (col < 0)
                    col = 0;
                if (col >= map_size.x)
                    break;
                
                DecrementNodePassAbility(col,row);
            }
        }
    }

    public static void RemoveCircle(Vector3 _pos, float _radius)
    {
        // Drops the first recorded circle with an equal radius from the bookkeeping lists;
        // positions aren't compared.
        for (int i = 0; i < circles_radius.Count; i++)
        {
            if (circles_radius[i] == _radius)
            {
                circles_pos.Remove(circles_pos[i]);
                circles_radius.Remove(circles_radius[i]);
                break;
            }
        }
        RemoveCircle(new Vector2(_pos.x, _pos.z), _radius);
    }

    public static void RemoveCircle(Vector2 _pos, float _radius)
    {
        // Uses the same search box and corner test as AddCircle, so matching calls undo each
        // other's increments.
        Rect rect = new Rect(CalcColumn((int)(_pos.x - _radius))-1, CalcRow((int)(_pos.y - _radius))-1, ((_radius * 2.0f) / (float)cell_size_x) + 3, ((_radius * 3.0f) / (float)cell_size_y) + 3);
        for (int row = (int)rect.yMin; row < (int)rect.yMax; row++) {
            if (row < 0)
                row = 0;
            if (row >= map_size.y)
                break;

            for (int col = (int)rect.xMin; col < (int)rect.xMax; col++) {
                if (col < 0)
                    col = 0;
                if (col >= map_size.x)
                    break;

                if((_pos - new Vector2(CalcPosX(col) - cell_size_x * 0.5f, CalcPosY(row) - cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) + cell_size_x * 0.5f, CalcPosY(row) - cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) + cell_size_x * 0.5f, CalcPosY(row) + cell_size_y * 0.5f)).magnitude < _radius ||
                    (_pos - new Vector2(CalcPosX(col) - cell_size_x * 0.5f, CalcPosY(row) + cell_size_y * 0.5f)).magnitude < _radius
                   )
                    DecrementNodePassAbility(col,row);
            }
        }
    }

    public static int CalcPosX(int _column)
    {
        // With map_offset.x at -144 and 32-wide cells, column 0 gives -144 + 16 = -128 and column
        // 1 gives -96.
        return _column * cell_size_x + (int)(map_offset.x) + (int)(cell_size_x * 0.5f);
    }

    public static int CalcPosY(int _row)
    {
        return _row * cell_size_y + (int)(map_offset.y) + (int)(cell_size_y * 0.5f);
    }

    public static int CalcColumn(int _x)
    {
        // Integer division truncates toward zero, so with an offset of -144 both x = -128 and x =
        // -150 give column 0.
        return (_x - (int)(map_offset.x)) / cell_size_x;
    }

    public static int CalcRow(int _y)
    {
        return (_y - (int)(map_offset.y)) / cell_size_y;
    }

    public static Vector2 CalcMapPoint(Vector3 _pos)
    {
        // World z is used as the map's y axis.
        return new Vector2(CalcColumn((int)_pos.x), CalcRow((int)_pos.z));
    }

    public static Vector3 GetMapPos(int _column, int _row)
    {
        return new Vector3(CalcPosX(_column),0,CalcPosY(_row));
    }

    public static Vector3 GetMapPos(Vector2 _pos)
    {
        return new Vector3(CalcPosX((int)_pos.x),0,CalcPosY((int)_pos.y));
    }

}

/// <summary>
/// One step of a search path, linked back to the earlier steps and carrying the summed cost;
/// AddStep builds a new record on top of this one and leaves this one unchanged.
/// </summary>
public class Path2
{
    public Node LastStep;

    public Path2 PreviousSteps;

    public float TotalCost;

    private Path2(Node lastStep, Path2 previousSteps, float totalCost)
    {
        LastStep = lastStep;
        PreviousSteps = previousSteps;
        TotalCost = totalCost;
    }

    public Path2(Node start) : this(start, null, 0) { }

    public Path2 AddStep(Node step, float stepCost)
    {
        return new Path2(step, this, TotalCost + stepCost);
    }
}
