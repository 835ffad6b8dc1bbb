using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// One behaviour of type T, found in the scene or created on its own object on first use. Its
    /// object survives level loads.
    /// </summary>
    public class Singleton<T> : UpBehaviour where T : UpBehaviour
    {
        // Compared with Unity's null test, so a destroyed instance counts as none.
        protected static T instance_;

        public static T Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = FindObjectOfType<T>();
                    if (instance_ == null)
                    {
                        // AddComponent runs Awake at once, which records the new instance.
                        instance_ = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance_;
            }
        }

        public static T Create()
        {
            return Instance;
        }

        /// <summary>
        /// Tells whether the instance exists, without creating it.
        /// </summary>
        public static bool CheckInstance()
        {
            return instance_ != null;
        }

        /// <summary>
        /// The first instance to wake wins. A later one leaves instance_ alone; subclasses test
        /// instance_ against this to skip their own set-up.
        /// </summary>
        protected virtual void Awake()
        {
            if (instance_ == null)
            {
                instance_ = this as T;
            }

            if (instance_ == this)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Clears the instance and destroys its object. Subclasses unhook their observers here.
        /// </summary>
        public virtual void ReleaseInstance()
        {
            if (instance_ == this)
            {
                instance_ = null;
            }
            Destroy(gameObject);
        }

        // Singletons are released on shutdown in no fixed order, so one may find another
        // already gone (hence CheckInstance in the overrides).
        private void OnApplicationQuit()
        {
            ReleaseInstance();
        }
    }
}
