using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Observer registry keyed by any object (boxed enum values compare by value). Observers
    /// registered with removeOnLevelLoad are dropped once another level has loaded; the others
    /// stay until removed.
    /// </summary>
    public class Event : Singleton<Event>
    {
        public delegate void EventCallback(object[] args);

        private class Observer
        {
            public Delegate callback;
            public bool removeOnLevelLoad;
        }

        private Dictionary<object, List<Observer>> observers_ = new Dictionary<object, List<Observer>>();
        private string level_;

        public void RegisterObserver(object key, EventCallback callback, bool removeOnLevelLoad = true)
        {
            Register(key, callback, removeOnLevelLoad);
        }

        public void RegisterObserver(object key, Action callback, bool removeOnLevelLoad = true)
        {
            Register(key, callback, removeOnLevelLoad);
        }

        public void RemoveObserver(object key, EventCallback callback)
        {
            Remove(key, callback);
        }

        public void RemoveObserver(object key, Action callback)
        {
            Remove(key, callback);
        }

        /// <summary>
        /// Calls every observer of key in order of registration. The list is copied first, so an
        /// observer may add or remove observers while it runs.
        /// </summary>
        public void NotifyObservers(object key, params object[] args)
        {
            DropLevelObservers();

            List<Observer> list;
            if (!observers_.TryGetValue(key, out list))
            {
                return;
            }

            foreach (Observer observer in list.ToArray())
            {
                EventCallback callback = observer.callback as EventCallback;
                if (callback != null)
                {
                    callback(args);
                }
                else
                {
                    ((Action)observer.callback)();
                }
            }
        }

        private void Register(object key, Delegate callback, bool removeOnLevelLoad)
        {
            DropLevelObservers();

            List<Observer> list;
            if (!observers_.TryGetValue(key, out list))
            {
                list = new List<Observer>();
                observers_.Add(key, list);
            }

            // A delegate already registered for the key is not added twice.
            if (list.Exists(o => o.callback.Equals(callback)))
            {
                return;
            }

            Observer observer = new Observer();
            observer.callback = callback;
            observer.removeOnLevelLoad = removeOnLevelLoad;
            list.Add(observer);
        }

        private void Remove(object key, Delegate callback)
        {
            List<Observer> list;
            if (observers_.TryGetValue(key, out list))
            {
                // Delegates are equal when they share target and method, so a new delegate made
                // from the same method removes the registered one.
                list.RemoveAll(o => o.callback.Equals(callback));
            }
        }

        /// <summary>
        /// Drops the level-bound observers once the loaded level has changed since the last call.
        /// Every call checks first, so observers registered after a load belong to the new level.
        /// </summary>
        private void DropLevelObservers()
        {
            string level = Application.loadedLevelName;
            if (level == level_)
            {
                return;
            }

            if (level_ != null)
            {
                foreach (List<Observer> list in observers_.Values)
                {
                    list.RemoveAll(o => o.removeOnLevelLoad);
                }
            }
            level_ = level;
        }
    }
}
