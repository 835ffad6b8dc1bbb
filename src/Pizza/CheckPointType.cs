/*
 * Marks a spawned checkpoint with its kind, set by the factory right after instantiation.
 */
using UnityEngine;
using Talmeria;
using Talmeria.Up;
using Talmeria.Pizza;

namespace Talmeria.Pizza
{
    // CheckPoint classes
    #region CheckPointType class
    public class CheckPointType : MonoBehaviour
    {
        /// <summary>
        /// MAX_TYPE is a count, not a kind; it sizes the factory's prefab array.
        /// </summary>
        public enum CHECKPOINT_TYPE { NORMAL, GOLD_X2, PIZZA_X2, MAX_TYPE };
        public CHECKPOINT_TYPE myType = CHECKPOINT_TYPE.NORMAL;
    };
    #endregion // CheckPointType class

} // end of namespace
