/*
 * Keeps this object at a fixed offset from the target. It runs in LateUpdate so it uses the
 * target's position after that frame's Update has moved it.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    [SerializeField] private Transform target;
    [SerializeField] private Vector3 offset;

    void LateUpdate()
    {
        if (target != null)
            transform.position = offset + target.position;
    }
}
