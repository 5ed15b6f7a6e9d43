/*
 * Caches the Android activity from Unity's UnityPlayer class so that other scripts can call Java
 * methods on it through JNI.
 */
using UnityEngine;

public class AndroidManager : MonoBehaviour
{
	private static AndroidManager _instance = null;
    private static AndroidJavaObject _curActivity;

	/// <summary>
	/// Attaches this thread to the JVM and turns on JNI helper debug output before caching the
	/// activity.
	/// </summary>
	void Awake() {
        AndroidJNI.AttachCurrentThread ();
		AndroidJNIHelper.debug = true;
		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		_curActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
	}

    public static AndroidManager Instance
    {
        get
        {
            if (_instance == null)
            {
				// Looked up in the scene on first use, and it stays null until an AndroidManager
				// exists.
				_instance = GameObject.FindObjectOfType(typeof(AndroidManager)) as AndroidManager;
            }
            return _instance;
        }
    }

    public static AndroidJavaObject curActivity
    {
        get
        {
            // Fetched lazily, so static callers still work before Awake has run.
            if(_curActivity == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                _curActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            return _curActivity;
        }
        set
        {
            _curActivity = value;
        }
    }
}
