using UnityEngine;

namespace Talmeria.Pizza
{
	/// <summary>
	/// 블럭 도메인 제너레이터
	/// </summary>
	public class BlockGeneratePolicy {
		// 연이은 블럭 체크
		public static bool CheckBlockName(string prevBlockName, string nextBlockName)
		{
			// Accepts every pair of block names.
			return true;
		}

		public static bool CheckBlockElementName(BlockInfo.BlockType lastType, BlockInfo.BlockType newType)
		{
			// Two lanes of the same type may not follow each other.
			if(lastType == newType)
			{
				return false;
			}

			return true;
		}
	}
}
