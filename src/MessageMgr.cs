/*
 * Runs a message box: at start it localizes the OK and Cancel labels, then callers set the message
 * text and attach one handler each to the OK, Cancel and message buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Etc.Classes.Lang;

public class MessageMgr : MonoBehaviour {
	private Lang lang_mgr;
	public Text textMessage;
	public Button buttonMessage;
	public Button buttonOk;
	public Button buttonCancel;
	public Text text_ok;
	public Text text_cancel;
	// Use this for initialization
	void Start ()
    {
		// 언어 구하기
		if (g.gl == null)
			return;
		
		// Without g.gl the labels keep their prefab text; SetFont goes to scripts on this same
		// object.
		lang_mgr = new Lang ("Language/subview", string.Format ("confirm_box_{0}", g.gl.Language.ToString ()));


		SendMessage ("SetFont");
        if(text_ok != null)
		    text_ok.text = lang_mgr.getString ("ok");
        if (text_cancel != null)
		    text_cancel.text = lang_mgr.getString ("cancel");
	}

	public void updateView(string content)
	{
		textMessage.text = content;
	}

	public void closeMessage()
	{
		Destroy (gameObject);
	}

	public void setFunction(UnityEngine.Events.UnityAction _func)
	{
		// Clearing first replaces any earlier handler, leaving one per button.
		buttonOk.onClick.RemoveAllListeners ();
        buttonOk.onClick.AddListener(_func);
	}
	public void setCloseFunction(UnityEngine.Events.UnityAction _func)
	{
		buttonMessage.onClick.RemoveAllListeners ();
		buttonMessage.onClick.AddListener(_func);
	}
	public void setCancelFunction(UnityEngine.Events.UnityAction _func)
	{
		buttonCancel.onClick.RemoveAllListeners ();
		buttonCancel.onClick.AddListener(_func);
	}
}
