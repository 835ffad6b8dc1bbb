/*
 * Builds checkpoint objects from three prefabs held in a static array indexed by checkpoint kind.
 * LoadCheckPointPrefabs must run before any Create call, because creation indexes that array
 * directly. Each created object is tagged as a checkpoint and given a CheckPointType component
 * recording its kind. CreateCheckPointRandom picks the kind from a random integer split into three
 * bands.
 */
using System;
using UnityEngine;
using Talmeria;
using Talmeria.Up;
using Talmeria.Pizza;
using Random = UnityEngine.Random;

namespace Talmeria.Pizza
{
    #region class CheckPointFactory
    public class CheckPointFactory
    {
        protected static GameObject prefabNormal = null;
        protected static GameObject prefabGoldX2 = null;
        protected static GameObject prefabPizzaX2 = null;
        private static GameObject[] prefabs = null;

        public static void LoadCheckPointPrefabs()
        {
            // Clears any earlier array first, so calling this again simply reloads.
            ReleaseCheckPointPrefabs();
            // MAX_TYPE equals the number of kinds, so the array has exactly one slot per kind.
            prefabs = new GameObject[(int)CheckPointType.CHECKPOINT_TYPE.MAX_TYPE];
            CharManager.ConceptType tmp = Singleton<CharManager>.Instance.CurConcept;
			
			prefabs[(int)CheckPointType.CHECKPOINT_TYPE.NORMAL] = Singleton<Resource>.Instance.Load<GameObject>( "Map/Prefabs/Object/check_normal" );
			prefabs[(int)CheckPointType.CHECKPOINT_TYPE.GOLD_X2] = Singleton<Resource>.Instance.Load<GameObject>( "Map/Prefabs/Object/check_gold_x2" );
			prefabs[(int)CheckPointType.CHECKPOINT_TYPE.PIZZA_X2] = Singleton<Resource>.Instance.Load<GameObject>( "Map/Prefabs/Object/check_pizza_x2" );
            
        }

        public static void ReleaseCheckPointPrefabs()
        {
            // Only the references are dropped; the loaded assets are not destroyed here.
            if (prefabs == null) 
            {
                return;
            }
            for (int i = 0; i < prefabs.Length; ++i )
            {
                prefabs[i] = null;
            }
            prefabs = null;
        }

        public static GameObject CreateCheckPoint(CheckPointType.CHECKPOINT_TYPE ot)
        {
            GameObject ret = null;
            // A value with no case, such as MAX_TYPE, matches nothing and null is returned.
            switch (ot)
            {
                case CheckPointType.CHECKPOINT_TYPE.NORMAL:
                    ret = GameObject.Instantiate<GameObject>(prefabs[(int)CheckPointType.CHECKPOINT_TYPE.NORMAL]);
                    // The tag together with the component added next is what marks the object as a
                    // checkpoint of a given kind.
                    ret.tag = TagManager.GetTagStr(TagManager.Tag.CheckPoint);
                    CheckPointType ct = ret.AddComponent<CheckPointType>();
                    ct.myType = CheckPointType.CHECKPOINT_TYPE.NORMAL;
                    break;
                case CheckPointType.CHECKPOINT_TYPE.GOLD_X2:
                    ret = GameObject.Instantiate<GameObject>(prefabs[(int)CheckPointType.CHECKPOINT_TYPE.GOLD_X2]);
                    ret.tag = TagManager.GetTagStr(TagManager.Tag.CheckPoint);
                    CheckPointType ct2 = ret.AddComponent<CheckPointType>();
                    ct2.myType = CheckPointType.CHECKPOINT_TYPE.GOLD_X2;
                    break;
                case CheckPointType.CHECKPOINT_TYPE.PIZZA_X2:
                    ret = GameObject.Instantiate<GameObject>(prefabs[(int)CheckPointType.CHECKPOINT_TYPE.PIZZA_X2]);
                    ret.tag = TagManager.GetTagStr(TagManager.Tag.CheckPoint);
                    CheckPointType ct3 = ret.AddComponent<CheckPointType>();
                    ct3.myType = CheckPointType.CHECKPOINT_TYPE.PIZZA_X2;
                    break;
            }
            return ret;
        }

        public static GameObject CreateCheckPointRandom()
        {
            GameObject ret = null;
            // The integer overload excludes 30, so rand runs from 0 to 29. It is tested against
            // the bands 0–10, 10–20 and 20–30 in turn, and null comes back only if none matches.
            int rand = Random.Range(0, 30);
            if( Util.Range(rand, 0, 10) )
            {
                ret = CreateCheckPoint(CheckPointType.CHECKPOINT_TYPE.NORMAL);
            }
            else if( Util.Range(rand, 10, 20) )
            {
                ret = CreateCheckPoint(CheckPointType.CHECKPOINT_TYPE.GOLD_X2);
            }
            else if( Util.Range(rand, 20, 30) )
            {
                ret = CreateCheckPoint(CheckPointType.CHECKPOINT_TYPE.PIZZA_X2);
            }
            return ret;
        }
    };

    #endregion
} // end of namespace
