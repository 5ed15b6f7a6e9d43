using Etc.Classes.Lang;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Free-flight arrival screen; ResultVC on the same object handles its buttons.
/// </summary>
public class FreeFlightClearVC : MonoBehaviour
{
    public Text textTitle;
    public Text textMessage;
    public Text textViewReplay;
    public Text textRetry;
    public Text textQuit;

    void Awake()
    {
        Lang lang_mgr = new Lang("Language/subview", "free_flight_clear_" + g.gl.Language.ToString());

        textTitle.text = lang_mgr.getString("title");
        textViewReplay.text = lang_mgr.getString("view_replay");
        textRetry.text = lang_mgr.getString("retry");
        textQuit.text = lang_mgr.getString("quit");

        this.SendMessage("SetFont");
    }

    /// <summary>
    /// message is the arrival airport's name.
    /// </summary>
    public void UpdateMessage(string message)
    {
        textMessage.text = message;
    }
}
