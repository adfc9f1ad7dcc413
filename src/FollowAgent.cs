/*
 * Keeps this object at a fixed offset from a target each frame and drives a sprite animator from
 * the target agent's velocity.
 */
using UnityEngine;
using UnityEngine.AI;

public class FollowAgent : MonoBehaviour
{
    public Transform target;
    public NavMeshAgent targetAgent;
    public Vector3 Offset;
    public Animator spriteAnim;

    // Update is called once per frame
    void Update()
    {
        transform.position = target.position + Offset;
        // FacingCamera is 0 while the agent moves along +z faster than 0.5, otherwise 1; e.g.
        // velocity.z 1.0 gives 0.
        spriteAnim.SetFloat("FacingCamera", targetAgent.velocity.z > 0.5f ? 0 : 1);
        // Speed receives the squared speed, so moving at 2 units per second sets 4.
        spriteAnim.SetFloat("Speed", targetAgent.velocity.sqrMagnitude);
    }
}
