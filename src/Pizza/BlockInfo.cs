using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 블럭 정보 클래스
	/// </summary>
	public class BlockInfo : MonoBehaviour {

		/// <summary>
		/// 블럭의 종류
		/// </summary>
		public enum BlockType { FOREST, CASTLE, CAR, TRAIN, RIVER, CABLE_CAR, WALK_ROAD, BLOCK_TYPE_MAX };
		public BlockType[] types = new BlockType[1];
		/// <summary>
		/// Gets the last type of the block.
		/// </summary>
		/// <value>The last type of the block.</value>
		public BlockType GetLastBlockType{
			// Types are listed in lane order; these getters throw if the array is empty.
			get{ return types[types.Length-1]; }
		}
		/// <summary>
		/// Gets the first type of the block.
		/// </summary>
		/// <value>The first type of the block.</value>
		public BlockType GetFirstBlockType{
			get{ return types[0]; }
		}
	}
}
