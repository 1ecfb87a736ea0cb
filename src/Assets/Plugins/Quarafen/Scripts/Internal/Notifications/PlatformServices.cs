using Quarafen.Internal;
using UnityEngine;

namespace Quarafen.Internal {
    public static class PlatformServices
    {
        private static INotification notificationService;

        /// <summary>
        /// Should be called only once in an application's lifetime.
        /// </summary>
        public static void Initialize()
        {
            #if UNITY_ANDROID
            notificationService = new AndroidNotification();
            #endif
        }

        public static void SendNotification(string title, string message, string url)
        {
            if (notificationService != null)
            {
                notificationService.SendNotification(title, message, url);
            }
            else
            {
                QuarafenLogger.LogWarning("Current platform doesn't support local notifications");
            }
        }
    }
}
