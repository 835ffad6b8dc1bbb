/*
 * Pulses an object's scale back and forth between minScale and maxScale times its starting scale,
 * taking biggerTime seconds to grow and smallerTime seconds to shrink. It can also keep the object
 * turned toward the main camera.
 */
using UnityEngine;

namespace Talmeria.Up
{
    public class ElasticIndicator : UpBehaviour
    {
        public float minScale = 0.5f;
        public float maxScale = 3f;
        public float biggerTime = 2f;
        public float smallerTime = 2f;

        public bool lookAtPlayer = false;

        private Vector3 originLocalScale;
        private Vector3 minLocalScale;
        private Vector3 maxLocalScale;

        private bool bigger = true;
        private float curTime = 0f;

        void Start()
        {
            originLocalScale = transform.localScale;
            minLocalScale = originLocalScale * minScale;
            maxLocalScale = originLocalScale * maxScale;
        }

        void Update()
        {
            if (lookAtPlayer)
            {
                transform.LookAt(Singleton<Camera>.Instance.Main.transform);
            }

            if (bigger)
            {
                // Vector3.Lerp clamps its fraction, so the scale lands exactly on the end once
                // curTime reaches the phase length; with the defaults it goes from 0.5x to 3x in 2
                // seconds.
                transform.localScale = Vector3.Lerp(minLocalScale, maxLocalScale, curTime / biggerTime);
                if (Util.Same(transform.localScale, maxLocalScale))
                {
                    bigger = false;
                    curTime = 0;
                    // Returns before adding time, so the new phase starts at fraction 0 on the
                    // next frame.
                    return;
                }
            }
            else
            {
                transform.localScale = Vector3.Lerp(maxLocalScale, minLocalScale, curTime / smallerTime);
                if (Util.Same(transform.localScale, minLocalScale))
                {
                    bigger = true;
                    curTime = 0;
                    return;
                }
            }

            curTime += Time.deltaTime;
        }
    }
}
