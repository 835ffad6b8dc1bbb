using System;
using System.Globalization;
using UnityEngine;

namespace Talmeria.Up
{
    /// <summary>
    /// Small helpers for numbers, vectors, colours, transforms and textures.
    /// </summary>
    public static class Util
    {
        public const float EPSILON = 0.001f;

        public static bool Same(float a, float b)
        {
            return Mathf.Abs(a - b) < EPSILON;
        }

        public static bool Same(Vector3 a, Vector3 b)
        {
            return Same(a.x, b.x) && Same(a.y, b.y) && Same(a.z, b.z);
        }

        /// <summary>
        /// True when a and b are no further apart than range.
        /// </summary>
        public static bool Similar(Vector2 a, Vector2 b, float range)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            return dx * dx + dy * dy <= range * range;
        }

        /// <summary>
        /// True when min &lt;= value &lt; max.
        /// </summary>
        public static bool Range(int value, int min, int max)
        {
            return value >= min && value < max;
        }

        /// <summary>
        /// Moves cur toward goal by step, stopping at goal.
        /// </summary>
        public static float FloatIncrease(float cur, float goal, float step)
        {
            if (cur < goal)
                return Mathf.Min(cur + step, goal);
            return Mathf.Max(cur - step, goal);
        }

        /// <summary>
        /// The inverse of a time weight, as a speed factor: weight 0.7 (quicker) gives about 1.43.
        /// </summary>
        public static float ReverseWeight(float weight)
        {
            return 1f / weight;
        }

        public static Vector3 GetYZero(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        /// <summary>
        /// The same point at height y.
        /// </summary>
        public static Vector3 GetYAdjust(Vector3 v, float y)
        {
            return new Vector3(v.x, y, v.z);
        }

        /// <summary>
        /// Digits grouped by threes: 1234 gives "1,234".
        /// </summary>
        public static string Num2Comma3(int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static Color ToColor(int r, int g, int b, int a = 255)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Parses an enum value by name; a name that is not one gives the type's default (its
        /// first value).
        /// </summary>
        public static T ToEnum<T>(string name) where T : struct
        {
            T result;
            if (Enum.TryParse<T>(name, out result))
                return result;
            return default(T);
        }

        /// <summary>
        /// Finds a descendant of parent by name, depth first; null if none.
        /// </summary>
        public static Transform FindChild(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; ++i)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;

                Transform found = FindChild(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Puts trans and all its descendants on layer.
        /// </summary>
        public static void SetLayerChild(Transform trans, int layer)
        {
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; ++i)
            {
                SetLayerChild(trans.GetChild(i), layer);
            }
        }

        /// <summary>
        /// A new texture of width x height with source's image stretched onto it, sampled
        /// bilinearly for smooth images or by nearest pixel for crisp ones.
        /// </summary>
        public static Texture2D ScaleTexture(Texture2D source, int width, int height, bool bilinear)
        {
            Texture2D result = new Texture2D(width, height);
            result.name = source.name;

            Color[] pixels = new Color[width * height];
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    if (bilinear)
                        pixels[y * width + x] = source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
                    else
                        pixels[y * width + x] = source.GetPixel(x * source.width / width, y * source.height / height);
                }
            }
            result.SetPixels(0, 0, width, height, pixels);
            result.Apply();
            return result;
        }
    }
}
