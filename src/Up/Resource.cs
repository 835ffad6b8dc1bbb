using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Loads assets by Resources path.
    /// </summary>
    public class Resource : Singleton<Resource>
    {
        public T Load<T>(string path) where T : Object
        {
            return Resources.Load<T>(path);
        }

        /// <summary>
        /// Loads the asset and returns a copy of it (a scene object for a GameObject); null when
        /// nothing is found at path.
        /// </summary>
        public T LoadInstance<T>(string path) where T : Object
        {
            T asset = Load<T>(path);
            if (asset == null)
            {
                return null;
            }
            return Instantiate(asset);
        }

        public Object[] LoadAll(string path)
        {
            return Resources.LoadAll(path);
        }
    }
}
