using UnityEngine;

public class SpinForward : MonoBehaviour
{
    public float speed = 100;

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about the local z axis, scaled by frame time so the rate does not
        // depend on frame rate.
        transform.Rotate(Vector3.forward * Time.deltaTime * speed);
    }
}
