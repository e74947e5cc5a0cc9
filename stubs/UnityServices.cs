// Stand-ins for Unity's ad and analytics services: a service is not rebuilt, so each logs what
// it was asked.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static void Show()
        {
            Debug.Log("Advertisement shown");
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName)
        {
            Debug.Log("Analytics event " + customEventName);
        }
    }
}
