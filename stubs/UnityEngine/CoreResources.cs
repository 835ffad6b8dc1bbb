// Stand-in for Unity's Resources and TextAsset: the start's prefabs by path, data files, blank art for the rest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Loads what StandIn.AddPrefab registered, files under Resources/ beside the build, else a blank asset.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>The same path (and type) gives the same asset each time.</summary>
        public static Object Load(string path, Type type)
        {
            if (StandIn.prefabs.ContainsKey(path))
            {
                GameObject prefab = Prefab(path);
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    return prefab;
                }
                if (typeof(Component).IsAssignableFrom(type))
                {
                    return prefab == null ? null : prefab.GetComponent(type);
                }
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = Text(path);
                if (text != null || type == typeof(TextAsset))
                {
                    return text;
                }
            }
            // A path with no prefab or data file gives a blank asset of the asked type here,
            // unlike Unity, which returns null for a path it cannot load.
            return Blank(path, type);
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll<Object>(path);
        }

        /// <summary>Registered prefabs under that folder in registration order, then its data files.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string folder = path.TrimEnd('/') + "/";
            foreach (string p in StandIn.prefabOrder.ToArray())
            {
                if ((p == path || p.StartsWith(folder)) && Load(p, typeof(T)) is T asset)
                {
                    list.Add(asset);
                }
            }
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            {
                var files = new List<string>(Directory.GetFiles(dir));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if ((f.EndsWith(".bytes") || f.EndsWith(".txt")) && Text(folder + Path.GetFileNameWithoutExtension(f)) is T text)
                    {
                        list.Add(text);
                    }
                }
            }
            return list.ToArray();
        }

        private static GameObject Prefab(string path)
        {
            if (cache.TryGetValue(path, out Object done))
            {
                return done as GameObject;
            }
            StandIn.assetDepth++;
            GameObject g;
            try
            {
                g = StandIn.prefabs[path]();
            }
            finally
            {
                StandIn.assetDepth--;
            }
            if (g != null)
            {
                g.name = Last(path);
            }
            cache[path] = g;
            return g;
        }

        private static TextAsset Text(string path)
        {
            string key = path + "|TextAsset";
            if (cache.TryGetValue(key, out Object done))
            {
                return (TextAsset)done;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            TextAsset text = null;
            // Only .bytes and .txt files are read as data here, while Unity also imports other
            // text extensions, such as .json, .xml and .csv, as TextAssets.
            foreach (string ext in new[] { ".bytes", ".txt" })
            {
                if (File.Exists(file + ext))
                {
                    text = new TextAsset(File.ReadAllBytes(file + ext)) { name = Last(path) };
                    break;
                }
            }
            if (text != null)
            {
                cache[key] = text;
            }
            return text;
        }

        // Missing art: a blank asset of the asked type, named after the path's last segment.
        private static Object Blank(string path, Type type)
        {
            if (type == typeof(Object))
            {
                type = typeof(GameObject);
            }
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out Object done))
            {
                return done;
            }
            Object blank = null;
            if (type == typeof(GameObject))
            {
                blank = new GameObject(Last(path), false);
            }
            else if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                blank = new Texture2D(90, 90);
            }
            else if (!type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                blank = (Object)Activator.CreateInstance(type);
            }
            if (blank != null)
            {
                blank.name = Last(path);
                cache[key] = blank;
            }
            return blank;
        }

        private static string Last(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    /// <summary>A data file's contents.</summary>
    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }
}
