using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Base behaviour of the Up package.
    /// </summary>
    public class UpBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Returns the component of type T on this object, adding one first if there is none.
        /// </summary>
        protected T RegistComponent<T>() where T : Component
        {
            T component = GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
