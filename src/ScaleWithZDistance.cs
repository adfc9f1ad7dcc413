/*
 * Each frame scales the object from MaxScale at MinZ to MinScale at MaxZ by its world z.
 */
using UnityEngine;

public class ScaleWithZDistance : MonoBehaviour
{
    public Vector3 MaxScale;
    public Vector3 MinScale;

    public float MaxZ;
    public float MinZ;

    private void Update()
    {
        // Vector3.Lerp clamps t to 0..1; e.g. MinZ 0, MaxZ 10 and z 5 give the midpoint scale.
        transform.localScale = Vector3.Lerp(MaxScale, MinScale, (transform.position.z - MinZ) / (MaxZ - MinZ));
    }
}
