using UnityEngine;
using Talmeria.Up;

namespace Talmeria.Pizza
{
    /// <summary>
    /// Game events for analytics. No analytics service is wired in: each event is logged with its value.
    /// </summary>
    public class AnalyticsManager : Singleton<AnalyticsManager>
    {
        public void SendPlayOn()
        {
            Debug.Log("Analytics: PlayOn");
        }

        public void SendAdWatched()
        {
            Debug.Log("Analytics: AdWatched");
        }

        public void SendGemsReceived(int count)
        {
            Debug.Log("Analytics: GemsReceived " + count);
        }

        public void SendImageShare()
        {
            Debug.Log("Analytics: ImageShare");
        }

        public void SendTimePerGame(int seconds)
        {
            Debug.Log("Analytics: TimePerGame " + seconds);
        }
    }
}
