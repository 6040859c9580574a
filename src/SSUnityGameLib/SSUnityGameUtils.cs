/*
 * Reads device and locale details from a Java singleton through Unity's Android bridge. Each query
 * looks up the shared Java instance again and calls one named method on it. The OS name is a fixed
 * string instead.
 */
using UnityEngine;

namespace SSUnityGameLib
{
    public class SSUnityGameUtils
    {
        /// <summary>
        /// The using block releases only the class handle, while the fetched instance goes back to
        /// the caller.
        /// </summary>
        static AndroidJavaObject getAndroidInstance() {
            using (AndroidJavaClass pluginClass = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameUtils")) {
                return pluginClass.CallStatic<AndroidJavaObject>("sharedInstance");
            }
        }

        public static string GetDeviceModelName() {
            return getAndroidInstance().Call<string>("getDeviceModelName");
        }

        /// <summary>
        /// Returns a constant and makes no Java call.
        /// </summary>
        public static string GetOS() {
            return "android";
        }

        public static string GetOSVersion() {
            return getAndroidInstance().Call<string>("getOSVersion");
        }

        public static string GetLanguageCode() {
            return getAndroidInstance().Call<string>("getLanguageCode");
        }

        public static string GetCountryCode() {
            return getAndroidInstance().Call<string>("getCountryCode");
        }
    }
}
