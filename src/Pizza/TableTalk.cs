/*
 * Loads dialogue lines from the DataTable/Talk resource through the shared TableLoader. For each
 * key it keeps three variants for each of six situations, all read from the columns of one
 * language. The GetTalk methods look a key up and return one of its variants at random, or an
 * empty string when the key is not loaded. Load replaces all earlier rows, so reloading with
 * another language switches every line.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    public class TableTalk : Singleton<TableTalk>
    {
        /// <summary>
        /// Sets the size of every variant array and the number of numbered columns read for each
        /// situation. If it is raised without adding matching columns, the extra slots load as
        /// empty strings.
        /// </summary>
        public const int PATTERN_COUNT = 3;

        #region Data
        private Dictionary<string, Data> m_dicData = new Dictionary<string, Data>();

        public class Data
        {
            /// <summary>
            /// Load stores this uppercased, and the dictionary compares keys case-sensitively, so
            /// lookups must use uppercase keys.
            /// </summary>
            public string KEY;

            // 기본 대사
            public string[] BASIC = new string[PATTERN_COUNT];

            // 플레이어 킬 했을 때 대사
            public string[] KILL_PLAYER = new string[PATTERN_COUNT];

            // 괴한에게 피자 배달 했을 때
            public string[] PIZZA_DELIVERY = new string[PATTERN_COUNT];
            
            // 피자 종류로 인한 플레이어 사망
            public string[] PIZZA_LOST = new string[PATTERN_COUNT];

            // 괴한에게 죽었을 때 대사
            public string[] DEATH_BY_NPC = new string[PATTERN_COUNT];

            // 장애물에게 죽었을 때
            public string[] DEATH_BY_OBJECT = new string[PATTERN_COUNT];
        }

        #endregion

        /// <summary>
        /// 전체 데이터 개수.
        /// </summary>
        public int Count()
        {
            return m_dicData.Count;
        }

        /// <summary>
        /// ID로 Data 읽기.
        /// </summary>
        public Data GetData(string key)
        {
            Data data;
            if (m_dicData.TryGetValue(key, out data))
            {
                return data;
            }
            return null;
        }

        #region Load & Unload
        public void Load(string language)
        {
            Unload();


            TextAsset textAsset = Singleton<Resource>.Instance.Load<TextAsset>("DataTable/Talk");
            TableLoader tableLoader = Singleton<TableLoader>.Instance;
            tableLoader.LoadTable(textAsset.bytes);

            for (int i = 0; i < tableLoader.GetLength(); i++)
            {
                Data data = new Data();
                data.KEY = tableLoader.GetString("KEY", i).ToUpper();


                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    // The {1:00} format pads the index to two digits: with language "EN" the
                    // columns read are EN_BASIC_00, EN_BASIC_01 and EN_BASIC_02. Each missing
                    // column gives an empty line and a log entry.
                    string key = string.Format("{0}_BASIC_{1:00}", language, j);
                    data.BASIC[j] = tableLoader.GetString(key, i);
                }

                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    string key = string.Format("{0}_KILL_PLAYER_{1:00}", language, j);
                    data.KILL_PLAYER[j] = tableLoader.GetString(key, i);
                }

                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    string key = string.Format("{0}_PIZZA_DELIVERY_{1:00}", language, j);
                    data.PIZZA_DELIVERY[j] = tableLoader.GetString(key, i);
                }
                
                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    string key = string.Format("{0}_PIZZA_LOST_{1:00}", language, j);
                    data.PIZZA_LOST[j] = tableLoader.GetString(key, i);
                }

                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    string key = string.Format("{0}_DEATH_BY_NPC_{1:00}", language, j);
                    data.DEATH_BY_NPC[j] = tableLoader.GetString(key, i);
                }

                for (int j = 0; j < PATTERN_COUNT; j++)
                {
                    string key = string.Format("{0}_DEATH_BY_OBJECT_{1:00}", language, j);
                    data.DEATH_BY_OBJECT[j] = tableLoader.GetString(key, i);
                }
                

                // null 과 nuLL 은 NULL 로 처리 하지 않는다.
                if (!string.IsNullOrEmpty(data.KEY) && !data.KEY.ToUpper().Equals("NULL"))
                {
                    // Only a nonblank key other than NULL, in any letter case, gets here, because
                    // KEY is already uppercased. A repeated key throws from Add and ends the load,
                    // keeping the rows added so far.
                    m_dicData.Add(data.KEY, data);
                }
            }
        }

        public void Unload()
        {
            m_dicData.Clear();
        }
        #endregion

        #region Get Method

        /// <summary>
        /// Each getter returns an empty string for a key that is not loaded, including before Load
        /// runs.
        /// </summary>
        public string GetTalkBasic(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.BASIC);
        }

        public string GetTalkKillPlayer(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.KILL_PLAYER);
        }

        public string GetTalkPizzaDelivery(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.PIZZA_DELIVERY);
        }
              
        public string GetTalkPizzaLost(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.PIZZA_LOST);
        }

        public string GetTalkDeathByNPC(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.DEATH_BY_NPC);
        }

        public string GetTalkDeathByObject(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;

            return GetTalk(data.DEATH_BY_OBJECT);
        }

        /// <summary>
        /// Picks one variant with equal chance. An empty slot can be chosen, so the result can be
        /// an empty line even when other variants have text.
        /// </summary>
        private string GetTalk(string[] talk)
        {
            // A zero-length array returns an empty string here instead of being indexed.
            if (talk.Length < 1)
            {
                Debug.LogError("talk.Length < 1");
                return string.Empty;
            }

            // UnityEngine.Random.Range with ints excludes the upper bound, so with three variants
            // the index is 0, 1 or 2.
            int randomPos = Random.Range(0, talk.Length);

            return talk[randomPos];
        }

        #endregion

    }
}
