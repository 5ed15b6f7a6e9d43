using UnityEngine;
using UnityEngine.UI;

using Etc.Classes.Lang;

/// <summary>
/// Mission briefing between the mission list and plane selection: the selected mission's number,
/// name and description.
/// </summary>
public class ReportVC : BaseObject
{
	private Lang lang_mgr;

	public Text text_title;
	public Text text_back;
	public Text text_go;
	public Text text_mission_number;
	public Text text_mission_name;
	public Text text_mission_description;

	void Start()
	{
		if (g.gl == null)
			return;

		lang_mgr = new Lang("Language/subview", string.Format("report_{0}", g.gl.Language.ToString()));

		g.gl.LoadImageUserInfo(transform.FindChild("ImageFrame").FindChild("ImageTopBg").transform);

		SendMessage("SetFont");

		text_title.text = lang_mgr.getString("title");
		text_back.text = lang_mgr.getString("back");
		text_go.text = lang_mgr.getString("go");

		text_mission_number.text = string.Format("NO. {0:00}", g.gl.SelectedMission + 1);
		text_mission_name.text = g.gl.MissionInfo[g.gl.SelectedMission].name;
		text_mission_description.text = lang_mgr.getString("description_" + g.gl.SelectedMission);
	}

	public void OnTouchBack()
	{
		g.gl.PlaySound_back_button();

		Destroy(gameObject);
		Instantiate(Resources.Load<GameObject>(GameConstants.MissionVC));
	}

	public void OnTouchGo()
	{
		g.gl.PlaySound_next_button();

		Destroy(gameObject);
		// Plane selection's back rebuilds this screen from the pushed path.
		g.gl.SubViewList.Add(GameConstants.ReportVC);
		Instantiate(Resources.Load<GameObject>(GameConstants.AirplaneSelectionVC));
	}

	public void OnTouchRanking()
	{
		g.gl.PlaySound_next_button();

		Destroy(gameObject);
		// RankingVC opens on this mission when the pushed path is this screen's.
		g.gl.SubViewList.Add(GameConstants.ReportVC);
		Instantiate(Resources.Load<GameObject>(GameConstants.RankingVC));
	}
}
