using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Etc.Classes.Lang;

/// <summary>
/// Licence and nickname frames, opened over the menu (first run) or in place of the result screen.
/// The licence frame shows first; the nickname frame follows it when both are asked for.
/// </summary>
public class LicenceVC : NetworkObject
{
	private Lang lang_mgr;

	public GameObject licence_frame;
	public Text text_licence_title;
	public Text text_licence_rank;
	public Text text_licence_ok;

	public GameObject nickname_frame;
	public Text text_nickname_title;
	public Text text_nickname_message;
	public Text text_register;
	public InputField input_nickname;

	private bool register_nickname = false;
	private string nickname;

	void Awake()
	{
		lang_mgr = new Lang("Language/subview", string.Format("licence_{0}", g.gl.Language.ToString()));

		text_licence_title.text = lang_mgr.getString("title");
		text_licence_ok.text = lang_mgr.getString("ok");
		text_nickname_title.text = lang_mgr.getString("nickname_title");
		text_nickname_message.text = lang_mgr.getString("nickname_message");
		text_register.text = lang_mgr.getString("register");

		licence_frame.SetActive(false);
		nickname_frame.SetActive(false);

		SendMessage("SetFont");
	}

	public void ActivateLicence()
	{
		// Level n is shown by key rank_(n-1), as in ImageUserInfo.
		Lang lang_center = new Lang("Language/subview", string.Format("center_{0}", g.gl.Language.ToString()));
		text_licence_rank.text = lang_center.getString("rank_" + (g.gl.LicenceLevel - 1).ToString());

		nickname_frame.SetActive(false);
		licence_frame.SetActive(true);
	}

	public void ActivateRegisterNicknameFrame()
	{
		register_nickname = true;
		if (!licence_frame.activeSelf)
			nickname_frame.SetActive(true);
	}

	public void OnTouchLicenceOk()
	{
		g.gl.PlaySound_button();

		licence_frame.SetActive(false);
		if (register_nickname)
			nickname_frame.SetActive(true);
		else
			Close();
	}

	public void OnTouchRegisterNickname()
	{
		nickname = input_nickname.text.Trim();

		// An empty field registers nothing.
		if (nickname.Length == 0) {
			g.gl.PlaySound_back_button();
			Close();
			return;
		}

		g.gl.PlaySound_next_button();
		RequestToServer("login/register_nickname.php", nickname);
	}

	protected override void ResponseFromServer(string content)
	{
		// Success is "<ID>` <PW>` register_nickname_ok".
		string[] reply = Regex.Split(content, "` ");

		if (reply.Length == 3 && reply[2].Equals("register_nickname_ok")) {
			PlayerPrefs.SetString("NICKNAME", nickname);
			PlayerPrefs.SetString("CHECK_USER_ID", reply[0]);
			PlayerPrefs.SetString("CHECK_USER_PW", reply[1]);
			g.gl.Nickname = nickname;
			g.gl.UserID = reply[0];
			g.gl.Passwd = reply[1];
			Close();
		} else if (content.Equals("register_nickname_duplicate")) {
			g.gl.PlaySound_message_box();
			showMessageBox(1, lang_mgr.getString("nickname_duplicate"));
		} else if (content.Equals("register_nickname_invalid")) {
			g.gl.PlaySound_message_box();
			showMessageBox(1, lang_mgr.getString("nickname_invalid"));
		} else {
			ErrorResponseFromServer(content);
		}
	}

	/// <summary>
	/// Over the menu the user info is refreshed; after a flight the menu is loaded, as ResultVC's
	/// next does.
	/// </summary>
	void Close()
	{
		Destroy(gameObject);

		CenterVC center_vc = FindObjectOfType<CenterVC>();
		if (center_vc != null) {
			center_vc.UpdateUserInfo();
		} else {
			if (!g.gl.FreeFlight)
				CenterVC.mission_quit = true;
			SceneManager.LoadScene("Center");
		}
	}
}
