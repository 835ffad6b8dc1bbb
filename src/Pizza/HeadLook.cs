using UnityEngine;

/// <summary>
/// Turns its object to face targetObj on the ground plane after the frame's animation and movement.
/// Nothing happens while no target is set.
/// </summary>
public class HeadLook : MonoBehaviour
{
    public Transform targetObj;

    void LateUpdate()
    {
        if (targetObj == null)
        {
            return;
        }

        Vector3 dir = targetObj.position - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
