/*
 * Flies an effect object through a list of blocks and explodes each one as it arrives. The spawner
 * calls AddStartPosition and AddPositionForMove. Update then waits out pause_before_start, lerps
 * toward the head of the list, explodes and removes that block, and swaps the farthest remaining
 * block to the head. When the list runs out or a block is gone, EndEffect hides the child
 * FadeControllers and a second countdown destroys the object. Level.need_stop_fly takes that same
 * countdown path.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChainMoveEffect : MonoBehaviour
{
    List<Block> block_for_destroy = null;

    [SerializeField]
    private float speed = 1.0f;

    private Vector3 start_pos = Vector3.zero;
    private float time = 0.0f;
    private Level level;

    [SerializeField]
    private float pause_before_start = 0.5f;

    [SerializeField]
    private GameObject effect;

    private bool end_effect = false;

    // Use this for initialization
    void Start()
    {
        level = Level.instance;
    }

    private bool EndEffect
    {
        get{ return end_effect; }
        set
        {
            if (end_effect == value)
                return;
            
            end_effect = value;
            
            if (value) 
            {
                Component[] comps = GetComponentsInChildren(typeof(FadeController));
                foreach (FadeController fade in comps) 
                {
                    fade.Hide();
                }
                // The start pause is reused as a 3 second fade-out timer before Destroy.
                pause_before_start = 3.0f;
            }


        }
    }

    // Update is called once per frame
    void Update()
    {
        if (level == null)
            return;

        // After EndEffect or a global stop only the countdown runs, and no more blocks are
        // exploded.
        if (EndEffect || Level.need_stop_fly)
        {
            pause_before_start -= Level.game_delta_time;
            if (pause_before_start < 0)
                Destroy(gameObject);
            return;
        }

        pause_before_start -= Level.game_delta_time;
        if (pause_before_start > 0)
            return;
        // Pins the timer below zero so later frames stay past the pause.
        pause_before_start = -1.0f;
        
        if (block_for_destroy != null && block_for_destroy.Count > 0)
        {
            // A block destroyed elsewhere compares equal to null here, and that ends the whole
            // chain.
            if (block_for_destroy[0] == null) //end effect
            {
                block_for_destroy.Remove(block_for_destroy[0]);
                EndEffect = true;
                return;
            }

            // time runs from 0 to 1 for each hop, so speed 2 gives half a second per block. The
            // lerp reads the block's current position, so it follows the block if it moves.
            time += Level.game_delta_time * speed;
            transform.position = Vector3.Lerp(start_pos, block_for_destroy[0].transform.position, time);

            if (time > 1.0f)
            {
                time = 0.0f;
                start_pos = (block_for_destroy[0]).transform.position;
                level.ExplodeBlock(block_for_destroy[0], false);
                Level.SetSaveCameraPos();
                level.SmallShake(-1);

                block_for_destroy.Remove(block_for_destroy[0]);

                //effect
                if (effect != null)
                {
                    Instantiate(effect, transform.position, Quaternion.identity);
                }

                if (block_for_destroy.Count == 0)
                {
                    EndEffect = true;
                }
                else if (block_for_destroy.Count > 1)
                {
                    // With two or more blocks left, the one farthest by squared distance from the
                    // just-exploded position is swapped to the head, so the chain jumps there
                    // next. With exactly one block left it is used as is.
                    int k = 0; 
                    float max_dist = 0.0f;
                    for (int i = 0; i < block_for_destroy.Count; i++)
                    {
                        Block bl = block_for_destroy[i];
                        if (bl != null)
                        {
                            if ((bl.transform.position - start_pos).sqrMagnitude > max_dist)
                            {
                                max_dist = (bl.transform.position - start_pos).sqrMagnitude;
                                k = i;
                            }
                        }
                    }

                    if (k != 0)
                    {
                        Block bl = block_for_destroy[0];
                        block_for_destroy[0] = block_for_destroy[k];
                        block_for_destroy[k] = bl;
                    }
                }
            } 
        }
        else
        {
            EndEffect = true;
        }
    }

    public void AddPositionForMove(Block _block)
    {
        if (_block == null)
            return;

        // The list is created on the first block, and null blocks are dropped. Blocks must be
        // added before the start pause ends, or Update finds the list empty and ends the effect.
        if (block_for_destroy == null)
        {
            block_for_destroy = new List<Block>();
            time = 0;
        }
        
        block_for_destroy.Add(_block);
    }

    public void AddStartPosition(Vector3 _pos)
    {
        start_pos = _pos;
        transform.position = _pos;
    }
}
