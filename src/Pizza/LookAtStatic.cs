using UnityEngine;

/// <summary>
/// Keeps its object facing one world direction whatever its parent does (the talk bubble faces
/// the camera).
/// </summary>
public class LookAtStatic : MonoBehaviour
{
    public Vector3 lookWorldVector;

    void LateUpdate()
    {
        if (lookWorldVector.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(lookWorldVector, Vector3.up);
        }
    }
}
