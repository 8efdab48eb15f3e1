/*
 * Decides each frame whether this part may be merged into its block. It may not while move is set,
 * while its Block is marked for_explode, while its FadeObject alpha is not exactly 1, while its
 * ChestEmissionRed has left the start colour, or while its ChangeEmmisionColor is emitting. Block,
 * FadeObject and ChestEmissionRed are looked up on this object first, then on its parent. Each
 * assignment to NeedCombine rebuilds the grandparent's CombineChildrenForBlock and shows either
 * the merged mesh or this renderer.
 */
using UnityEngine;

public class CombineController : MonoBehaviourEx
{
    private Block block;

    private FadeObject fade;
    private ChestEmissionRed cer;
    private ChangeEmmisionColor cec;

    public bool move;

    private Material combined_mat;
    
    [SerializeField]
    private Material not_combined_mat;

    private CombineChildrenForBlock ccb;

    void Start()
    {
        // The material present at Start is the one shown while merged.
        combined_mat = renderer.material;

        block = GetComponent<Block>();
        if (block == null)
        {
            block = (Block)transform.parent.GetComponent<Block>();
        }

        fade = GetComponent<FadeObject>();
        if (fade == null)
        {
            fade = (FadeObject)transform.parent.GetComponent<FadeObject>();
        }

        cer = GetComponent<ChestEmissionRed>();
        if (cer == null)
        {
            cer = (ChestEmissionRed)transform.parent.GetComponent<ChestEmissionRed>();
        }

        cec = GetComponent<ChangeEmmisionColor>();
    }

    void Update()
    {
        if (move || 
            (block != null && block.for_explode) || 
            (fade != null && fade.CurrentAlpha != 1.0f) || 
            (cer != null && !cer.IsStartColor()) ||
            (cec != null && cec.IsEmissionNow()))
        {
            // The setter rebuilds the merged mesh on every assignment, so it is assigned only when
            // the value changes.
            if (NeedCombine)
            {
                NeedCombine = false;                
            }
        }
        else
        {
            if (!NeedCombine)
            {
                NeedCombine = true;
            }
        }
    }

    private bool need_combine = true;

    public bool NeedCombine
    {
        get
        {
            return need_combine;
        }
        
        set
        {
            // The value is stored before Combine runs, because Combine reads NeedCombine on every
            // controller to decide what to merge.
            need_combine = value;
            
            if (transform.parent != null && transform.parent.transform.parent != null)
            {
                ccb = transform.parent.transform.parent.GetComponent<CombineChildrenForBlock>();
                if (ccb != null)
                {
                    // Materials swap only when both are set; the rebuild happens either way.
                    if (combined_mat != null && not_combined_mat != null)
                    {
                        if (need_combine)
                        {
                            renderer.material = combined_mat;
                        }
                        else
                        {
                            renderer.material = not_combined_mat;
                        }
                    }

                    ccb.Combine();
                    
                    if (need_combine)
                    {
                        // A merged part hides its own renderer, since the block's mesh draws it.
                        renderer.enabled = false;
                    }
                    else
                    {
                        renderer.enabled = true;
                    }
                }
            }
        }
    }

}
