/*
 * Persistent singleton holding the game's shared state: constants, colours, the server base URL,
 * plane, mission and airport data, player settings and progress, and the music and sound speakers.
 * Awake sets the base URL and font. Start allocates every data array, then parses three
 * tab-separated text assets into them, and InitLanguageData later fills mission names from the
 * language XML. Scores are kept encoded: the Score pair maps a displayed score to DefaultScore
 * minus seven times it, and the MaxScore pair adds a per-mission offset. Music changes run through
 * DOTween fades whose callbacks pause or call back into PlayMusic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using DG.Tweening;
using Etc.Classes.Lang;


public class Global : MonoBehaviour
{
    /// <summary>
    /// Components are given on a 0 to 255 scale and divided by 255, since Color takes values from 0
    /// to 1.
    /// </summary>
    public Color Yellow = new Color(248.0f / 255.0f, 216.0f / 255.0f, 37.0f / 255.0f);
    public Color Cyan = new Color(57.0f / 255.0f, 239.0f / 255.0f, 1.0f);
    public Color Green = new Color(112.0f / 255.0f, 230.0f / 255.0f, 37.0f / 255.0f);
    public Color Grey = new Color(65.0f / 255.0f, 65.0f / 255.0f, 65.0f / 255.0f);

    #region UNIT_TEST
    public const int DeveloperMode = 0; //0:cannot choose plane, 1:can choose plane
    public const int PaidVersion = 0;
    #endregion

    public const string BundleVersion = "1.1.2";


    public const float DelayInitSeconds = 0.01f;
    /// <summary>
    /// Seconds per HTTP attempt in GameManager.Request. With WWW_MaxRetryCount attempts, a silent
    /// server is given up on after about 25 seconds.
    /// </summary>
    public const float WWW_TimeOut = 5.0f;
    public const int WWW_MaxRetryCount = 5;
    /// <summary>
    /// Highest mission index that the non-full-version unlock scan in GameManager.InitGameInfo
    /// reaches.
    /// </summary>
    public const int FreePlayMission = 7;
    /// <summary>
    /// Missions 0 through this index, 15 in all, are unlocked for the full version regardless of
    /// score.
    /// </summary>
    public const int PaidUnlockMission = 14;

    /// <summary>
    /// Array sizes. DataInit writes row i of each data file into index i, so a file must not have
    /// more rows than these.
    /// </summary>
    public const int MaxPlaneModelNum = 11;
    public const int MaxMissionNum = 50;
    public const int MaxAirportNum = 17;
    /// <summary>
    /// Base of the score encoding: a displayed score of 0 encodes to this value, and higher scores
    /// encode lower.
    /// </summary>
    public const int DefaultScore = 100000;

    /// <summary>
    /// Both base URLs yield to the FLIGHTGAME_SERVER environment variable when it is set. With it
    /// set, the fallback in GameManager.Request switches between identical addresses.
    /// </summary>
    public static string StaticIP => Environment.GetEnvironmentVariable("FLIGHTGAME_SERVER") ?? "http://203.0.113.10:8284/EasyFlight/";
    public static string DynamicIP => Environment.GetEnvironmentVariable("FLIGHTGAME_SERVER") ?? "http://flight-server.example:8284/EasyFlight/";

    public AudioSource SpeakerMusic;
    public AudioSource SpeakerSound;
    /// <summary>
    /// Indexed by SoundType value, so the clip order must match that enum: 25 entries, with index
    /// 24 the star collect sound.
    /// </summary>
    public AudioClip[] SoundClips;

    public float MusicVolume;
    public float SoundVolume;

    public string UserID;
    public string Passwd;
    public string Nickname;
    public int LicenceLevel;
    
    public bool[] PlaneModelUnlock;
    public bool FullVersion;

    public int SelectedMapIdx;
    public int SelectedMission; //For mission flight: Selected stage
    public int[] SelectedAirport; //For free flight: 0-departure airport, 1-arrival airport
    public bool FreeFlight;
    public int CurrentSceneIdx;
    public int Language;
    //Message index
    public int MessageGroup;
    public int MessageIndex;
    public int[] MessageTag;
    public string MessageAdd;
    /// <summary>
    /// Allocated in Start with one slot per mission.
    /// </summary>
    public string[] MessageContent;

    public bool GameCenterOn;

    public List<string> SubViewList;

    public int SelectedPlaneModel;

    /// <summary>
    /// One entry per mission; its per-plane scores are in the encoded max form that DecodeMaxScore
    /// reads.
    /// </summary>
    public user_mission[] UserMission;
    public plane_info[] PlaneInfo;
    public mission_info[] MissionInfo;
    public airport_info[] AirportInfo;
    public weather_setting WeatherSetting;

    /// <summary>
    /// Base URL put in front of every request path. Awake sets it to DynamicIP, and
    /// GameManager.Request swaps it after a failed version check.
    /// </summary>
    public static string IP = null;

    public class user_mission
    {
        /// <summary>
        /// Indexed by plane model, with MaxPlaneModelNum entries allocated in Start.
        /// </summary>
        public int[] score;
        public int[] server_score;
        public bool completed;
        public bool unlock;

        public user_mission()
        {

        }
    }

    public class plane_info
    {
        /// <summary>
        /// DataInit maps pay code 0 to Free and any other value to InApp.
        /// </summary>
        public enum PayType
        {
            Free = 0,
            InApp = 1
        };
        public PayType pay;
        public float mass;
        public float max_engine_power;
        public float lift;
        public float pitchEffectScale;
        public float rollEffectScale;
        public float controlFailSpeed;
        public float camera_distance;
        public float camera_height;
        public float front_camera_z;
        public Vector3 trail_pos;
        public Vector3 fuel_nozzle_pos;
        public Vector3 engine_pos;

        public string name;
        public float length;
        public float height;
        public float wing_span;
        public float speed;
        public int flight_range;
        public int max_payload;
        public bool belly_landing;

        public plane_info()
        {

        }
    }
    
    public class mission_info
    {
        /// <summary>
        /// DataInit maps an unknown day code to Day.
        /// </summary>
        public enum DayType
        {
            Day = 0,
            Night = 1,
            Sunset = 2
        }
        /// <summary>
        /// DataInit maps an unknown type code to Landing.
        /// </summary>
        public enum MissionType
        {
            Tutorial = 0,
            TakeOff = 1,
            Landing = 2,
            TakeOffLanding = 3,
            RegularFlight = 4, //take off & landing & fly
            OnlyFlight = 5 //only fly
        }
        public string name;
        public int airport0;
        public int airport1;
        public string scene_name0; //departure airport
        public string scene_name1; //arrival airport
        public MissionType type;
        public bool takeoff;
        public int time_limit;
        //Weather
        public float wind_speed;
        public float wind_direction;
        public float wind_noise_strength;
        public float wind_noise_delay;
        public DayType day;
        public float light;
        public float rain_strength;
        public float fog_strength;
        
        //Plane
        public float plane_speed;
        public float throttle;
        public bool guide;
        public bool show_guide_line;
        public int star;

        public mission_info()
        {

        }
    }

    public class airport_info
    {
        public string scene_name;
        public string airport_name;
        public string code;
        public string location_name;
        public Vector2 airport_pos;
        public int skybox; //0:grass, 1:ocean

        public airport_info()
        {

        }
    }

    public class weather_setting
    {
        public int cloud;
        public float wind_direction;
        public float wind_velocity;
        public float gust;

        public weather_setting()
        {

        }
    }

    public enum MusicType
    {
        Main = 0,
        Mission_Setup,
        FreeFlight_Setup,
        Mission_Success,
        Mission_Fail
    }

    public enum TRUTH
    {
        FALSE = 0,
        TRUE
    }

    /// <summary>
    /// Only Korean is named here. Value 0, used for English and every other system language, has no
    /// entry.
    /// </summary>
    public enum LANGUAGE
    {
        KOREAN = 1
    }

    public enum FLIGHT_UI
    {
        GUI = 0,
        HUD,
        COUNT
    }

    /// <summary>
    /// Values double as indexes into SoundClips through PlaySound.
    /// </summary>
    enum SoundType
    {
        BACK_BUTTON = 0,
        BUTTON,
        CALIBRATION,
        EXPLOSION,
        INAPP_PURCHASE,
        INAPP_PURCHASE_END,
        MESSAGE_BOX,
        NEXT_BUTTON,
        PAUSE_BUTTON,
        PILOT_MESSAGE,
        SELECT,
        /// <summary>
        /// The altitude callouts start here; PlaySound_feet and GetAltitudeSoundPlayTime index from it.
        /// </summary>
        _3000feet,
        _2000feet,
        _1000feet,
        _500feet,
        _400feet,
        _300feet,
        _200feet,
        _100feet,
        _50feet,
        _40feet,
        _30feet,
        _20feet,
        _10feet,
        STAR_COLLECT
    };
    
    /// <summary>
    /// Same singleton guard as GameManager, but with its own static awake_count. The surviving
    /// instance stores itself in g.gl, points IP at DynamicIP and loads the font.
    /// </summary>
    void Awake()
    {
        if (awake_count > 0)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        awake_count++;
        g.gl = this;

        IP = DynamicIP;

        ChangeFont();
    }

    void Start()
    {
        // Every array is allocated before DataInit fills it; code that reads UserMission,
        // MissionInfo or the others needs Start to have run first.
        PlaneInfo = new plane_info[MaxPlaneModelNum];
        for (int i = 0; i < MaxPlaneModelNum; i++)
        {
            PlaneInfo[i] = new plane_info();
        }

        MissionInfo = new mission_info[MaxMissionNum];
        for (int i = 0; i < MaxMissionNum; i++)
        {
            MissionInfo[i] = new mission_info();
        }

        UserMission = new user_mission[MaxMissionNum];
        for (int i = 0; i < MaxMissionNum; i++)
        {
            UserMission[i] = new user_mission();
            UserMission[i].score = new int[MaxPlaneModelNum];
            UserMission[i].server_score = new int[MaxPlaneModelNum];
        }

        AirportInfo = new airport_info[MaxAirportNum];
        for (int i = 0; i < MaxAirportNum; i++)
        {
            AirportInfo[i] = new airport_info();
        }

        SelectedAirport = new int[2];
        SubViewList = new List<string>();
        WeatherSetting = new weather_setting();
        MessageContent = new string[MaxMissionNum];
        PlaneModelUnlock = new bool[MaxPlaneModelNum];

        DataInit();
    }

    void DataInit()
    {
        //plane
        TextAsset load_text;
        load_text = Resources.Load<TextAsset>("Data/airplane");
        string[] split_text;
        // Splits into rows on newline. The loop stops one short of the last piece, so each file
        // must end with a newline or its final row is not read.
        split_text = Regex.Split(load_text.text, "\n");
        for (int i = 0; i < split_text.Length - 1; i++)
        {
            string[] item_text;
            // Tabs separate columns. Column 0 is skipped, and a plane row needs 28 columns, read
            // in order as val_idx increases.
            item_text = Regex.Split(split_text[i], "\t");

            int val_idx = 1;
            PlaneInfo[i].name = item_text[val_idx++];

            switch (int.Parse(item_text[val_idx++]))
            {
                case 0:
                    PlaneInfo[i].pay = plane_info.PayType.Free;
                    break;
                case 1:
                    PlaneInfo[i].pay = plane_info.PayType.InApp;
                    break;
                default:
                    PlaneInfo[i].pay = plane_info.PayType.InApp;
                    break;
            }
            // Floats are parsed with the invariant culture, so a decimal point reads the same
            // under any device locale.
            PlaneInfo[i].mass = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].max_engine_power = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].lift = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].pitchEffectScale = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].rollEffectScale = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].controlFailSpeed = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);

            PlaneInfo[i].trail_pos = Vector3.zero;
            for (int j = 0; j < 3; j++)
            {
                // The Vector3 indexer maps j 0, 1 and 2 to x, y and z, taken from three
                // consecutive columns.
                PlaneInfo[i].trail_pos[j] = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            }

            PlaneInfo[i].camera_distance = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].camera_height = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);

            PlaneInfo[i].fuel_nozzle_pos = Vector3.zero;
            for (int j = 0; j < 3; j++)
            {
                PlaneInfo[i].fuel_nozzle_pos[j] = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            }

            PlaneInfo[i].engine_pos = Vector3.zero;
            for (int j = 0; j < 3; j++)
            {
                PlaneInfo[i].engine_pos[j] = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            }

            PlaneInfo[i].front_camera_z = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].length = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].height = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].wing_span = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].speed = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            PlaneInfo[i].flight_range = int.Parse(item_text[val_idx++]);
            PlaneInfo[i].max_payload = int.Parse(item_text[val_idx++]);

            // Belly landing is true only for exactly 1. int.Parse accepts a trailing carriage
            // return on this last column when the file has Windows line endings.
            int belly = int.Parse(item_text[val_idx++]);
            PlaneInfo[i].belly_landing = (belly == 1);
        }

        //mission
        load_text = Resources.Load<TextAsset>("Data/mission");
        split_text = Regex.Split(load_text.text, "\n");
        for (int i = 0; i < split_text.Length - 1; i++)
        {
            string[] item_text;
            item_text = Regex.Split(split_text[i], "\t");

            // Mission rows start at column 2 and span 23 columns; the name field is filled later
            // by InitLanguageData.
            int val_idx = 2;
            MissionInfo[i].airport0 = int.Parse(item_text[val_idx++]);
            MissionInfo[i].scene_name0 = item_text[val_idx++];
            MissionInfo[i].airport1 = int.Parse(item_text[val_idx++]);
            MissionInfo[i].scene_name1 = item_text[val_idx++];
            switch (int.Parse(item_text[val_idx++]))
            {
                case 0:
                    MissionInfo[i].type = mission_info.MissionType.Tutorial;
                    break;
                case 1:
                    MissionInfo[i].type = mission_info.MissionType.TakeOff;
                    break;
                case 2:
                    MissionInfo[i].type = mission_info.MissionType.Landing;
                    break;
                case 3:
                    MissionInfo[i].type = mission_info.MissionType.TakeOffLanding;
                    break;
                case 4:
                    MissionInfo[i].type = mission_info.MissionType.RegularFlight;
                    break;
                case 5:
                    MissionInfo[i].type = mission_info.MissionType.OnlyFlight;
                    break;
                default:
                    MissionInfo[i].type = mission_info.MissionType.Landing;
                    break;
            }
            MissionInfo[i].time_limit = int.Parse(item_text[val_idx++]);
            // Column 8 is skipped without being read.
            val_idx++;
            MissionInfo[i].wind_speed = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].wind_direction = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].wind_noise_strength = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].wind_noise_delay = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            switch (int.Parse(item_text[val_idx++]))
            {
                case 0:
                    MissionInfo[i].day = mission_info.DayType.Day;
                    break;
                case 1:
                    MissionInfo[i].day = mission_info.DayType.Night;
                    break;
                case 2:
                    MissionInfo[i].day = mission_info.DayType.Sunset;
                    break;
                default:
                    MissionInfo[i].day = mission_info.DayType.Day;
                    break;
            }
            MissionInfo[i].light = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].rain_strength = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].fog_strength = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].plane_speed = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            MissionInfo[i].throttle = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            // These flags treat any positive value as true, unlike the plane belly flag, which
            // needs exactly 1.
            int idx = int.Parse(item_text[val_idx++]);
            MissionInfo[i].takeoff = (idx > 0);
            idx = int.Parse(item_text[val_idx++]);
            MissionInfo[i].guide = (idx > 0);
            idx = int.Parse(item_text[val_idx++]);
            MissionInfo[i].show_guide_line = (idx > 0);
            MissionInfo[i].star = int.Parse(item_text[val_idx++]);
        }

        //airport
        load_text = Resources.Load<TextAsset>("Data/airport");
        split_text = Regex.Split(load_text.text, "\n");
        for (int i = 0; i < split_text.Length - 1; i++)
        {
            string[] item_text;
            item_text = Regex.Split(split_text[i], "\t");

            // Airport rows use seven columns from 0: scene, name, location, x and y position, code
            // and skybox.
            int val_idx = 0;
            AirportInfo[i].scene_name = item_text[val_idx++];
            AirportInfo[i].airport_name = item_text[val_idx++];
            AirportInfo[i].location_name = item_text[val_idx++];
            for (int j = 0; j < 2; j++)
            {
                // airport_pos is a struct field, so indexing it writes straight into the stored
                // Vector2.
                AirportInfo[i].airport_pos[j] = float.Parse(item_text[val_idx++], CultureInfo.InvariantCulture);
            }
            AirportInfo[i].code = item_text[val_idx++];
            AirportInfo[i].skybox = int.Parse(item_text[val_idx++]);
        }
    }

    public void InitLanguageData()
    {
        // Reads the element named mission_name_ followed by the language number, for example
        // mission_name_1 for Korean, and looks up name_0 to name_49. A missing key gives an empty
        // name.
        Lang lang = new Lang("Language/mission", "mission_name_" + Language);

        for (int i = 0; i < Global.MaxMissionNum; i++)
        {
            MissionInfo[i].name = lang.getString(string.Format("name_{0}", i));
        }
    }

    static int awake_count;
    static Font current_font;

    public static Font GetCurrentFont()
    {
        return current_font;
    }
    /// <summary>
    /// Reads the saved language straight from PlayerPrefs, with the same default as InitGameInfo,
    /// because it is called from Awake.
    /// </summary>
    public static void ChangeFont()
    {
        int language = PlayerPrefs.GetInt("LANGUAGE", GetDefaultLanguage());
        // Korean selects the Korean font resource; every other language gets the other font.
        if (language == (int)LANGUAGE.KOREAN)
        {
            current_font = Resources.Load<Font>("Fonts/NanumGothicBold");
        }
        else
        {
            current_font = Resources.Load<Font>("Fonts/Muro");
        }
    }

    public int GetMissionScore(int mission_idx)
    {
        // Keeps the smallest encoded value across planes. A higher displayed score encodes lower
        // and the mission offset is the same for every plane, so the minimum is the best score.
        // For mission 2, scores of 9000 and 8000 encode to 37015 and 44015, so 37015 is kept and
        // decodes to 9000.
        int score = UserMission[mission_idx].score[0];

        for (int i = 1; i < MaxPlaneModelNum; i++)
        {
            if (UserMission[mission_idx].score[i] < score)
            {
                score = UserMission[mission_idx].score[i];
            }
        }

        score = DecodeMaxScore(score, mission_idx);

        return score;
    }

    /// <summary>
    /// Instantiates the user info panel under parent. Scale is reset to one because SetParent keeps
    /// world scale by default, then the panel is placed at a fixed local offset.
    /// </summary>
    public ImageUserInfo LoadImageUserInfo(Transform parent)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("SubView/Misc/ImageUserInfo")) as GameObject;
        go.transform.SetParent(parent);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(492.0f, 4.0f, 0.0f);
        ImageUserInfo user_info = go.GetComponent<ImageUserInfo>();

        return user_info;
    }

    /// <summary>
    /// Uses the directory stored through GameManager.SetFileDirectory when one is set, otherwise
    /// Unity's persistentDataPath.
    /// </summary>
    public static string GetLocalFilePath()
    {

        string directory = GameManager.file_directory;
        if (directory == null)
        {
            directory = Application.persistentDataPath;
        }

        return directory;
    }

    public float GetLandingSpeed(int model)
    {
        // Converts controlFailSpeed with GameConstants.Unit.Ms2Knot, then adds 25.
        float speed = PlaneInfo[model].controlFailSpeed * GameConstants.Unit.Ms2Knot + 25;
        return speed;
    }


    public float GetPlaneSizeRatio(int model)
    {
        // InverseLerp clamps to 0 to 1: a wing span of 23.2 or less gives 0, 80 or more gives 1,
        // and 51.6 gives 0.5.
        float size_ratio = Mathf.InverseLerp(23.2f, 80.0f, PlaneInfo[model].wing_span);
        return size_ratio;
    }

    public static int EncodeScore(int display_score)
    {
        // For example, a displayed 9000 encodes to 100000 − 63000 = 37000, and 0 encodes to
        // 100000.
        int encoded_score = DefaultScore - display_score * 7;
        return encoded_score;
    }

    public static int DecodeScore(int encoded_score)
    {
        // Integer division truncates toward zero for values that EncodeScore did not produce;
        // 37000 decodes back to 9000.
        int decoded_score = (DefaultScore - encoded_score) / 7;
        return decoded_score;
    }

    public static int EncodeMaxScore(int encoded_score, int stage)
    {
        // Adds an offset of stage × 19 mod 23, which lies between 0 and 22. Mission 2 gives 38 mod
        // 23 = 15, so 37000 becomes 37015.
        int encoded_score2 = encoded_score + (stage * 19 % 23);
        return encoded_score2;
    }

    public static int DecodeMaxScore(int encoded_score2, int stage)
    {
        // Removes the same offset before DecodeScore, so it must get the mission index that was
        // used to encode.
        int encoded_score = encoded_score2 - (stage * 19 % 23);
        int decoded_score = DecodeScore(encoded_score);

        return decoded_score;
    }

    public static int GetDefaultEncodedMaxScore(int stage)
    {
        // The stored form of a zero score for this mission, for example 100015 for mission 2,
        // which decodes to 0.
        int encoded_default_score = EncodeScore(0);
        int encoded_max_score = EncodeMaxScore(encoded_default_score, stage);

        return encoded_max_score;
    }

    /// <summary>
    /// When score_encoded is true, score is in the per-mission encoded form and is decoded with
    /// this mission index first.
    /// </summary>
    public int GetMissionStar(int mission, int score, bool score_encoded = true)
    {
        if (score_encoded)
        {
            score = DecodeMaxScore(score, mission);
        }

        // The three-star threshold depends on the mission's star column: 10000 for 0 or any value
        // outside 1 to 4, dropping by 500 per step to 8000 for 4. Two stars need 500 less.
        int score_2_star = 10000;
        switch (MissionInfo[mission].star)
        {
            case 1:
                score_2_star = 9500;
                break;
            case 2:
                score_2_star = 9000;
                break;
            case 3:
                score_2_star = 8500;
                break;
            case 4:
                score_2_star = 8000;
                break;
        }
        int score_1_star = score_2_star - 500;

        int star = 0;
        // For example, star 2 gives thresholds of 9000 and 8500, so 8700 earns two stars. Any
        // positive score below the two-star threshold earns one, and zero or less earns none.
        if (score >= score_2_star)
        {
            star = 3;
        }
        else if (score >= score_1_star)
        {
            star = 2;
        }
        else if (score > 0)
        {
            star = 1;
        }

        return star;
    }

    public static int GetDefaultLanguage()
    {
        // Compares the name of Unity's SystemLanguage value: Korean gives 1, while English and
        // anything else give 0.
        string language = Application.systemLanguage.ToString();
        int lang = 0;

        if (language.Equals("English"))
        {
            lang = 0;
        }
        else if (language.Equals("Korean"))
        {
            lang = (int)LANGUAGE.KOREAN;
        }
        
        return lang;
    }

    public void PlayMusic(MusicType type, bool fade = true)
    {
        // A near-zero music volume skips everything, so the current track is neither changed nor
        // stopped.
        if (MusicVolume <= float.Epsilon)
        {
            return;
        }

        // While music plays, a fading call kills running tweens on the speaker and fades to
        // silence over 0.5 s. OnPlayMusic then pauses and calls back in, and since the speaker is
        // no longer playing, the second pass takes the branch below and restores the volume.
        if (SpeakerMusic.isPlaying && fade) //for fading effect
        {
            SpeakerMusic.DOKill();
            SpeakerMusic.DOFade(0.0f, 0.5f).SetEase(Ease.Linear).OnComplete(()=>OnPlayMusic(type));
        }
        else
        {
            string clip_name = string.Empty;
            if (SpeakerMusic.clip != null)
            {
                clip_name = SpeakerMusic.clip.name;
            }

            string name_to_play = string.Empty;
            switch(type)
            {
                case MusicType.Main:
                    name_to_play = "main";
                    break;
                case MusicType.Mission_Setup:
                    name_to_play = "mission_setup";
                    break;
                case MusicType.FreeFlight_Setup:
                    name_to_play = "free_flight_setup";
                    break;
                case MusicType.Mission_Success:
                    name_to_play = "mission_success";
                    break;
                case MusicType.Mission_Fail:
                    name_to_play = "mission_fail";
                    break;
                default:
                    name_to_play = "main";
                    break;
            }

            // Nothing happens when the requested clip is already playing; with fade false, that
            // includes a call for the current track.
            if (!clip_name.Equals(name_to_play) || !SpeakerMusic.isPlaying) //not same clip or not playing
            {
                SpeakerMusic.volume = MusicVolume;
                // Success and failure jingles play once; all other tracks loop.
                if (type == MusicType.Mission_Success || type == MusicType.Mission_Fail)
                {
                    SpeakerMusic.loop = false;
                }
                else
                {
                    SpeakerMusic.loop = true;
                }

                // When the same clip is paused, jingles restart from the beginning, while looping
                // tracks resume where PauseMusic or the fade left them.
                if (clip_name.Equals(name_to_play)) //same clip
                {
                    if (type == MusicType.Mission_Success || type == MusicType.Mission_Fail)
                    {
                        SpeakerMusic.Stop();
                        SpeakerMusic.Play();
                    }
                    else
                    {
                        SpeakerMusic.UnPause();
                    }
                }
                else
                {
                    // Loads from Sounds/bgm under Resources; for example, Mission_Setup loads
                    // Sounds/bgm/mission_setup.
                    SpeakerMusic.clip = Resources.Load<AudioClip>(string.Format("Sounds/bgm/{0}", name_to_play));
                    SpeakerMusic.Play();
                }
            }
        }
    }

    void OnPlayMusic(MusicType type)
    {
        SpeakerMusic.Pause();
        this.PlayMusic(type);
    }

    public void PauseMusic()
    {
        // Kills any running fade first, so an earlier OnPlayMusic callback cannot restart music
        // after this pause. The volume stays at 0 until PlayMusic sets it again.
        SpeakerMusic.DOKill();
        SpeakerMusic.DOFade(0.0f, 0.5f).SetEase(Ease.Linear).OnComplete(OnPauseMusic);
    }

    void OnPauseMusic()
    {
        SpeakerMusic.Pause();
    }

    public void PlaySound_high_score()
    {
        if (SoundVolume <= float.Epsilon)
        {
            return;
        }

        // Loaded from the music folder on every call, but played as a one-shot on the sound
        // speaker, scaled by SoundVolume.
        AudioClip clip = Resources.Load<AudioClip>(string.Format("Sounds/bgm/{0}", "hi_score"));
        SpeakerSound.PlayOneShot(clip, SoundVolume);
    }

    void PlaySound(SoundType type)
    {
        int idx = (int)type;
        PlaySound(idx);
    }

    void PlaySound(int idx)
    {
        if (SoundVolume <= float.Epsilon)
        {
            return;
        }

        // PlayOneShot layers over clips already playing on this speaker instead of replacing them;
        // idx must be a valid SoundClips index.
        SpeakerSound.PlayOneShot(SoundClips[idx], SoundVolume);
    }

    public void PlaySound_back_button()
    {
        PlaySound(SoundType.BACK_BUTTON);
    }

    public void PlaySound_button()
    {
        PlaySound(SoundType.BUTTON);
    }

    public void PlaySound_calibration()
    {
        PlaySound(SoundType.CALIBRATION);
    }

    public void PlaySound_explosion()
    {
        PlaySound(SoundType.EXPLOSION);
    }

    public void PlaySound_inapp_purchase()
    {
        PlaySound(SoundType.INAPP_PURCHASE);
    }

    public void PlaySound_inapp_purchase_end()
    {
        PlaySound(SoundType.INAPP_PURCHASE_END);
    }

    public void PlaySound_message_box()
    {
        PlaySound(SoundType.MESSAGE_BOX);
    }

    public void PlaySound_next_button()
    {
        PlaySound(SoundType.NEXT_BUTTON);
    }

    public void PlaySound_pause_button()
    {
        PlaySound(SoundType.PAUSE_BUTTON);
    }

    public void PlaySound_pilot_message()
    {
        PlaySound(SoundType.PILOT_MESSAGE);
    }

    public void PlaySound_select()
    {
        PlaySound(SoundType.SELECT);
    }

    public void PlaySound_star_collect()
    {
        PlaySound(SoundType.STAR_COLLECT);
    }

    /// <summary>
    /// Valid indexes run from 0 (3000 feet) to 12 (10 feet), which map to SoundClips 11 to 23.
    /// </summary>
    public void PlaySound_feet(int altitude_idx)
    {
        // The altitude index is offset from _3000feet, the first altitude callout in SoundClips.
        PlaySound((int)SoundType._3000feet + altitude_idx);
    }

    public float GetAltitudeSoundPlayTime(int altitude_idx)
    {
        // Returns the callout clip's length in seconds, using the same index mapping as
        // PlaySound_feet.
        return SoundClips[(int)SoundType._3000feet + altitude_idx].length;
    }
}
