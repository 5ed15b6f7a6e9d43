/*
 * Starts the Java gallery picker, then relays the chosen file path by SendMessage to a SetPhoto
 * method on the same object.
 */
using UnityEngine;

public class PhotoAndroid : MonoBehaviour {

	public void OpenPhoto (){
		Debug.Log ("openPhoto");
		AndroidManager.curActivity.Call ("javaOpenGallery");
	}

	public void unitySetPhoto(string file_path){
		Debug.Log ("unitySetPhoto");
		transform.SendMessage ("SetPhoto", file_path, SendMessageOptions.DontRequireReceiver);
	}

}
