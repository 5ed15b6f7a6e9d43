/*
 * Passes URL-opening requests to native functions linked into the app through __Internal;
 * openURLiTunes passes both url and url_ios7 through unchanged.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace iOS_API{
public class IOSAPIManager : MonoBehaviour {
    [DllImport("__Internal")]
    private static extern void iOSOpenURL( string url );
    [DllImport("__Internal")]
    private static extern void iOSOpenURLiTunes( string url , string url_ios7);

	public void openURL( string url ){
		iOSOpenURL (url);
	}

	public void openURLiTunes( string url, string url_ios7 ){
		iOSOpenURLiTunes (url, url_ios7);
	}
}
}
