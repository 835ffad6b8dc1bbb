using UnityEngine;
using System.Collections.Generic;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 케이블 카 팩토리 클래스
	/// </summary>
	public class CableCarFactory {
		// 케이블 카 방향
		public enum CableCarDir { RIGHT, LEFT };

		// 케이블 카 저장 컨테이너
		protected static List<GameObject> carPrefabs = new List<GameObject>();

		/// <summary>
		/// 케이블 카 모델 불러옴 (메모리에 올림)
		/// </summary>
		public static void LoadCableCarPrefabs()
		{
			// release
			ReleaseCableCarPrefabs();

			// load cable cars
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/cablecar"));
		}
		
		/// <summary>
		/// 케이블 카 모델 메모리 반환
		/// </summary>
		public static void ReleaseCableCarPrefabs()
		{
			for(int i = 0; i < carPrefabs.Count; i++)
			{
				carPrefabs[i] = null;
			}
			// Clears the shared list; CreateCableCarRandom fails on an empty list, so
			// LoadCableCarPrefabs must run first.
			carPrefabs.Clear();
		}

		// 케이블 카 객체 생성 함수 Rnadom
		public static GameObject CreateCableCarRandom(CableCarDir dir)
		{
			// create
			GameObject obj = Object.Instantiate<GameObject>(carPrefabs[Random.Range(0, carPrefabs.Count)]);
			if(GameMain.Instance.IsShadowOff)
			{
				Transform shadow = Up.Util.FindChild(obj.transform, "shadow");
				if(shadow)
				{
					shadow.gameObject.SetActive(false);
				}
			}

			if(dir == CableCarDir.LEFT)
			{
				// Left-moving cars are turned 180° about y; the prefab faces right.
				obj.transform.localEulerAngles += new Vector3(0, 180.0f, 0);
			}

			return obj;
		}
	}
}
