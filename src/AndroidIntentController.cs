/*
 * Opens an Android system settings screen by building an Intent for a settings action and starting
 * it from the Unity player's current activity.
 */
using UnityEngine;

namespace Bravarex.MissionE.AR
{
    public static class AndroidIntentController
    {
        public static void OpenWifiSettings()
        {
            OpenSettings("android.settings.WIFI_SETTINGS");
        }

        public static void OpenStorageSettings()
        {
            OpenSettings("android.settings.INTERNAL_STORAGE_SETTINGS");
        }

        private static void OpenSettings(string action)
        {
            // The using blocks release each Java reference once the activity has been started.
            using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", action))
            {
                activity.Call("startActivity", intent);
            }
        }
    }
}
