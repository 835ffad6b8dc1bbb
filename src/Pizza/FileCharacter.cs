/*
 * Keeps one player's character roster and progress in memory and persists it as a JSON save file.
 * The Data object holds every saved field. The wrapper properties and the Add, Remove and Exists
 * trios read and change it in place, and nothing reaches disk until Save is called. Load must run
 * before the data is used: it reads the file, or seeds defaults from the character table through
 * Init when the file is absent, unreadable, or stamped with another device's identifier, and
 * writes those defaults back at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using Talmeria.Up;

namespace Talmeria.Pizza
{
	public class FileCharacter : Singleton<FileCharacter>
	{
		/// <summary>
		/// Serialized as a whole by Newtonsoft.Json, so every public field here is part of the save
		/// format, and a field missing from an older file loads back at the initial value written
		/// here.
		/// </summary>
		public class Data
		{
			public float ver = 0.0f;
			/// <summary>
			/// Compared with SystemInfo.deviceUniqueIdentifier on Load; a mismatch discards the
			/// whole save and starts a new game.
			/// </summary>
			public string deviceID = null;
            public string currentCharacter = null;
			public string oldCharacter = null;
            public int expCharCount = 0;
			public int bestScore = 0;
            public int gold = 0;

            /// <summary>
            /// Three separate key sets: owned characters, purchased ones and ones flagged as new.
            /// The Add methods keep each set free of duplicates.
            /// </summary>
            public List<string> listCharacters = new List<string>();
            public List<string> listPurchased = new List<string>();
            public List<string> listNewChar = new List<string>();
		}


		private const string fileName = "Character.sav";

        Data m_data = new Data();

        /// <summary>
        /// Returns the live list, not a copy, so changes through it act on the save data directly.
        /// A reference kept across Load still points at the replaced object's list.
        /// </summary>
        public List<string> listCharacters
        {
            get { return m_data.listCharacters; }
        }

        public List<string> listPurchased
        {
            get { return m_data.listPurchased; }
        }
        public List<string> listNewChar
        {
            get { return m_data.listNewChar; }
        }

		public string currentCharacter
		{
			get { return m_data.currentCharacter; }
			set { m_data.currentCharacter = value; }
		}

		public string oldCharacter
		{
			get { return m_data.oldCharacter; }
			set { m_data.oldCharacter = value; }
		}

        public int expCharCount
        {
            get { return m_data.expCharCount; }
            set { m_data.expCharCount = value; }
        }


		public int bestScore
		{
			get { return m_data.bestScore; }
			set { m_data.bestScore = value; }
		}

		public int gold
		{
			get { return m_data.gold; }
			set { m_data.gold = value; }
		}

        /// <summary>
        /// Returns false and leaves the list unchanged when the key is already owned, so Add never
        /// creates a second copy of a key.
        /// </summary>
        public bool AddCharacter(string key)
        {
            if (this.Exists(key))
                return false;

            listCharacters.Add(key);
            return true;
        }

        /// <summary>
        /// Returns false when the key is absent; otherwise List.Remove drops its first occurrence.
        /// </summary>
        public bool RemoveCharacter(string key)
        {
            bool bResult;

            if (this.Exists(key))
            {
                listCharacters.Remove(key);
                bResult = true;
            }
            else
                bResult = false;

            return bResult;
        }

        public bool Exists(string key)
        {
            bool bResult;

            // string.Equals is ordinal and case-sensitive, so two keys differing only in letter
            // case count as different characters.
            bResult = this.listCharacters.Exists(x => { return x.Equals(key); });
            return bResult;
        }


        public bool AddPurchased(string key)
        {
            if (this.ExistsPurchased(key))
                return false;

            this.listPurchased.Add(key);
            return true;
        }

        public bool RemovePurchased(string key)
        {
            bool bResult;

            if (this.ExistsPurchased(key))
            {
                this.listPurchased.Remove(key);
                bResult = true;
            }
            else
                bResult = false;

            return bResult;
        }

        public bool ExistsPurchased(string key)
        {
            bool bResult;

            bResult = this.listPurchased.Exists(x => { return x.Equals(key); });
            return bResult;
        }






        public bool AddNewChar(string key)
        {
            if (this.ExistsNew(key))
                return false;

            this.listNewChar.Add(key);
            return true;
        }

        public bool RemoveNewChar(string key)
        {
            bool bResult;

            if (this.ExistsNew(key))
            {
                this.listNewChar.Remove(key);
                bResult = true;
            }
            else
                bResult = false;

            return bResult;
        }

        public bool ExistsNew(string key)
        {
            bool bResult;

            bResult = this.listNewChar.Exists(x => { return x.Equals(key); });
            return bResult;
        }


		/// <summary>
		/// Serializes the whole Data object, ver included, and overwrites the previous file. The
		/// same true flag is passed to UtilFile here and on the read in Load, so the two calls must
		/// stay paired.
		/// </summary>
		public void Save()
		{
            // 세이브데이터 엔코딩하여 파일로 저장
            string dataString = Newtonsoft.Json.JsonConvert.SerializeObject(m_data);
            Debug.Log("save=" + dataString.Length);
            UtilFile.WriteStringToSaveFile(fileName, dataString, true);
        }

        /// <summary>
        /// Only reports whether the file exists; unlike Load, it neither reads nor validates the
        /// contents.
        /// </summary>
        public bool CheckFile()
        {
            if (UtilFile.ExistsSave(fileName) == false)
            {
                return false;
            }

            return true;
        }

        public void Load()
        {
            // 파일로 저장된 암호화 데이터 디코딩하여 읽어들이기
            if (UtilFile.ExistsSave(fileName) == false)
            {
                // A first run writes its defaults immediately, so the next Load finds a file.
                Init();
                Save();
            }
            else
            {
                try
                {
                    string dataString = UtilFile.ReadStringFromSaveFile(fileName, string.Empty, true);
                    Debug.Log("path=" + UtilFile.PathForSaveFile(fileName));
                    Debug.Log("load=" + dataString.Length);

                    // Replaces m_data with a new object. Fields absent from the JSON keep Data's
                    // initial values.
                    m_data = Newtonsoft.Json.JsonConvert.DeserializeObject<Data>(dataString);

                    // A save copied from another device, or text that deserializes to null, is
                    // reset to defaults rather than loaded.
                    if (m_data == null || m_data.deviceID != SystemInfo.deviceUniqueIdentifier)
                    {
                        Debug.LogError("Incorrect Save file");
                        Init();
                        Save();
                    }

				    // ver is set only in memory after loading or writing, so it reaches disk only
				    // on the next Save. Only the leading major.minor part of the version name is
				    // kept ("1.2.3" gives 1.2), read the same whatever the device locale.
				    m_data.ver = float.Parse(Regex.Match(AndroidVersionCheck.GetAppVersionName(), @"^\d+(\.\d+)?").Value, CultureInfo.InvariantCulture);
                }
                catch (System.Exception e)
                {
                    // Any failure while reading, parsing or checking falls back to defaults and
                    // overwrites the unreadable file.
                    Debug.LogError(e);
                    Init();
                    Save();
				    m_data.ver = float.Parse(Regex.Match(AndroidVersionCheck.GetAppVersionName(), @"^\d+(\.\d+)?").Value, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Resets to a new game. It keeps the existing Data object if there is one, clears all
        /// three lists, and grants every character whose GET_ROUTE is FREE, in the table's
        /// enumeration order. For example, rows A (FREE), B (another route) and C (FREE) give the
        /// roster [A, C] with A selected. The first index needs at least one FREE row. ver is left
        /// untouched here.
        /// </summary>
        private void Init()
        {
            if (m_data == null)
                m_data = new Data();

            m_data.deviceID = SystemInfo.deviceUniqueIdentifier;

            m_data.listCharacters.Clear();
            m_data.listPurchased.Clear();
            m_data.listNewChar.Clear();
            // The table is loaded in the current font language right before it is read, because
            // Init depends on it being filled.
            TableCharacter.Instance.Load(FontManager.Instance.CurrentLanguage.ToString());

            foreach (KeyValuePair<string, TableCharacter.Data> row in TableCharacter.Instance.m_DicData)
            {
                TableCharacter.Data data = row.Value;
                
                if (data.GET_ROUTE.Equals(CharManager.CharGetInfo.GetRoute.FREE.ToString()) == true)
                    this.AddCharacter(data.KEY);
            }

            m_data.currentCharacter = m_data.listCharacters[0];
            m_data.oldCharacter = string.Empty;
            m_data.expCharCount = 0;
            m_data.bestScore = 0;
            m_data.gold = 100;
        }

    }
}
