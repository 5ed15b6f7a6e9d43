/*
 * Handles the result screen's replay, retry and next buttons. Awake hides the replay button when
 * nothing was recorded. For a successful mission outside free flight, CheckLicence raises the
 * licence level and notes whether a nickname is missing. OnNext then opens LicenceVC for either
 * case, or otherwise returns to the Center scene.
 */
using FlightSimulator.Aeroplane;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ResultVC : MonoBehaviour
{
    public Text textReplay;
    public Text textRetry;
    public Text textNext;
    [SerializeField]
    private bool success;
    private bool load_licence = false;
    private bool load_register_nickname = false;
    
	void Awake () 
    {
        if (!RecordGameplay.SP.IsRecorded())
            textReplay.transform.parent.gameObject.SetActive(false);

        CheckLicence();
	}

    void CheckLicence()
    {
        if (success && !g.gl.FreeFlight)
        {
            // Missions that award a licence step, indexed by level. Clearing mission 4 (index 2)
            // raises LicenceLevel from 2 to 3. A player already at 3 keeps that level, since 3 - 1
            // is not below 2.
            int[] licence_array = { 0, 2, 4, 7, 11 };

            for (int i = 0; i < licence_array.Length; i++)
            {
                if (g.gl.SelectedMission == licence_array[i])
                {
                    if (g.gl.LicenceLevel - 1 < i)
                    {
                        g.gl.LicenceLevel++;
                        PlayerPrefs.SetInt("LICENCE_LEVEL", g.gl.LicenceLevel);
                        load_licence = true;
                    }
                    
                    break;
                }
            }

            string nickname = PlayerPrefs.GetString("NICKNAME");
            if (nickname.Length == 0)
            {
                // 닉네임을 등록해야 다음 버튼으로 넘어갈 수 있음
                load_register_nickname = true;
            }
        }
    }
    
    /// <summary>
    /// 리플레이 버튼
    /// </summary>
    public void OnReplay()
    {
        if (g.flight_mgr != null)
            g.flight_mgr.SetReplayMode();

        // Replay mode is set on the flight manager before the recorder is enabled and its replay
        // is started.
        this.gameObject.SetActive(false);
        RecordGameplay.SP.enabled = true;
        RecordGameplay.SP.OnTouchReplay();
        g.gl.PauseMusic();
    }

    public void OnRetry()
    {
		GameManager.LoadFlightScene ();
    }

	/// <summary>
	/// 다음을 누르면 다시 센터(또는 프리플라이트 조종설정)으로 돌아감
	/// </summary>
    public void OnNext()
    {
        if (load_licence || load_register_nickname)
        {
            g.gl.PlaySound_next_button();

            GameObject LicenceObj;

            LicenceObj = Instantiate(Resources.Load<GameObject>("SubView/Result/LicenceVC"));

            LicenceVC licence_vc = LicenceObj.GetComponent<LicenceVC>();

            if (load_licence)
                licence_vc.ActivateLicence();

            if (load_register_nickname)
                licence_vc.ActivateRegisterNicknameFrame();

            // The result view is destroyed once LicenceVC takes over. The licence and the nickname
            // prompt can both be activated on the same instance.
            Destroy(gameObject);
        }
        else
        {
            if (!g.gl.FreeFlight)
                CenterVC.mission_quit = true;
            SceneManager.LoadScene("Center");
        }
    }
}
