/*
 * A shared instance, made on the first read of Instance, that sends a custom analytics event named
 * match_end with no parameters whenever EndMatch is called.
 */
using UnityEngine.Analytics;

namespace Assets.Root.Scripts
{
    public class AnalyticsCollector
    {
        private static AnalyticsCollector _instance;

        public static AnalyticsCollector Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AnalyticsCollector();
                }
                return _instance;
            }
        }

        public void EndMatch()
        {
            Analytics.CustomEvent("match_end");
        }
    }
}
