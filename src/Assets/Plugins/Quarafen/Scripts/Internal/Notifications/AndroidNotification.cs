using Quarafen.Internal;
using UnityEngine;

namespace Quarafen.Internal {
    #if UNITY_ANDROID
    public class AndroidNotification : INotification 
    {
        private static int UNIQUE_NOTIFICATION_ID = 0;

        public void SendNotification(string title, string message, string url)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            string activityClassName = "com.unity3d.player.UnityPlayerNativeActivity";

            AndroidJavaClass notificationHelper = new AndroidJavaClass("io.quarafen.notificationhelper.NotificationHelper");
            notificationHelper.CallStatic("SendNotification", currentActivity, UNIQUE_NOTIFICATION_ID++, title, message, url, activityClassName);
        }
    }
    #endif
}
