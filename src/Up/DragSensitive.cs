/*
 * Turns a stream of pointer positions into a drag weight between 0 and 1 that rises while the
 * pointer moves fast and falls while it is slow or released. Each UpdateDrag call logs the
 * distance moved since the previous sample, drops samples older than two seconds and averages the
 * rest, scaled to a 768-pixel-high screen. An average above 0.75 raises the weight, one below 0.5
 * lowers it, and values in between hold it. SetWeight seeds the history so a new drag starts from
 * a chosen weight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Talmeria.Up
{
    public class DragSensitive
    {
        const int MIN_ENTRY_COUNT = 10;
        const float STANDARD_HEIGHT = 768f;
        const float ADJUST_WEIGHT = 0.4f;
        struct DistanceEntry
        {
            public float distance;
            public float time;
            public DistanceEntry(float dist, float t)
            {
                distance = dist;
                time = t;
            }
        };

        enum DragUpDownState
        {
            DUDS_HOLD, DUDS_UP, DUDS_DOWN
        }

        List<DistanceEntry> dists = new List<DistanceEntry>();
        Vector3 prevPos = Vector3.zero, curPos = Vector3.zero;
        DragUpDownState curState;

        float curWeight = 0f;
        float avgDist = 0f;

        public void Clear()
        {
            dists.Clear();
            prevPos = Vector3.zero;
            curPos = Vector3.zero;
            curState = DragUpDownState.DUDS_HOLD;
            curWeight = 0f;
            avgDist = 0f;
        }

        public void SetWeight(float weight)
        {
            Clear();
            curWeight = weight;

            float addWeight = Screen.height / STANDARD_HEIGHT;

            for (int i=0; i<50; ++i)
            {
                // Seeds 50 samples one sixtieth of a second apart, scaled by the screen ratio so
                // that CalcAvgDistance's scaling turns each back into weight. They expire between
                // 2 and about 2.8 seconds later.
                dists.Add(new DistanceEntry(addWeight * weight, Time.time - i * 0.01666f));
            }
        }

        public void UpdateDragOn(Vector3 curPos)
        {
            UpdateDrag(curPos, true);
        }

        public void UpdateDragOff(Vector3 curPos)
        {
            UpdateDrag(curPos, false);
        }

        public void UpdateDrag(Vector3 curPos, bool isDragOn)
        {
            if (isDragOn)
            {            
                // A zero prevPos marks the first sample, so the first move records a distance of
                // 0; a real position at the origin is treated the same way.
                if (prevPos == Vector3.zero)
                    prevPos = curPos;
                else
                    prevPos = this.curPos;
                this.curPos = curPos;
            }
            else
            {
                // While released, each sample records a distance of 0, which pulls the average,
                // and then the weight, down.
                this.curPos = prevPos = curPos;            
            }

            dists.Add(new DistanceEntry(Vector3.Distance(prevPos, curPos), Time.time));
            CleanDistanceEntry();
            avgDist = CalcAvgDistance();

            if (avgDist > 0.75f)
            {
                curState = DragUpDownState.DUDS_UP;
            }
            else if (avgDist < 0.5f)
            {
                curState = DragUpDownState.DUDS_DOWN;
            }
            else
            {
                curState = DragUpDownState.DUDS_HOLD;
            }

            switch (curState)
            {
                case DragUpDownState.DUDS_UP:
                    curWeight += Time.deltaTime * 2.3f;
                    if (curWeight > 1f)
                    {
                        curWeight = 1f;
                    }
                    break;
                case DragUpDownState.DUDS_DOWN:
                    curWeight -= Time.deltaTime * 2f;
                    if (curWeight < 0f)
                    {
                        curWeight = 0f;
                    }
                    break;
            }
        }

        private void CleanDistanceEntry()
        {
            for (int i = 0; i < dists.Count; ++i )
            {
                if (dists[i].time + 2f < Time.time)
                {
                    dists.RemoveAt(i);
                    // Restarts the scan after each removal, recursing once per expired sample.
                    CleanDistanceEntry();
                    return;
                }
            }
        }

        private float CalcAvgDistance()
        {
            float sum = 0f;
            float standard = STANDARD_HEIGHT / Screen.height;
            for (int i = 0; i < dists.Count; ++i )
            {
                sum += dists[i].distance * standard;
            }

            // Dividing by at least MIN_ENTRY_COUNT stops a few samples from spiking the average:
            // two samples of 5 scaled pixels give 10/10*0.4 = 0.4.
            return Mathf.Min(1f, (sum / Mathf.Max((float)dists.Count, MIN_ENTRY_COUNT)) * ADJUST_WEIGHT);
        }

        public float GetDragWeight()
        {
            return curWeight;
        }
    }
}
