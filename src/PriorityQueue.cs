/*
 * Orders Path2 values by float priority, keeping a FIFO queue for each distinct priority in a
 * Hashtable, so values with equal priority come out in insertion order. min_key is recomputed by
 * scanning all keys whenever a key is added or a bucket empties.
 */
using System.Collections;
using System.Collections.Generic;

class PriorityQueue
{
    private float min_key = 0;

    private Hashtable hash = new Hashtable();

    public void Enqueue(float priority, Path2 value)
    {
        Queue<Path2> list;

        if (!hash.ContainsKey(priority))
        {
            list = new Queue<Path2>();

            hash.Add(priority, list);

            FindMinKey();
        }
        else
            list = (Queue<Path2>)hash[priority];

        list.Enqueue(value);
    }

    public Path2 Dequeue()
    {
        Queue<Path2> list = hash[min_key] as Queue<Path2>;
        Path2 value = list.Dequeue();
        if (list.Count == 0)
        {
            hash.Remove(min_key);
            FindMinKey();
        }
        return value;
    }

    private void FindMinKey()
    {	
        // Starting value for the scan; when the table is empty, min_key stays at it.
        min_key = 10000000;
        foreach (float key in hash.Keys)
        {
            if (key < min_key)
                min_key = key;
        }
    }

    public bool IsEmpty
    {
        get { return hash.Count == 0; }
    }
}
