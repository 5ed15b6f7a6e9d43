/*
 * Fills in the mission-fail panel. Awake applies fonts through SendMessage, and UpdateFailCause
 * loads the current language's strings, labels the buttons and shows the cause of the failure.
 */
using Etc.Classes.Lang;
using FlightSimulator;
using UnityEngine;
using UnityEngine.UI;

public class MissionFailVC : MonoBehaviour
{
    public Text textViewReplay;
    public Text textMissionRetry;
    public Text text_quit;
    public Text textFailCause;

    void Awake()
    {
        this.SendMessage("SetFont");
    }

    public void UpdateFailCause(FlightManager.ResultType result_type)
    {
        Lang lang_mgr = new Lang("Language/subview", "mission_fail_" + g.gl.Language.ToString());

        textViewReplay.text = lang_mgr.getString("view_replay");
        textMissionRetry.text = lang_mgr.getString("mission_retry");
        text_quit.text = lang_mgr.getString("quit");

        // The cause is looked up by the lowercased enum name; an empty result falls back to the
        // enum name as it is.
        string result_lang_str = lang_mgr.getString(result_type.ToString().ToLower());
        if (result_lang_str.Length == 0)
            result_lang_str = result_type.ToString();

        textFailCause.text = result_lang_str;
    }
}
