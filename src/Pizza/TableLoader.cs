/*
 * Decodes a binary table asset into a list of rows, each mapping a column name to its cell text,
 * and serves reads by row index and column name. It holds one table at a time, because every
 * LoadTable call clears the previous rows.
 */
using System.Collections.Generic;
using Talmeria.Up;
using System.IO;
using System.Globalization;
using UnityEngine;

namespace Talmeria.Pizza
{
    public class TableLoader : Singleton<TableLoader>
    {
        private List<Dictionary<string, string>> table = new List<Dictionary<string, string>>();


		/** 테이블의 데이터를 꺼낸다. */
		public string GetData(string key, int index)
		{
			// An index outside 0 to GetLength() - 1 throws from the list indexer. Only a missing
			// column is tolerated: it is logged and answered with an empty string.
			if (table[index].ContainsKey(key))
			{
                return table[index][key];
			}

            Debug.Log("key=" + key);
			
			return string.Empty;
		}
		
		/** 저장된 테이블의 데이터를 꺼낸다. */
		public string GetString(string key, int index)
		{
			return GetData(key, index);
		}
		
		/** 저장된 테이블의 데이터를 꺼낸다. */
		public int GetInt(string key, int index)
		{			
            // Parses with the current culture and throws FormatException on an empty or
            // non-numeric cell.
            return int.Parse(GetData(key, index));
		}
		
		/** 저장된 테이블의 데이터를 꺼낸다. */
		public float GetFloat(string key, int index)
		{			
            return float.Parse(GetData(key, index), CultureInfo.InvariantCulture);
        }
		
		/** 저장된 테이블 Row 개수 */
		public int GetLength()
		{
			return table.Count;
		}
		
		/** 바이너리 파일로 저장 된 테이블 데이터를 디코딩한다. */
		public void LoadTable(byte[] buff)
		{
			MemoryStream stream = new MemoryStream(buff);
			BinaryReader reader = new BinaryReader(stream);
			
            // 읽어온다
			int rowCount 		= reader.ReadInt32();
			int colCount 		= reader.ReadInt32();
		    // ReadString reads a length-prefixed string. Its decrypted text is split on tabs into
		    // one flat array of cells.
		    string encrypt      = reader.ReadString();

            string src = SecurityManager.Instance.DecryptString(encrypt);

			string[] texts = src.Split('\t');

            // 불러들일 데이터 임시 공간
            List<string> keyTable = new List<string>();
            table.Clear();


            // Worked example for colCount 3: row 0 reads texts[2] and texts[3] as column names,
            // row 1 reads texts[5] and texts[6], and row 2 reads texts[8] and texts[9]. The first
            // two tokens are skipped, then one token before each later row.
            int startPos = 1;
			for (int i = 0; i < rowCount; i++)
			{
                startPos++;
				// Row 0 holds the column names, so the table ends with rowCount - 1 data rows; a
				// repeated column name makes row.Add throw.
				if (i == 0)
				{
					for (int j = 0; j < colCount - 1; j++)
					{
						keyTable.Add(texts[startPos]);
						startPos++;
					}
				}
				else
				{
                    var row = new Dictionary<string, string>();
					for (int j = 0; j < colCount - 1; j++)
					{
						// The two characters backslash and n become a real line break, in data
						// cells only.
						string cell = texts[startPos].Replace("\\n", "\n");
						row.Add(keyTable[j], cell);
						startPos++;
					}

					table.Add(row);
				}
			}
			
			stream.Close();
			reader.Close();
		}
		
		/** 테이블을 클리어한다. */
		public void Clear()
		{
			table.Clear();
		}
    }
}
