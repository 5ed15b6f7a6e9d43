/*
 * Forwards each request by name to a Java method on the current Unity activity through JNI,
 * passing the URL string where one is given.
 */
using UnityEngine;

//Android에서 사용할 API 양식
namespace Android_API{
	public class AndroidAPIManager : MonoBehaviour {
	    public void getDeviceID(){ AndroidManager.curActivity.Call("javaGetDeviceID");}
	    public void getFileDirectory (){ AndroidManager.curActivity.Call ("javaGetFileDirectory");}
	    public void openURL(string url){ AndroidManager.curActivity.Call("javaOpenURL", url);}
	    public void linkPlayStore(string url){ AndroidManager.curActivity.Call("javaLinkPlayStore", url);}
	}
}
