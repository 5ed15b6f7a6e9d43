/*
 * Runs the mission-clear result panel. Start localizes the labels, unlocks later missions, marks
 * this mission completed, saves a new local best, sends a new server best and works out the star
 * count. UpdateScore then fills in the score breakdown and starts ShowScoreAndStars, which counts
 * the total up and reveals the stars. Score registration goes through RequestToServer, with
 * request_idx recording which request is pending. ResponseFromServer stores the server best on
 * success; otherwise ErrorResponseFromServer offers a yes/no retry, and closeMessageYes turns a
 * Yes into another send. All waits use real time.
 */
using DG.Tweening;
using Etc.Classes.Lang;
using FlightSimulator;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MissionClearVC : NetworkObject
{
    public Text textScore;
    public Text textSubtractPoints;
    public Text textFlight;
    public Text textLanding;
    public Text textTaxi;
    public Text textCheckPoint;
    public Text textAddition;
    public Text textViewReplay;
    public Text textMissionRetry;
    public Text textQuit;
    public Text textFlightValue;
    public Text textLandingValue;
    public Text textTaxiValue;
    public Text textCheckPointValue;
    public Text textAdditionValue;
    public GameObject imageMissionClear;
    /// <summary>
    /// Running value shown during the count-up in ShowScoreAndStars; end_score holds the decoded
    /// total that the count-up settles on.
    /// </summary>
    int start_score;
    int end_score;
    Lang lang_mgr;
    public RectTransform[] rectTrStars;
    /// <summary>
    /// Number of stars earned. It is computed in Start, and ShowScoreAndStars uses it to decide how
    /// many star images to reveal.
    /// </summary>
    int star;
    enum REQUEST
    {
        REGISTER_SCORE,
    }
    /// <summary>
    /// Set before RequestToServer so that ResponseFromServer and ErrorResponseFromServer know which
    /// reply they are handling.
    /// </summary>
    REQUEST request_idx;
    
	// Use this for initialization
	void Start ()
    {
        // Without g.gl nothing is set up, including lang_mgr, the labels and the stars.
        if (g.gl == null)
            return;

        lang_mgr = new Lang("Language/subview", string.Format("mission_clear_{0}", g.gl.Language.ToString()));       
        textFlight.text = lang_mgr.getString("flight");
        textLanding.text = lang_mgr.getString("landing");
        textTaxi.text = lang_mgr.getString("taxi");
        textCheckPoint.text = lang_mgr.getString("check_point");
        textAddition.text = lang_mgr.getString("landing_time");
        textViewReplay.text = lang_mgr.getString("view_replay");
        textMissionRetry.text = lang_mgr.getString("mission_retry");
        textQuit.text = lang_mgr.getString("quit");

        imageMissionClear.SetActive(false);

        // Chooses the extra score label from the landing type, checked in this order. When no type
        // applies, both the label and its value are hidden.
        if(FlightManager.IsOnScheduleLanding())
            textAddition.text = lang_mgr.getString("landing_time");
        else if (FlightManager.IsPrecisionLanding())
            textAddition.text = lang_mgr.getString("base_line");
        else if (FlightManager.IsLandingAtCenter())
            textAddition.text = lang_mgr.getString("center_line");
        else
        {
            textAddition.gameObject.SetActive(false);
            textAdditionValue.gameObject.SetActive(false);
        }

        UnlockNextMission();

        g.gl.UserMission[g.gl.SelectedMission].completed = true;

        // This check reads the stored best before SaveLocalScore overwrites it, so it must stay
        // ahead of the save.
        if (Global.DecodeScore(FlightManager.Score.Total) >
            Global.DecodeMaxScore(g.gl.UserMission[g.gl.SelectedMission].score[g.gl.SelectedPlaneModel], g.gl.SelectedMission))
        {
            StartCoroutine(CreateRecordRenewalParticle());
            
            SaveLocalScore();                                    
			g.gl.PlaySound_high_score();
        }

        // The server best is tracked separately and is updated only on a successful reply. A run
        // can therefore be sent even when it does not beat the local record, for example after an
        // earlier send failed.
        if (Global.DecodeScore(FlightManager.Score.Total) >
           Global.DecodeMaxScore(g.gl.UserMission[g.gl.SelectedMission].server_score[g.gl.SelectedPlaneModel], g.gl.SelectedMission))
        {
            SendClearedScore();
        }
                
        if (!g.gl.FreeFlight)
        {
            // Only mission indices up to 2, plus mission 5, update the mission end message, and
            // only outside free flight.
            if (g.gl.SelectedMission <= 2 || g.gl.SelectedMission == 5)
                g.flight_mgr.GetComponent<MissionManger>().UpdateMissionEndMessage(this.transform);
        }

		// Stars stay hidden here and are revealed one by one in ShowScoreAndStars().
		star = g.gl.GetMissionStar(g.gl.SelectedMission, Global.EncodeMaxScore(FlightManager.Score.Total, g.gl.SelectedMission), true);

        for (int i = 0; i < rectTrStars.Length; i++)
            rectTrStars[i].gameObject.SetActive(false);
                
		// SendMessage calls SetFont on every component of this GameObject that defines it; Unity
		// logs an error if none does.
		this.SendMessage ("SetFont");
    }

    public void UpdateScore()
    {
        end_score = Global.DecodeScore(FlightManager.Score.Total);
        // The total stays hidden until ShowScoreAndStars shows it after 1.5 seconds. Its rect is
        // sized to the text's preferred size and placed at x = 160.
        textScore.gameObject.SetActive(false);
        textScore.text = Currency.currency(end_score);
        
        RectTransform rect = textScore.gameObject.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2 (textScore.preferredWidth, textScore.preferredHeight);
        rect.localPosition = new Vector3(160f, rect.localPosition.y, rect.localPosition.z);
        
        // Each breakdown value is divided by 7, the same division SendClearedScore applies in its
        // payload.
        textFlightValue.text = "- " + Currency.currency(FlightManager.Score.Flight / 7);
        textLandingValue.text = "- " + Currency.currency(FlightManager.Score.Landing / 7);
        textTaxiValue.text = "- " + Currency.currency(FlightManager.Score.Taxi / 7);
        textCheckPointValue.text = "- " + Currency.currency(FlightManager.Score.Waypoint / 7);
        textAdditionValue.text = "- " + Currency.currency(FlightManager.Score.Addition / 7);
        StartCoroutine(ShowScoreAndStars());
    }

    IEnumerator ShowScoreAndStars()
    {
        yield return StartCoroutine(WaitForRealTime(1.5f));
        textScore.gameObject.SetActive(true);

        // Count-up: each digit position below the leading one ticks for ten frames, adding 10^i
        // per frame, then snaps to the final score's lower digits. For 345, the ones go 1 to 10
        // and snap to 5; the tens go 15 to 105 and snap to 45; the line after the loop then shows
        // 345.
        for (int i = 0; i < end_score.ToString().Length - 1; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                start_score += (int)Mathf.Pow(10, i);
                if (j == 9)
                    start_score = end_score % (int)Mathf.Pow(10, i + 1);
                textScore.text = Currency.currency(start_score);
                yield return null;
            }
        }
        textScore.text = Currency.currency(end_score);
        
        yield return StartCoroutine(WaitForRealTime(1.7f));
        for (int i = 0; i < star; i++)
        {
            rectTrStars[i].gameObject.SetActive(true);
            Vector2 endPos = rectTrStars[i].anchoredPosition;
            // Each star starts 40 units lower and is shifted (i - 1) * 40 sideways. Star 0 comes
            // in from the left, star 1 from below and star 2 from the right. Each tweens to its
            // place while shrinking from 3x to 1x over 0.3 seconds.
            rectTrStars[i].anchoredPosition += new Vector2((i - 1) * 40, -40);
            rectTrStars[i].DOAnchorPos(endPos, 0.3f, false);
            rectTrStars[i].localScale = Vector3.one * 3f;
            rectTrStars[i].DOScale(1f, 0.3f);
            g.gl.PlaySound_star_collect();
            yield return StartCoroutine(WaitForRealTime(0.3f));
        }

        // The mission clear image appears only for a three-star result.
        if (star == 3)
            imageMissionClear.SetActive(true);
    }

    IEnumerator CreateRecordRenewalParticle()
    {
        // Three copies of the prefab appear 0.8 seconds apart at fixed positions. Passing false to
        // SetParent keeps those coordinates local to this panel.
        Transform prefabChristmasStar = Resources.Load<Transform>("Particle/ChristmasStar/ChristmasStar");

        Vector2[] pos = new Vector2[3];
        pos[0] = new Vector2(0, 200);
        pos[1] = new Vector2(-200, 0);
        pos[2] = new Vector2(300, 100);

        for (int i = 0; i < 3; i++)
        {
            yield return StartCoroutine(WaitForRealTime(0.8f));
            Transform particle = Instantiate(prefabChristmasStar);
            particle.SetParent(this.transform, false);
            Vector2 temp = pos[i];
            Vector3 localPos = new Vector3(temp.x, temp.y, particle.localPosition.z);
            particle.localPosition = localPos;
        }
    }

    void SaveLocalScore()
    {
        // Stores the encoded score, the same form that the best-score check in Start decodes.
        g.gl.UserMission[g.gl.SelectedMission].score[g.gl.SelectedPlaneModel] = Global.EncodeMaxScore(FlightManager.Score.Total, g.gl.SelectedMission);
            TextFileMgr.SaveScore();
    }

    void SaveServerScore()
    {
        // 점수는 한 번 더 서버로 보낼 수 있으므로, 현재 기록을 복사해둠.
        g.gl.UserMission[g.gl.SelectedMission].server_score[g.gl.SelectedPlaneModel]
            = Global.EncodeMaxScore(FlightManager.Score.Total, g.gl.SelectedMission);
        TextFileMgr.SaveScore();
    }

    void SendClearedScore()
    {
        // Sends only when UserID and Passwd are both exactly 10 characters; otherwise nothing is
        // requested and server_score is left unchanged.
        if (g.gl.UserID.Length == 10 && g.gl.Passwd.Length == 10) {
			int limit = g.gl.MissionInfo[g.gl.SelectedMission].time_limit;
            // Elapsed time, floored at 0: a limit of 300 with 120 left gives 180.
            int limit_time = limit - FlightManager.left_time;
            if (limit_time < 0)
                limit_time = 0;

            int total = Global.DecodeScore(FlightManager.Score.Total);
			// Eleven fields joined by a backtick and a space, in the order annotated below.
			string str_score = string.Format("{0}` {1}` {2}` {3}` {4}` {5}` {6}` {7}` {8}` {9}` {10}",
                g.gl.SelectedMission, 				// mission_id
                g.gl.SelectedPlaneModel, 			// model_id
                limit_time, 						// limit_time
                total, 								// 필드값 X, server_score
                FlightManager.Score.Flight / 7, 			// flight_score
                FlightManager.Score.Waypoint / 7, 		// waypoint_score
                FlightManager.Score.Landing / 7, 		// landing_score
                FlightManager.Score.Taxi / 7, 			// taxi_score
                FlightManager.Score.Addition / 7,			// addition_score
                g.gl.UserID,
                g.gl.Passwd);

            request_idx = REQUEST.REGISTER_SCORE;
            RequestToServer("mission/register_score.php", str_score, true);
        }
    }

    void UnlockNextMission()
    {
        // Outside the full version, missions from 7 onward unlock nothing. Otherwise mission 20
        // unlocks 21 and 22, mission 48 unlocks only 49, and mission 49 unlocks nothing.
        if (!g.gl.FullVersion && g.gl.SelectedMission >= 7)
            return;
                
        if (g.gl.SelectedMission < 49)
            g.gl.UserMission[g.gl.SelectedMission + 1].unlock = true;

        if (g.gl.SelectedMission > 14
						 && g.gl.SelectedMission < 48) {
            g.gl.UserMission[g.gl.SelectedMission + 2].unlock = true;
        }
    }

    IEnumerator WaitForRealTime(float delay)
    {
        // Uses realtimeSinceStartup, so the delays still run while Time.timeScale is 0.
        float pauseEndTime = Time.realtimeSinceStartup + delay;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return null;
        }
    }

    private void SaveRequestFailedScore()
    {
    }
    

    #region subview

    protected override void closeMessageYes()
    {
        g.gl.PlaySound_button();
        base.closeMessageYes();

        // message_index 0 is the failed-registration box, so answering Yes resends the score.
        if (message_index == 0)
        {
            SendClearedScore();
        }
    }

    protected override void closeMessageNo()
    {
        base.closeMessageNo();
        if (message_index == 0)
        {
        }
            
    }

    #endregion

    protected override void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.REGISTER_SCORE) {
            // Only the exact reply register_score_ok counts as success. Any other content goes
            // down the error path, which offers a retry.
            if (content.Equals("register_score_ok")) {
                SaveServerScore();
            } else {
                ErrorResponseFromServer(string.Empty);
            }
        }
    }

    protected override void ErrorResponseFromServer(string error)
    {
        if (request_idx == REQUEST.REGISTER_SCORE) {
            g.gl.PlaySound_message_box();
            // Setting message_index to 0 sends the Yes answer in closeMessageYes back to
            // SendClearedScore.
            message_index = 0;
            showMessageBox(MessageBox.MessageBoxBtnType.yesno, lang_mgr.getString("register_score_fail"), 0);
            SaveRequestFailedScore();
        }
    }
}
