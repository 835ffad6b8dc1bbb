using UnityEngine;
using Talmeria.Up;
using Talmeria.Pizza;

/// <summary>
/// Keeps a thief facing the player's character on the ground plane; the AI turns it off when the
/// thief dies or takes the pizza.
/// </summary>
public class LookAtObject : MonoBehaviour
{
    void LateUpdate()
    {
        GameObject target = Singleton<GameMain>.Instance.CurrentCharacter;
        if (target == null)
        {
            return;
        }

        Vector3 dir = target.transform.position - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
