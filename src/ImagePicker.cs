/*
 * Exposes three native image picker functions, linked into the app binary through __Internal, as
 * public static methods that return their results unchanged.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class ImagePicker : MonoBehaviour {

	static ImagePicker instance;

	[DllImport("__Internal")]
	private static extern string _ImagePickerOpen();
	
	[DllImport("__Internal")]
	private static extern string _ImagePickerGetPath();

	[DllImport("__Internal")]
	private static extern int _ImagePickerGetCalllCount();

	public static string ImagePickerOpen()
	{
		return _ImagePickerOpen();
	}

	public static string ImagePickerGetPath()
	{
		return _ImagePickerGetPath(); 
	}

	public static int ImagePickerGetCalllCount()
	{
		return _ImagePickerGetCalllCount();
	}


	
	static void InstallPlatform()
	{
	}

}
