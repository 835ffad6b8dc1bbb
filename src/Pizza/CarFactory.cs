using UnityEngine;
using System.Collections.Generic;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 차량 팩토리 클래스
	/// </summary>
	public class CarFactory {
		// 차량의 방향
		public enum CarDir { RIGHT, LEFT };

		// 차량 저장 컨테이너
		protected static List<GameObject> carPrefabs = new List<GameObject>();

		/// <summary>
		/// 차량 모델 불러옴 (메모리에 올림)
		/// </summary>
		public static void LoadCarPrefabs()
		{
			// release
			ReleaseCarPrefabs();

			// load Cars
			CharManager.ConceptType curConcept = Up.Singleton<CharManager>.Instance.CurConcept;

			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ambo_mesh"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/bus_blue"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/bus_brown"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/car_blue"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/car_green"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/car_red"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/fire_truck_mesh"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/rubbishTruck_mesh"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/taxi_mesh"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ute_empty_blue"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/ute_mesh_red"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/van_mesh_green"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/car_tr"));
			carPrefabs.Add(Up.Singleton<Up.Resource>.Instance.Load<GameObject>("Map/Prefabs/Object/cop_mesh"));
		}

		/// <summary>
		/// 차량 모델 메모리 반환
		/// </summary>
		public static void ReleaseCarPrefabs()
		{
			for(int i = 0; i < carPrefabs.Count; i++)
			{
				carPrefabs[i] = null;
			}
			carPrefabs.Clear();
		}

		/// <summary>
		/// 차량 객체 생성 함수 Random
		/// </summary>
		public static GameObject CreateCarRandom(CarDir dir)
		{
			return CreateCar(dir, Random.Range(0, carPrefabs.Count));
		}
		
		/// <summary>
		/// 차량 객체 생성 함수
		/// </summary>
		public static GameObject CreateCar(CarDir dir, int carType)
		{
			// Wraps out-of-range types, negative ones too; e.g. with 14 prefabs, type 15 gives car 1
			// and type -1 car 13. An empty list throws here.
			carType = (carType % carPrefabs.Count + carPrefabs.Count) % carPrefabs.Count;

			// create
			GameObject obj = Object.Instantiate<GameObject>(carPrefabs[carType]);
			if(GameMain.Instance.IsShadowOff)
			{
				Transform shadow = Up.Util.FindChild(obj.transform, "shadow");
				if(shadow)
				{
					shadow.gameObject.SetActive(false);
				}
			}
			
			if(dir == CarDir.LEFT)
			{
				// Left-moving cars are turned 180° about y; the prefab faces right.
				obj.transform.localEulerAngles += new Vector3(0, 180.0f, 0);
			}

			return obj;
		}
	}
}
