/*
 * Static helpers that read and write whole files, as bytes or as text, in two places: a documents
 * folder used by the Data methods and a save folder used by the Save methods. Each folder is built
 * from a Unity path chosen by platform. Text writes can pass through SecurityManager.EncryptString
 * and text reads through DecryptString, so a file must be read with the same flag it was written
 * with. When the file is missing, readers return null or the given default, and writers always
 * replace any existing file.
 */
using UnityEngine;
using System.IO;
using System;

// -----------------------------------------------------------
// Provide Tools to read or write file to documents path
public class UtilFile {

	public static bool ExistsSave(string filename) {
		string path = PathForSaveFile(filename);
		return File.Exists(path);
	}
	
	public static bool ExistsData(string filename) {
		string path = PathForDocumentsFile(filename);
		return File.Exists(path);
	}
	
	public static void WriteByteArrayToDataFile(string filename, byte[] byteData) {
		string path = PathForDocumentsFile(filename);

		// FileMode.Create creates the file or truncates an existing one, so the array replaces the
		// old contents. The folder must already exist, or the constructor throws.
		FileStream fileWrite = new FileStream(path, FileMode.Create, FileAccess.Write);
		
		fileWrite.Seek(0, SeekOrigin.Begin);
		fileWrite.Write(byteData, 0, byteData.Length);
		
		fileWrite.Close();
	}
	
	public static void WriteByteArrayToSaveFile(string filename, byte[] byteData) {
		string path = PathForSaveFile(filename);

		FileStream fileWrite = new FileStream(path, FileMode.Create, FileAccess.Write);
		
		fileWrite.Seek(0, SeekOrigin.Begin);
		fileWrite.Write(byteData, 0, byteData.Length);
		
		fileWrite.Close();
	}
		
	/// <summary>
	/// Returns null, not an empty array, when the file is missing, so callers must check the
	/// result.
	/// </summary>
	public static byte[] ReadByteArrayFromDataFile(string filename) {		
		byte[] returnData = null;
		string path = PathForDocumentsFile(filename);
		
		if (File.Exists(path)) {			
			FileStream fileRead = new FileStream(path, FileMode.Open, FileAccess.Read);
			
			returnData = new byte[fileRead.Length];
			fileRead.Read(returnData, 0, returnData.Length);
			fileRead.Close();
		}
		
		return returnData;
	}	
	
	public static byte[] ReadByteArrayFromSaveFile(string filename) {		
		byte[] returnData = null;
		string path = PathForSaveFile(filename);
		
		if (File.Exists(path)) {			
			FileStream fileRead = new FileStream(path, FileMode.Open, FileAccess.Read);
			
			returnData = new byte[fileRead.Length];
			fileRead.Read(returnData, 0, returnData.Length);
			fileRead.Close();
		}
		
		return returnData;
	}

    public static void WriteStringToDataFile(string filename, string str, bool isEncrypt = true)
    {
        string path = PathForDocumentsFile(filename);

        FileStream fileWrite = new FileStream(path, FileMode.Create, FileAccess.Write);

        // StreamWriter(Stream) writes UTF-8 without a byte order mark. Closing it also closes
        // fileWrite, and the later Close call then does nothing.
        StreamWriter writeData = new StreamWriter(fileWrite);
        if (isEncrypt)
        {
            string strEncrypt = SecurityManager.Instance.EncryptString(str);
            writeData.Write(strEncrypt);
        }
        else
        {
            writeData.Write(str);
        }

        writeData.Close();
        fileWrite.Close();
    }

    public static void WriteStringToSaveFile(string filename, string str, bool isEncrypt = true)
    {
        string path = PathForSaveFile(filename);

        FileStream fileWrite = new FileStream(path, FileMode.Create, FileAccess.Write);

        StreamWriter writeData = new StreamWriter(fileWrite);

        if (isEncrypt)
        {
            string strEncrypt = SecurityManager.Instance.EncryptString(str);
            writeData.Write(strEncrypt);
        }
        else
        {
            writeData.Write(str);
        }

        writeData.Close();
        fileWrite.Close();
    }

    public static string ReadStringFromSaveFile(string filename, string defaultString = "", bool isDecrypt = true)
    {
        string path = PathForSaveFile(filename);
        if (File.Exists(path))
        {
            string data = null;
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader readData = new StreamReader(file);

            data = readData.ReadToEnd();

            readData.Close();
            file.Close();

            if (isDecrypt)
            {
                string decrytStr = SecurityManager.Instance.DecryptString(data);
                // If DecryptString returns null, the method falls back to defaultString.
                return (decrytStr == null) ? defaultString : decrytStr;
            }
            else
            {
                return (data == null) ? defaultString : data;
            }
        }
        // A missing file gives defaultString; FileOption passes string.Empty here.
        return defaultString;
    }

    public static string ReadStringFromDataFile(string filename, string defaultString = "", bool isDecrypt = true)
    {
        string path = PathForDocumentsFile(filename);
        if (File.Exists(path))
        {
            string data = null;
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader readData = new StreamReader(file);

            data = readData.ReadToEnd();

            readData.Close();
            file.Close();

            if (isDecrypt)
            {
                string decrytStr = SecurityManager.Instance.DecryptString(data);
                return (decrytStr == null) ? defaultString : decrytStr;
            }
            else
            {
                return (data == null) ? defaultString : data;
            }
        }
        return defaultString;
    }

    public static string PathForDocumentsFile(string filename) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS this drops the last five characters of dataPath, then the final path segment,
            // and places the file in a Documents folder at that level.
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            // On Android this takes the parent of persistentDataPath and appends "files". For
            // example, "/x/y/files" becomes "/x/y/files/" plus the file name, which is the same
            // folder PathForSaveFile builds.
            string path = Application.persistentDataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            path = Path.Combine(path, "files");
            return Path.Combine(path, filename);
        }
        else
        {
            // Other platforms, the editor included, use the folder that contains dataPath; for
            // example, "/proj/Assets" gives "/proj/" plus the name.
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }
	
	public static string PathForSaveFile(string filename) {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS, save files go in the parent of temporaryCachePath rather than in the
            // Documents folder used by PathForDocumentsFile.
            string path = Application.temporaryCachePath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            string path = Application.persistentDataPath;
            // A path with no '/' would make LastIndexOf return -1 and Substring throw.
            path = path.Substring(0, path.LastIndexOf('/'));
            path = Path.Combine(path, "files");
            return Path.Combine(path, filename);
        }
        else
        {
            string path = Application.dataPath;
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(path, filename);
        }
    }	
}
