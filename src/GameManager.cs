/*
 * Persistent singleton that boots the game. It loads saved player settings into the shared Global
 * object, rebuilds which missions are unlocked, starts the main music and checks the server
 * version over HTTP. Start runs InitGameInfo and the first request side by side. The request
 * coroutine tracks its stage in request_idx, so a failed first check is repeated against
 * Global.StaticIP. Update toggles the quit dialog on Escape, and the static LoadFlightScene loads
 * an airport scene with the FlightSimulator scene added on top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using System.Text;
using Android_API;
using FlightSimulator;

using TGlib;

public class GameManager : MonoBehaviour
{
    GameObject quit_vc_prefab;
	GameObject quit_vc;
    
    public static string device_id = null;
    public static string file_directory = null;

    /// <summary>
    /// Static, so it survives scene loads: once one instance has woken, every later copy destroys
    /// itself in Awake.
    /// </summary>
    static int awake_count;
    /// <summary>
    /// Stage of the version check in flight; Request reads it on failure to choose between
    /// switching to the static address and going back to the dynamic one.
    /// </summary>
    REQUEST request_idx;

    void Awake()
    {
        if (awake_count > 0)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        awake_count++;
        g.game_mgr = this;

        quit_vc_prefab = Resources.Load<GameObject>("Subview/Misc/QuitVC");
        Application.targetFrameRate = 30;
    }

    void Start()
    {
        gameObject.AddComponent<AndroidAPIManager>();
        // SendMessage invokes the named method on any component of this GameObject that has it,
        // such as the AndroidAPIManager added above; DontRequireReceiver means no error if none
        // does.
        SendMessage("getDeviceID", SendMessageOptions.DontRequireReceiver);
        SendMessage("getFileDirectory", SendMessageOptions.DontRequireReceiver);

        StartCoroutine("InitGameInfo");
        // Set before RequestToServer so that a failure of this first check takes the
        // CHECK_SERVER_0 path in Request.
        request_idx = REQUEST.CHECK_SERVER_0;
        RequestToServer("login/check_version.php", string.Empty);

        g.gl.PlayMusic(Global.MusicType.Main);
    }

	void Update()
	{
        // The first press creates the dialog from the prefab loaded in Awake, and the next press
        // destroys it. A dialog destroyed elsewhere also compares equal to null, so the next press
        // creates a fresh one.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (quit_vc == null)
            {
                quit_vc = Instantiate(quit_vc_prefab) as GameObject;
            }
            else
            {
                Destroy(quit_vc);
            }
        }
	}
    
    private IEnumerator InitGameInfo()
    {
        g.gl.FullVersion = true;
        g.gl.UserID = PlayerPrefs.GetString("CHECK_USER_ID");
        g.gl.Passwd = PlayerPrefs.GetString("CHECK_USER_PW");
        g.gl.Nickname = PlayerPrefs.GetString("NICKNAME");
        g.gl.LicenceLevel = PlayerPrefs.GetInt("LICENCE_LEVEL");
        g.gl.MusicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME", 1.0f);
        g.gl.SoundVolume = PlayerPrefs.GetFloat("SOUND_VOLUME", 1.0f);
        g.gl.Language = PlayerPrefs.GetInt("LANGUAGE", Global.GetDefaultLanguage());
        // Runs before the delay and writes mission names into MissionInfo, so Global.Start must
        // already have allocated that array.
        g.gl.InitLanguageData();

        // Everything after this line runs 1.5 seconds later, on a later frame.
        yield return new WaitForSeconds(1.5f);

        TextFileMgr.LoadScore();
        TextFileMgr.LoadInAppPurchase();

        // Both flags are cleared first, because the loops below only ever set them to true.
        for (int i = 0; i < Global.MaxMissionNum; i++)
        {
            g.gl.UserMission[i].unlock = false;
            g.gl.UserMission[i].completed = false;
        }

        for (int i = 0; i < Global.MaxMissionNum; i++)
        {
            for (int j = 0; j < Global.MaxPlaneModelNum; j++)
            {
                // A mission counts as completed as soon as any one plane's stored score decodes
                // above zero.
                if (Global.DecodeMaxScore(g.gl.UserMission[i].score[j], i) > 0)
                {
                    g.gl.UserMission[i].unlock = true;
                    g.gl.UserMission[i].completed = true;
                    break;
                }
            }

            // With FullVersion, completing mission i also unlocks i+1 and i+2, with bounds for 50
            // missions. For example, completing 20 unlocks 21 and 22, while completing 49 unlocks
            // nothing further.
            if (g.gl.FullVersion)
            {
                if (g.gl.UserMission[i].completed)
                {
                    if (i < 49)
                    {
                        g.gl.UserMission[i + 1].unlock = true;
                    }
                    if (i < 48)
                    {
                        g.gl.UserMission[i + 2].unlock = true;
                    }
                }
            }
            else
            {
                // Without FullVersion, the scan unlocks the first mission that has no score and
                // stops there. It also stops once i reaches FreePlayMission (7), so no mission
                // past index 7 is reached.
                if (!g.gl.UserMission[i].unlock)
                {
                    g.gl.UserMission[i].unlock = true;
                    break;
                }

                if(i >= Global.FreePlayMission)
                {
                    break;
                }
            }
        }

        // The full version also unlocks missions 0 through PaidUnlockMission inclusive, the first
        // 15, regardless of score.
        if (g.gl.FullVersion)
        {
            for (int i = 0; i <= Global.PaidUnlockMission; i++)
            {
                g.gl.UserMission[i].unlock = true;
            }
        }
    }

    /// <summary>
    /// Fades the music to a pause, loads the chosen airport as the only scene, then adds
    /// FlightSimulator additively so both are loaded together.
    /// </summary>
    public static void LoadFlightScene()
    {
        g.gl.PauseMusic();
        g.gl.CurrentSceneIdx = 0;

        if (g.gl.FreeFlight) //Free flight
        {
            // Free flight starts at the departure airport, SelectedAirport[0].
            SceneManager.LoadScene(g.gl.AirportInfo[g.gl.SelectedAirport[0]].scene_name);
            SceneManager.LoadScene("FlightSimulator", LoadSceneMode.Additive);
        }
        else //Mission flight
        {
            // Each mission attempt starts from a new score object whose Default and Total are both
            // 30000, then loads the mission's departure scene.
            FlightManager.Score = new FlightManager.score();
            FlightManager.Score.Default = FlightManager.Score.Total = 30000;
            ScoreListScroll.InitScoreItems();

            SceneManager.LoadScene(g.gl.MissionInfo[g.gl.SelectedMission].scene_name0);
            SceneManager.LoadScene("FlightSimulator", LoadSceneMode.Additive);
        }
    }

    public void SendOverallScoreToGameCenter()
    {
    }

    public void SetDeviceID(string _device_id)
    {
        device_id = _device_id;
    }

    public void SetFileDirectory(string _file_directory)
    {
        file_directory = _file_directory;
    }

    enum REQUEST
    {
        CHECK_SERVER_0,
        CHECK_SERVER_1
    }

    IEnumerator Request(string php_file, string body)
    {
        // php_file is appended straight to Global.IP, which Global.Awake sets to DynamicIP.
        string url = Global.IP + php_file;

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
        headers.Add("User-Agent", "EasyFlight");

        // The body is sent as the single form field "weltarel" after TGEncode.Encode.
        string encoded_data = TGEncode.Encode(body);
        string data = "weltarel=" + encoded_data;

        WWW www = null;
        // Only timeouts are retried. Each attempt gets WWW_TimeOut (5 s) measured with Time.time,
        // for up to WWW_MaxRetryCount (5) attempts, about 25 s in all. A request that finishes,
        // even with an error, leaves failed false and ends the loop.
        for (int i = 0; i < Global.WWW_MaxRetryCount; i++)
        {
            float start_time = Time.time;
            bool failed = false;

            www = new WWW(url, Encoding.UTF8.GetBytes(data), headers);
            while (!failed && !www.isDone)
            {
                if (Time.time - start_time > Global.WWW_TimeOut)
                {
                    if (www != null)
                    {
                        www.Dispose();
                        // A null www is how the check after the loop tells that the last attempt
                        // timed out.
                        www = null;
                    }
                    failed = true;
                    break;
                }

                // Yields one frame between polls of isDone.
                yield return null;
            }
            if (!failed)
            {
                break;
            }
        }
        // www is null only after a timeout on the last attempt; otherwise a non-empty error
        // reports a failed connection or an error response.
        if (www == null || !string.IsNullOrEmpty(www.error))
        {
            string error;
            if (www == null)
            {
                error = "The request timed out";
            }
            else
            {
                error = www.error;
            }

            // The first failure switches to StaticIP and repeats the version check once. A failure
            // of that second check sets IP back to DynamicIP with no further attempt.
            if (request_idx == REQUEST.CHECK_SERVER_0)
            {
                Global.IP = Global.StaticIP;
                request_idx = REQUEST.CHECK_SERVER_1;
                RequestToServer("login/check_version.php", string.Empty);
            }
            else if (request_idx == REQUEST.CHECK_SERVER_1)
            {
                Global.IP = Global.DynamicIP;
            }
        }
        else
        {
            string respond = www.text;

            ResponseFromServer(respond);
        }
        // Disposes the finished request; timed-out ones were already disposed inside the loop.
        if (www != null)
            www.Dispose();
    }

    void ResponseFromServer(string content)
    {
        if (request_idx == REQUEST.CHECK_SERVER_1)
        {

        }
    }

    void RequestToServer(string php_file, string body)
    {
        StartCoroutine(Request(php_file, body));
    }
}
