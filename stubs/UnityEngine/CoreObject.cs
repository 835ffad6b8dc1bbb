// Stand-in for Unity's UnityEngine.Object: names, destroyed-as-null, Instantiate, Destroy and find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        private string objName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        /// <summary>A GameObject (or a component's object) is copied with its children; other assets are copied field by field, their arrays and collections too.</summary>
        public static Object Instantiate(Object original)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                GameObject src = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject copy = CopyTree(src, null, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, pair.Value, map, 0);
                        if (c is Behaviour b)
                        {
                            ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                        }
                    }
                }
                StandIn.AddTree(copy);
                return (Object)map[original];
            }
            // Assets are cloned member by member, so a field holding an instance of a plain class
            // still points at the original's object, while Unity copies assets through its
            // serializer.
            Object asset = (Object)original.MemberwiseClone();
            asset.name = original.name + "(Clone)";
            for (Type t = asset.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(asset);
                    if (v is Array a)
                    {
                        f.SetValue(asset, a.Clone());
                    }
                    else if (v is ICollection)
                    {
                        f.SetValue(asset, Activator.CreateInstance(v.GetType(), v));
                    }
                }
            }
            return asset;
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.activeSelf = src.activeSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            Transform st = src.transform, dt = dst.transform;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            dt.Link(parent);
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = dst;
                    dst.components.Add(n);
                    map[c] = n;
                }
            }
            foreach (Transform child in st.children)
            {
                CopyTree(child.gameObject, dt, map);
            }
            return dst;
        }

        // Fields below the engine's base classes, as Unity's serializer would copy them.
        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied here unless they are marked NonSerialized, while
                    // Unity's serializer copies a private field only when it carries
                    // SerializeField.
                    if (!f.IsNotSerialized && Copyable(f.FieldType))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                    }
                }
            }
        }

        private static bool Copyable(Type t)
        {
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || t == typeof(string))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Copyable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                }
                return na;
            }
            if (v is IList list)
            {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list)
                {
                    nl.Add(CopyValue(e, map, depth));
                }
                return nl;
            }
            if (depth > 7)
            {
                return null;
            }
            object n = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
            {
                StandIn.pendingDestroy.Add(obj);
            }
        }

        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                StandIn.timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            StandIn.DestroyNow(obj);
        }

        /// <summary>The object's root survives LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (g != null)
            {
                g.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in StandIn.FindAll(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in StandIn.FindAll(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }
    }
}
