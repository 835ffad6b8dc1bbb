// Stand-in for Unity's Java bridge: no Java runs; the package answers its version from here.
namespace UnityEngine
{
    /// <summary>
    /// A Java object that answers every call: another object for object results, the package's
    /// version for versionName/versionCode, default values for the rest.
    /// </summary>
    public class AndroidJavaObject
    {
        /// <summary>The installed package's versionName, as the device reports it.</summary>
        public static string PackageVersionName = "1.0";

        /// <summary>The installed package's versionCode, as the device reports it.</summary>
        public static int PackageVersionCode = 1;

        internal AndroidJavaObject()
        {
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Answer<ReturnType>(methodName);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return Answer<FieldType>(fieldName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Answer<FieldType>(fieldName);
        }

        private static T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject();
            }
            if (member == "versionName" && typeof(T) == typeof(string))
            {
                return (T)(object)PackageVersionName;
            }
            if (member == "versionCode" && typeof(T) == typeof(int))
            {
                return (T)(object)PackageVersionCode;
            }
            return default(T);
        }
    }

    /// <summary>A Java class, reached by name.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
