/*
 * Builds a lookup of character rows from the DataTable/Character resource. It decodes the resource
 * through the shared TableLoader and keeps the single name column picked by the language argument.
 * Load clears earlier rows first, so calling it again with another language swaps every name.
 * Until Load runs, every lookup misses and GetName and GetRoute return empty strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Talmeria.Up; 

namespace Talmeria.Pizza
{
    public class TableCharacter : Singleton<TableCharacter>
    {
        #region Data

        private Dictionary<string, Data> m_dicData = new Dictionary<string, Data>();

        public class Data
        {
            public string KEY;
            public string NAME;
            public string GET_ROUTE;
        }

        public Dictionary<string, Data> m_DicData
        {
            get { return m_dicData; }
        }
        #endregion


        #region Get or Set Method
        /// <summary>
        /// 전체 데이터 개수.
        /// </summary>
        public int Count()
        {
            return m_dicData.Count;
        }

        /// <summary>
        /// ID로 한개 Data 읽기.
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



        #endregion

        #region Load & Unload
        public void Load(string language)
        {
            Unload();

            // TableLoader is a shared singleton, and each LoadTable call replaces its rows. The
            // rows are therefore copied out here, before any other table loads.
            TextAsset textAsset = Singleton<Resource>.Instance.Load<TextAsset>("DataTable/Character");
            TableLoader tableLoader = Singleton<TableLoader>.Instance;
            tableLoader.LoadTable(textAsset.bytes);

            for (int i = 0; i < tableLoader.GetLength(); i++)
            {
                Data data = new Data();
                // Keys are stored uppercased, and the dictionary compares keys case-sensitively,
                // so callers must look them up in uppercase.
                data.KEY = tableLoader.GetString("KEY", i).ToUpper();
                // For language "EN" this reads the column "EN_NAME"; if that column is missing,
                // the name is an empty string.
                data.NAME = tableLoader.GetString(language + "_NAME", i);
                data.GET_ROUTE = tableLoader.GetString("GET_ROUTE", i);

                // null 과 nuLL 은 NULL 로 처리 하지 않는다.
                if (!string.IsNullOrEmpty(data.KEY) && !data.KEY.ToUpper().Equals("NULL"))
                {
                    // Only a nonblank key other than NULL, in any letter case, reaches this line,
                    // because KEY was already uppercased. A repeated key makes Add throw, and the
                    // rows added before it stay in the dictionary.
                    m_dicData.Add(data.KEY, data);
                }
            }
        }

        public void Unload()
        {
            m_dicData.Clear();
        }
        #endregion

        public string GetName(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;
            else
                return data.NAME;
        }

        public string GetRoute(string key)
        {
            Data data = GetData(key);
            if (data == null)
                return string.Empty;
            else
                return data.GET_ROUTE;
        }
        
    }
}
