/*
 * Every frame, including in the editor, moves this object to the world position of an assigned
 * Transform, leaving rotation and scale untouched.
 */
using UnityEngine;

[UnityEngine.ExecuteInEditMode]
public class FollowTransform : UnityEngine.MonoBehaviour
{
    [UnityEngine.SerializeField] private Transform transformToFollow;

    protected void Update()
    {
        if (!this.isActiveAndEnabled || !((UnityEngine.Object)this.transformToFollow != (UnityEngine.Object)null))
            return;
        this.transform.position = this.transformToFollow.position;
    }
}
