/*
 * Quit confirmation dialog: localizes its texts on Awake, then OK exits the application and Cancel
 * removes the dialog.
 */
using UnityEngine;
using Etc.Classes.Lang;
using UnityEngine.UI;

public class QuitVC : MonoBehaviour {
	public Text textMessage;
	public Text textOk;
	public Text textCancel;

	void Awake()
	{
		// The table key embeds the current language, so g.gl must be set first.
		Lang lang = new Lang ("Language/subview", string.Format("quit_{0}", g.gl.Language.ToString()));
		textOk.text = lang.getString ("ok");
		textCancel.text = lang.getString ("cancel");
		textMessage.text = lang.getString ("quit_message");

		SendMessage ("SetFont");
    }

	public void OnTouchQuit()
	{
        Application.Quit();
	}

	public void OnTouchCancel()
	{
        Destroy(gameObject);
    }


}
