/*
 * Keeps the player's option and progress values in one Data object, which Save turns into JSON and
 * writes unencrypted to Option.sav in the save path, and which Load reads back. Until Load runs,
 * the accessors return the defaults of a fresh Data object. Load resets everything with Init and
 * saves at once when the file is missing, fails to read or parse, or holds a device ID other than
 * this device's. Load pushes the stored language into FontManager, and Save copies FontManager's
 * current language back before writing, so the two stay in step.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Talmeria.Up; 
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Talmeria.Pizza
{
    public class FileOption : Singleton<FileOption>
    {
        #region Data
        private const string fileName = "Option.sav";

        /// <summary>
        /// Load replaces this object wholesale, so no code should keep a reference to the old one;
        /// every property below reads this field afresh.
        /// </summary>
        private Data m_data = new Data();

        /// <summary>
        /// Json.NET serializes this class through its public fields. If a field is renamed, its
        /// value in existing files is ignored on load and the field keeps its default.
        /// </summary>
        public class Data
        {
            /// <summary>
            /// Load fills this from the app version each time, and it is written only with the next
            /// Save; Init leaves it unchanged.
            /// </summary>
            public float ver;
            public string deviceID;

            public string language;
            public bool isMute;
            public bool isShadowOff;
            public bool isBatterySave;
            public int pizzaDeliveryOnce;
            public int characterUnlockCount;
            public int characterUnlockCountIncrease;
            public bool isWriteReview;

            public bool successUnlockChar_1;
            public bool successUnlockChar_5;
            public bool successUnlockChar_20;
            public bool successDelivery_25;
            public bool successDelivery_50;
            public bool successDelivery_150;
            public bool successDelivery_300;
            /// <summary>
            /// Both gift times hold DateTime.Now.Ticks, that is local time in 100-nanosecond ticks.
            /// </summary>
            public long lastFreeGiftTime;
            public long lastDailyGiftTime;
            public int beginnerProgress;
            public int likeUsStep;
            /// <summary>
            /// Holds achievement IDs in the order they were added; AddCompleteAchievement does not
            /// skip repeats.
            /// </summary>
            public List<string> listAchievement = new List<string>();

            public bool isNotAutoGoogleLogin;
        }


        #endregion

        #region Get or Set Method

        /// <summary>
        /// Each property reads and writes straight through to m_data; a change lives only in memory
        /// until Save is called.
        /// </summary>
        public string language { get { return m_data.language; } set { m_data.language = value; } }

        public bool isMute { get { return m_data.isMute; } set { m_data.isMute = value; } }

        public bool isShadowOff { get { return m_data.isShadowOff; } set { m_data.isShadowOff = value; } }

        public bool isBatterySave { get { return m_data.isBatterySave; } set { m_data.isBatterySave = value; } }

        public int pizzaDevliveryOnce { get { return m_data.pizzaDeliveryOnce; } set { m_data.pizzaDeliveryOnce = value; } }

        public int characterUnlockCount { get { return m_data.characterUnlockCount; } set { m_data.characterUnlockCount = value; } }

        public int characterUnlockCountIncrease { get { return m_data.characterUnlockCountIncrease; } set { m_data.characterUnlockCountIncrease = value; } }

        public bool isWriteReview { get { return m_data.isWriteReview; } set { m_data.isWriteReview = value; } }

        public bool successUnlockChar_1 { get { return m_data.successUnlockChar_1; } set { m_data.successUnlockChar_1 = value; } }

        public bool successUnlockChar_5 { get { return m_data.successUnlockChar_5; } set { m_data.successUnlockChar_5 = value; } }

        public bool successUnlockChar_20 { get { return m_data.successUnlockChar_20; } set { m_data.successUnlockChar_20 = value; } }

        public bool successDelivery_25 { get { return m_data.successDelivery_25; } set { m_data.successDelivery_25 = value; } }

        public bool successDelivery_50 { get { return m_data.successDelivery_50; } set { m_data.successDelivery_50 = value; } }

        public bool successDelivery_150 { get { return m_data.successDelivery_150; } set { m_data.successDelivery_150 = value; } }

        public bool successDelivery_300 { get { return m_data.successDelivery_300; } set { m_data.successDelivery_300 = value; } }

        public long lastFreeGiftTime { get { return m_data.lastFreeGiftTime; } set { m_data.lastFreeGiftTime = value; } }

        public long lastDailyGiftTime { get { return m_data.lastDailyGiftTime; } set { m_data.lastDailyGiftTime = value; } }

        public int beginnerProgress { get { return m_data.beginnerProgress; } set { m_data.beginnerProgress = value; } }

        public int likeUsStep { get { return m_data.likeUsStep; } set { m_data.likeUsStep = value; } }

        public bool isNotAutoGoogleLogin { get { return m_data.isNotAutoGoogleLogin; } set { m_data.isNotAutoGoogleLogin = value; } }
        #endregion

        #region Save & Load
        public void Save()
        {
            // This is copied first so the file records the language FontManager uses now, even if
            // the language property was set to something else.
            m_data.language = FontManager.Instance.CurrentLanguage.ToString();
            string str = JsonConvert.SerializeObject(m_data);
            // The JSON is written as plain text with encryption off; Load reads it with decryption
            // off, and the two flags must agree.
            UtilFile.WriteStringToSaveFile(fileName, str, false);
        }

        public void Load()
        {
            Debug.Log("=====> FileOption Load");

            // A first run has no file, so defaults are built and written at once.
            if (!UtilFile.ExistsSave(fileName))
            {
                Init();
                Save();
            }
            else
            {
                try
                {
                    string data = UtilFile.ReadStringFromSaveFile(fileName, string.Empty, false);
                    // DeserializeObject returns null for empty text, which the next check treats
                    // as a bad file.
                    m_data = JsonConvert.DeserializeObject<Data>(data);

                    // A file copied from another device fails the ID check and is replaced by
                    // defaults, losing its progress.
                    if (m_data == null || m_data.deviceID != SystemInfo.deviceUniqueIdentifier)
                    {
                        Debug.LogError("Incorrect Save file");
                        Init();
                        Save();
                    }
                    // Set on every load and only stored on the next Save; only the leading
                    // major.minor part of the version name is kept ("1.2.3" gives 1.2), read the
                    // same whatever the device locale.
                    m_data.ver = float.Parse(Regex.Match(AndroidVersionCheck.GetAppVersionName(), @"^\d+(\.\d+)?").Value, CultureInfo.InvariantCulture);
                    // A stored time below one, for example a 0 left by a file without this field,
                    // is set to now; like ver, it is kept only after the next Save.
                    if(lastFreeGiftTime < 1)
                    {
                        lastFreeGiftTime = System.DateTime.Now.Ticks;
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the try block, whether from reading, deserializing or
                    // parsing the version, ends here. It resets all options and overwrites the
                    // file.
                    Debug.LogError(e);
                    Init();
                    Save();
                }
            }

            // This runs on every path. After a reset, Init has stored FontManager's own language,
            // so the call hands that same value back.
            FontManager.Instance.CurrentLanguage = Util.ToEnum<FontManager.Language>(language);
        }

        /// <summary>
        /// Resets every stored field except ver and binds the data to this device. The gift times
        /// start at the current time, not at zero.
        /// </summary>
        private void Init()
        {
            if (m_data == null)
                m_data = new Data();

            m_data.deviceID = SystemInfo.deviceUniqueIdentifier;
            m_data.language = FontManager.Instance.CurrentLanguage.ToString();
            m_data.isMute = false;
            m_data.isShadowOff = false;
            m_data.isBatterySave = false;
            m_data.pizzaDeliveryOnce = 0;
            m_data.characterUnlockCount = 0;
            m_data.characterUnlockCountIncrease = 0;
            m_data.isWriteReview = false;
            m_data.successUnlockChar_1 = false;
            m_data.successUnlockChar_5 = false;
            m_data.successUnlockChar_20 = false;
            m_data.successDelivery_25 = false;
            m_data.successDelivery_50 = false;
            m_data.successDelivery_150 = false;
            m_data.successDelivery_300 = false;
            
            m_data.lastFreeGiftTime = DateTime.Now.Ticks;
            m_data.lastDailyGiftTime = DateTime.Now.Ticks;
            m_data.beginnerProgress = 0;
            m_data.likeUsStep = 0;
            m_data.listAchievement = new List<string>();
            isNotAutoGoogleLogin = false;
        }
        #endregion

        /// <summary>
        /// Returns false rather than throwing while no list exists; the lookup is an exact,
        /// case-sensitive string match.
        /// </summary>
        public bool IsContainsCompleteAchievement(string achievementID)
        {
            if (m_data == null || m_data.listAchievement == null)
                return false;

            return m_data.listAchievement.Contains(achievementID);
        }

        public void AddCompleteAchievement(string achievementID)
        {
            if (m_data == null || m_data.listAchievement == null)
                return;

            // Appends the ID even if it is already present, and only in memory; the caller must
            // call Save to keep it.
            m_data.listAchievement.Add(achievementID);
        }
    }
}
