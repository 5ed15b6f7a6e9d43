// Stand-in for Unity's Android bridge (Unity is not on this machine): UnityPlayer.currentActivity is a plain device answering the game's java* calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public virtual void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public virtual T GetStatic<T>(string fieldName)
        {
            if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
            return (T)(object)(className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? new AndroidDevice() : new AndroidJavaObject(className + "." + fieldName));
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>The device behind the activity: answers each java* call with the unity* message the real activity sends to the named object (UnitySendMessage).</summary>
    public class AndroidDevice : AndroidJavaObject
    {
        /// <summary>Billing pays only when a test's own call sets this; otherwise every purchase fails.</summary>
        public static bool Paid;
        /// <summary>The products bought while Paid was set, in memory for this process only: what restore answers. Tests clear it with Paid.</summary>
        public static readonly List<string> Bought = new List<string>();
        /// <summary>The setting naming the image file the gallery picks; unset: nothing is picked.</summary>
        public const string GallerySetting = "FLIGHTGAME_GALLERY";
        // Products in purchase-index order: the full version, then the planes in the order of the price list.
        static readonly string[] Products = { "fullversion", "a320neo", "a330_800", "a340_200", "a380_800", "b737_7", "b747_8i", "b787_9", "cs100" };

        public AndroidDevice() : base("com.unity3d.player.UnityPlayer.currentActivity") { }

        public override void Call(string methodName, params object[] args)
        {
            base.Call(methodName, args);
            switch (methodName)
            {
                case "javaGetDeviceID": Send("GameManager", "SetDeviceID", SystemInfo.deviceUniqueIdentifier); break;
                case "javaGetFileDirectory": Send("GameManager", "SetFileDirectory", Application.persistentDataPath); break;
                case "javaInAppInfo": Send("StoreVC", "unityInAppInfo", string.Join("` ", Products.Select((p, i) => i == 0 ? "$4.99" : "$0.9" + i))); break;
                case "javaInAppPurchase":
                    int item = Convert.ToInt32(args[0]);
                    if (Paid && item >= 0 && item < Products.Length)
                    {
                        Bought.Add(Products[item]);
                        Send("StoreVC", "unityInAppPurchase", Receipt(Products[item]) + "` standin-payload");
                    }
                    else Send("StoreVC", "unityInAppPurchaseFail", null);
                    break;
                case "javaRestorePurchases": Send("StoreVC", "unityRestorePurchases", string.Join("` ", Bought.Select(Receipt).Prepend(Bought.Count.ToString()))); break;
                case "javaOpenGallery":
                    string file = Environment.GetEnvironmentVariable(GallerySetting);
                    if (!string.IsNullOrEmpty(file)) Send("PhotoVC", "unitySetPhoto", file);
                    break;
            }
        }

        static string Receipt(string product) => "standin-signature` {\"productId\":\"com.sysatec.easyflight." + product + "\"}";

        static void Send(string objectName, string methodName, string value)
        {
            var go = GameObject.Find(objectName);
            if (go == null) Debug.Log("UnitySendMessage: no object " + objectName);
            else go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }

    public static class AndroidJNIHelper
    {
        public static bool debug { get; set; }
    }
}
