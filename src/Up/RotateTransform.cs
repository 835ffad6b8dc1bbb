using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Spins its object around its own up axis, speed turns a second (negative turns the other
    /// way).
    /// </summary>
    public class RotateTransform : UpBehaviour
    {
        public float speed;

        private void Update()
        {
            transform.Rotate(Vector3.up, speed * 360f * Time.deltaTime);
        }
    }
}
