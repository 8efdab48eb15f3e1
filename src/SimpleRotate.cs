using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    public Vector3 axis = Vector3.up;
    public float anglePerSecond = 90;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Scaled by frame time so the spin rate is anglePerSecond degrees per second whatever the
        // frame rate.
        transform.Rotate(axis, anglePerSecond * Time.deltaTime);
    }
}
