using UnityEngine;

namespace Talmeria.Pizza
{
    /// <summary>
    /// 
    /// 태그 관리
    /// 
    /// 대부분의 태그는 Scene에서 자동으로 만들어지며 
    /// 플레이어가 실행이나, 오브젝트가 생성되는 시점에 생기는 태그는 
    /// 이곳에 enum 을 추가해서 사용한다.
    /// 
    /// </summary>
    public class TagManager
    {
        /// <summary>
        /// Tags created at runtime are listed here; each name must match an existing project tag
        /// exactly, case included.
        /// </summary>
        public enum Tag
        {
            Obstacle,
            Character,
            Vehicle,
            CharObject,
            RiverWood,      // 통나무
            River,          // 강
            CheckPoint,     // 체크포인트
            Homeless,       // 포차
            Manhole,        // 맨홀
            CheckPointNPC,  // 체크포인트 NPC
            Fugitive,       // 도망자
            Thief,         // 도둑            
            shadow,         // 그림자
            Juwel,          // 재화
            CharIcon,       // 캐릭터 아이콘
            Untagged
        }
        
        /// <summary>
        /// Returns the enum member's name verbatim, so renaming a member (including the lowercase
        /// shadow) changes the tag string and must match a tag defined in the project.
        /// </summary>
        public static string GetTagStr( Tag tag ) {
            return tag.ToString();
        }
    }
}
