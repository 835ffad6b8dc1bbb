using UnityEngine;

using Talmeria.Up;

namespace Talmeria.Pizza
{
    /// <summary>
    /// obstacle type
    /// </summary>
	public class ObstacleType : MonoBehaviour
	{
		/// <summary>
		/// 장애물 enum
		/// </summary>
		public enum OBSTACLE_TYPE : int
		{
			FIRE_HYDRANT = 0,
			MANHOLE = 1,
			CHECK_POINT = 2,
			HOMELESS = 3,
			HOMELESS_WALK_1 = 4,
			HOMELESS_WALK_2 = 5,
			HOMELESS_WALK_3 = 6,
			POSTBOX = 7,
			TREE_1 = 8,
			GANG = 9,
			JUWEL = 10,
			IN_GAME_CHARACTER = 11,
			/// <summary>
			/// Sizes the prefab table in ObstacleFactory, so new types must be added before this
			/// entry.
			/// </summary>
			MAX_TYPE,			// change max number
		}

		public OBSTACLE_TYPE myType;
	}
}
