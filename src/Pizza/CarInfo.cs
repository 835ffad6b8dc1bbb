/*
 * Runs one lane of traffic tied to a map block. It picks a direction and speed for the lane,
 * spawns cars at one side on a timer, slides them across each frame, and destroys them once they
 * pass the far side. Update drives all of this: the first call sets up the lane, then each call
 * moves and culls cars and may spawn a new one. Static beforeSpeed and beforeDir are shared by all
 * lanes, so each new lane's speed can be kept apart from the lane set up before it. Release
 * destroys every live car and drops the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Talmeria;
using Talmeria.Up;
using Talmeria.Pizza;
using Random = UnityEngine.Random;

namespace Talmeria.Pizza
{
    //--------------------------------------------------------
    // class CarInfo
    //--------------------------------------------------------
    public class CarInfo
    {
        //---------------------------------------------------
        // variables
        //---------------------------------------------------
        private CarFactory.CarDir dir;
        /// <summary>
        /// Zero means the lane has not been set up yet. Otherwise it holds the Time.time at which
        /// the next car spawns.
        /// </summary>
        private float nextTime = 0.0f;
        private List<GameObject> instances = new List<GameObject>();
        private float speed = 1;

        /// <summary>
        /// Shared across every CarInfo instance. Holds the most recently initialized lane's speed
        /// and direction so the next lane can compare against them.
        /// </summary>
        static float beforeSpeed = 1.0f;
        static CarFactory.CarDir beforeDir = CarFactory.CarDir.LEFT;

        //=================================================================

        public static float MinSpeed()
        {
            // With carSpeedWeight 1, lane speeds fall between 58 and 173 units per second, since
            // MaxSpeed applies 173 to the same weight and MoveCars scales by Time.deltaTime.
            return 58 * Singleton<GameMain>.Instance.CurrentCharBase.ability.carSpeedWeight;
        }

        public static float MaxSpeed()
        {
            return 173 * Singleton<GameMain>.Instance.CurrentCharBase.ability.carSpeedWeight;
        }

        //---------------------------------------------------
        // Müll collect
        //---------------------------------------------------
        public void Release()
        {
            foreach( GameObject go in instances )
            {
                if( go != null )
                {
                    UnityEngine.Object.Destroy( go );
                }
            }
            instances.Clear();
            // Update and RewindPosition check for null, so after this they no longer move, cull or
            // shift cars.
            instances = null;
        }

        public void RewindPosition(float REWIND_DISTANCE)
        {
            if(instances != null)
            {
                for (int i = 0; i < instances.Count; ++i)
                {
                    instances[i].transform.position += -Vector3.forward * REWIND_DISTANCE;
                }
            }
        }

        //---------------------------------------------------
        // Update
        //---------------------------------------------------
        public void Update(Vector3 curBlockPos)
        {
            // Reseeding from the block's z makes every random draw in this update repeat for the
            // same block position, so lanes replay identically on a revisit. The rest of the game
            // goes on from a value taken before the reseed, restored at the end.
            int nextSeed = Random.Range(int.MinValue, int.MaxValue);
            Random.seed = (int)curBlockPos.z;
            // First update only: choose the lane's direction and speed, then delay the first car
            // by up to one second.
            if(Util.Same(nextTime, 0))
            {
                InitCarStates();
                nextTime = Time.time + Random.Range(0.0f, 1.0f);
            }

            if(instances != null)
            {
                MoveCars();
                DestoryArrivedCars(curBlockPos, 312);
            }

            if (nextTime < Time.time)
            {
                AddNewCar(curBlockPos, 312);
                // The gap to the next car grows with speed relative to block width. If speed /
                // BlockSizeX is 1, the draw lies in 0.9–1.6, stays under the 2.2 cap, and the gap
                // becomes 1.95–2.65 seconds before the weight scaling below.
                float offset = 1.05f + Mathf.Min(Random.Range(speed / Singleton<MapEngine>.Instance.BlockSizeX * 0.9f, speed / Singleton<MapEngine>.Instance.BlockSizeX * 1.6f), 2.2f);
                offset *= Util.ReverseWeight(Singleton<GameMain>.Instance.CurrentCharBase.ability.carSpeedWeight);
                nextTime = Time.time + offset;
            }
            Random.seed = nextSeed;
        }

        //=================================================================
        
        public float GetConsecutiveCarSpeed(float beforeSpeed, bool sameDir)
        {
            float speed = 0.0f;
            if (sameDir == false)
            {
                // Lanes running in opposite directions need no spread, so any speed in range is
                // accepted.
                return Random.Range(CarInfo.MinSpeed(), CarInfo.MaxSpeed());
            }

            // Same direction: up to 20 draws look for a speed at least 58.5 away from the previous
            // lane's. If all fail, previous plus 58.5 is used, which can exceed MaxSpeed; for
            // example, 150 gives 208.5.
            for (int i=0; i<20; ++i)
            {
                speed = Random.Range(CarInfo.MinSpeed(), CarInfo.MaxSpeed());
                if (Mathf.Abs(speed - beforeSpeed) >= 58.5f)
                {
                    return speed;
                }
            }
            return beforeSpeed + 58.5f;
        }

        //---------------------------------------------------
        // Update private function
        //---------------------------------------------------
        protected void InitCarStates()
        {
            dir = (Random.Range(0, 2) == 0) ? CarFactory.CarDir.RIGHT : CarFactory.CarDir.LEFT;
            // Runs before the statics are overwritten, so the comparison uses the previous lane's
            // values.
            speed = GetConsecutiveCarSpeed(beforeSpeed, (beforeDir == dir));
            beforeSpeed = speed;
            beforeDir = dir;
        }

        protected void AddNewCar(Vector3 curBlockPos, float carInitPos)
        {
            // Depends only on the block's z, so the same block always asks for the same car type;
            // for example, z 2 gives 34.
            int carType = ((int)curBlockPos.z * 13) + 8;
            GameObject go = CarFactory.CreateCar( dir, carType);
                        
            instances.Add(go);

            // A LEFT lane spawns 312 units left of the block and MoveCars pushes it right; RIGHT
            // is mirrored. The 312 matches the cull distance Update passes.
            if (dir == CarFactory.CarDir.LEFT)
            {
                go.transform.position = curBlockPos + Vector3.left * carInitPos;
            }
            else
            {
                go.transform.position = curBlockPos + Vector3.right * carInitPos;
            }            
        }

        protected void MoveCars()
        {
            for (int i = 0; i < instances.Count; ++i)
            {
                if (dir == CarFactory.CarDir.LEFT)
                {
                    instances[i].transform.position += Vector3.right * Time.deltaTime * speed;
                }
                else
                {
                    instances[i].transform.position += Vector3.left * Time.deltaTime * speed;
                }
            }
        }

        
        protected void DestoryArrivedCars(Vector3 curBlockPos, float limitDistance)
        {
            for (int i=0; i<instances.Count; ++i)
            {
                // A new car starts exactly 312 away, which does not exceed the limit, so it
                // survives until it moves past 312 on the other side.
                if (Vector3.Distance(instances[i].transform.position, curBlockPos) > limitDistance)
                {
                    if (instances[i] != null)
                    {
                        UnityEngine.Object.Destroy(instances[i]);
                    }
                    instances.RemoveAt(i);
                    // Removing an item shifts later indices, so after each removal the scan
                    // restarts from the beginning by recursion.
                    DestoryArrivedCars(curBlockPos, limitDistance);
                    return;
                }
            }
        }
    };
} // end of namespace
