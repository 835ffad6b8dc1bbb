// Stand-in for Unity's Application and AsyncOperation: paths under StandIn.DataFolder, quit, URLs, level loads.
using System.IO;

namespace UnityEngine
{
    /// <summary>An Android player whose folders live under StandIn.DataFolder.</summary>
    public static class Application
    {
        /// <summary>DataFolder/files (created on use), as on Android.</summary>
        public static string persistentDataPath { get { return Folder("files"); } }
        public static string dataPath { get { return Folder("Data"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string loadedLevelName { get; internal set; } = "";

        private static string Folder(string name)
        {
            string path = StandIn.DataFolder.TrimEnd('/', '\\') + "/" + name;
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Asks the host to stop (StandIn.QuitRequested).</summary>
        public static void Quit()
        {
            StandIn.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        /// <summary>The level loads at the end of this frame; isDone then turns true.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            StandIn.pendingLoads.Add(new System.Collections.Generic.KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }
    }

    /// <summary>A level load in progress; a coroutine may yield it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
