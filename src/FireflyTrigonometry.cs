/*
 * Moves the object on a sine path: two phases step by fixed amounts per frame and wrap at 2π, and
 * x and y are their sines scaled by mod_x or mod_y, Time.deltaTime and 0.5, at the starting z.
 */
using UnityEngine;

public class FireflyTrigonometry : MonoBehaviour 
{ 
    float startpos_z;
    float pos_x;
    float pos_y;
    float cx;
    float cy;
    [HideInInspector]
    public float mod_x;
    public float speed_kx = 0.0125f;
    public float speed_ky = 0.0125f;
    public float mod_y = 1000;
    float k = 0.5f;
    
    void Start () 
    {
        startpos_z = transform.position.z;
    }
    
    void Update ()
    {      
        cx += speed_kx;
        if (cx >= 2 * Mathf.PI)
        {
            cx = 0;
        }
        cy += speed_ky;
        if (cy >= 2 * Mathf.PI)
        {
            cy = 0;
        }
        pos_y = mod_y * Mathf.Sin(cy) * Time.deltaTime * k;
        pos_x = mod_x * Mathf.Sin(cx) * Time.deltaTime * k;            
        transform.position = new Vector3(pos_x, pos_y, startpos_z);
    }   
}
