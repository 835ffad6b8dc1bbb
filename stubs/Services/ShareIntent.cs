// Stand-in for the device's share sheet (SNS.ShareIntent): pictures are written under the save folder, sharing is logged.
using System.IO;
using UnityEngine;

namespace SNS
{
    public static class ShareIntent
    {
        public static void WritePicture(string fileName, byte[] bytes)
        {
            File.WriteAllBytes(GetPicturePath(fileName), bytes);
        }

        public static string GetPicturePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        public static void Share(string title, string subject, string text, string picturePath)
        {
            Debug.Log("ShareIntent.Share: " + title + " | " + subject + " | " + text + " | " + picturePath);
        }
    }
}
