// The start's scene and prefab tables (the host's part, not Unity): what each scene that the game loads holds,
// and what a prefab carries beside the script its path names.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace FlightPlayer
{
    public static partial class Game
    {
        public static readonly Assembly Assembly = typeof(Global).Assembly;

        /// <summary>A fresh start: empty engine, the game's statics as at load, the tables, the first scene.</summary>
        public static void Boot(string dataPath)
        {
            Host.Reset(dataPath);
            ResetStatics();
            Host.Scenes.Clear();
            Host.Prefabs.Clear();
            Host.Scenes["Logo"] = Logo;
            Host.Scenes["Title"] = () => Scene(typeof(TitleVC));
            Host.Scenes["Center"] = () => Scene(typeof(CenterVC));
            var extras = PrefabTable.Concat(OnlinePrefabs).Concat(DevicePrefabs).Concat(FlightPrefabs).Concat(PathPrefabs).ToList();
            var setups = PrefabSetup.Concat(OnlineSetup).Concat(DeviceSetup).Concat(FlightSetup).Concat(PathSetup).Concat(InFlightSetup).ToList();
            foreach (var path in extras.Select(e => e.path).Concat(setups.Select(e => e.path)).Distinct(StringComparer.OrdinalIgnoreCase))
                Host.Prefabs[path] = template =>
                {
                    foreach (var t in extras.Where(e => Same(e.path, path)).SelectMany(e => e.extra))
                        if (template.GetComponent(t) == null) template.AddComponent(t);
                    foreach (var (_, setup) in setups.Where(e => Same(e.path, path))) setup(template);
                };
            FlightScenes();
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("scene " + scene.name + (mode == LoadSceneMode.Additive ? " (added)" : ""));
            SceneManager.LoadScene("Logo");
        }

        static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>Statics of the game's scripts back to their values at load, so one process can boot many times.</summary>
        static void ResetStatics()
        {
            foreach (var type in Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                type.TypeInitializer?.Invoke(null, null);
            }
        }

        /// <summary>The first scene: Global with its speakers and sound clips, GameManager, the company logo and the house ads' manager.</summary>
        static void Logo()
        {
            var global = Host.Create("Global", typeof(Global)).GetComponent<Global>();
            global.SoundClips = new AudioClip[26];
            Host.Create("GameManager", typeof(GameManager));
            Host.Create("CompanyLogoView", typeof(CompanyLogoView));
            Host.Create("ADmanager", typeof(WELTAREL.Advertisement.ADmanager));
            Host.Create("EventSystem", typeof(EventSystem));
        }

        static void Scene(params Type[] views)
        {
            // A scene's view is an instance of its prefab: it carries what the prefab table gives that prefab.
            foreach (var v in views) { var go = Host.Create(v.Name, v); Host.Prefabs.FirstOrDefault(p => p.Key.EndsWith("/" + v.Name)).Value?.Invoke(go); }
            Host.Create("EventSystem", typeof(EventSystem));
        }

        /// <summary>The components a prefab carries beside the script its path names.</summary>
        static readonly (string path, Type[] extra)[] PrefabTable =
        {
            ("SubView/Center/CenterVC", new[] { typeof(SetText) }),
            ("SubView/Mission/MissionVC", new[] { typeof(SetText) }),
            ("SubView/Report/ReportVC", new[] { typeof(SetText) }),
            ("SubView/Result/LicenceVC", new[] { typeof(SetText) }),
            ("Subview/Misc/QuitVC", new[] { typeof(SetText) }),
            ("SubView/Option/OptionVC", new[] { typeof(SetText) }),
            ("SubView/WeatherSetting/WeatherSettingVC", new[] { typeof(SetText) }),
            ("SubView/AirportSelection/AirportSelectionVC", new[] { typeof(SetText), typeof(AirportSelectionScroll_0), typeof(AirportSelectionScroll_1) }),
            ("SubView/AirplaneSelection/AirplaneSelectionVC", new[] { typeof(SetText), typeof(PlaneRotate) }),
            ("SubView/Center/ImageCredits", new[] { typeof(Credits) }),
            ("SubView/Ranking/RankingVC", new[] { typeof(SetText) }),
            ("SubView/Store/StoreVC", new[] { typeof(SetText) }),
            ("SubView/Result/MissionClearVC", new[] { typeof(SetText), typeof(ResultVC) }),
            ("SubView/Result/MissionFailVC", new[] { typeof(SetText), typeof(ResultVC) }),
            ("SubView/Result/FreeFlightClearVC", new[] { typeof(SetText), typeof(ResultVC) }),
            ("SubView/MessageBox/AlarmBoxVC", new[] { typeof(MessageMgr), typeof(SetText) }),
            ("SubView/MessageBox/ConfirmBoxVC", new[] { typeof(MessageMgr), typeof(SetText) }),
        };

        /// <summary>Set-up of a prefab beyond its components: values its scripts serialize.</summary>
        static readonly (string path, Action<GameObject> setup)[] PrefabSetup =
        {
            ("SubView/Center/CenterVC", go => go.GetComponent<CenterVC>().objButtons = new GameObject[7]),
            ("SubView/Center/ImageCredits", go => go.GetComponent<RectTransform>().sizeDelta = new Vector2(1280, 720)),
            ("SubView/Mission/MissionVC", go => go.GetComponent<MissionVC>().prefab_scroll_list = Page("SubView/Mission/MissionPage")),
            ("SubView/AirportSelection/AirportSelectionVC", Airports),
            ("SubView/WeatherSetting/WeatherSettingVC", Weather),
            ("SubView/Option/OptionVC", Options),
            ("SubView/Result/MissionClearVC", go => Result(go, true)),
            ("SubView/Result/MissionFailVC", go => Result(go, false)),
            ("SubView/Result/FreeFlightClearVC", go => Result(go, true)),
            ("SubView/MessageBox/AlarmBoxVC", AlarmBox),
        };

        /// <summary>The alarm box: its OK button closes it.</summary>
        static void AlarmBox(GameObject go)
        {
            var box = go.GetComponent<MessageMgr>();
            box.buttonOk = go.transform.Find("buttonOk").gameObject.AddComponent<UnityEngine.UI.Button>();
            box.buttonOk.onClick.AddListener(box.closeMessage);
        }

        /// <summary>A list page prefab: a blank page whose first children are the buttons item_0..item_5 the view names.</summary>
        static GameObject Page(string path)
        {
            var page = Resources.Load<GameObject>(path);
            for (int i = 0; i < 6; i++) page.transform.Find("item_" + i);
            return page;
        }

        /// <summary>The airport pickers beside their view: wired to it and to each other, each scrolling its own layer of pages.</summary>
        static void Airports(GameObject go)
        {
            var (view, s0, s1) = (go.GetComponent<AirportSelectionVC>(), go.GetComponent<AirportSelectionScroll_0>(), go.GetComponent<AirportSelectionScroll_1>());
            (s0.cs_airport_selection, s0.cs_scroll_1, s0.scrolling_layer, s0.prefab_scroll_list) = (view, s1, (RectTransform)go.transform.Find("ScrollLayer_0"), Page("SubView/AirportSelection/AirportPage"));
            (s1.cs_airport_selection, s1.cs_scroll_0, s1.scrolling_layer, s1.prefab_scroll_list) = (view, s0, (RectTransform)go.transform.Find("ScrollLayer_1"), s0.prefab_scroll_list);
        }

        /// <summary>Weather: sliders for cloud (0-5), wind velocity and gust (0-20) that update the view; the wind joystick seen by the view's camera.</summary>
        static void Weather(GameObject go)
        {
            var view = go.GetComponent<WeatherSettingVC>();
            view.slide_cloud = Slider(go, "slide_cloud", 5, view, nameof(WeatherChanged));
            view.slider_wind = Slider(go, "slider_wind", 20, view, nameof(WeatherChanged));
            view.slider_gust = Slider(go, "slider_gust", 20, view, nameof(WeatherChanged));
            view.joystick_wind = go.transform.Find("joystick_wind").gameObject.AddComponent<UnityStandardAssets.CrossPlatformInput.WeatherSettingJoystick>();
            var camera = view.joystick_wind._camera = go.transform.Find("UICamera").GetComponent<Camera>();
            (camera.orthographic, camera.orthographicSize, camera.transform.localPosition) = (true, 360, new Vector3(0, 0, -100));
        }

        /// <summary>Options: the volume sliders call their handlers on a change.</summary>
        static void Options(GameObject go)
        {
            var view = go.GetComponent<OptionVC>();
            view.sliderMusic = Slider(go, "sliderMusic", 1, view, nameof(MusicChanged));
            view.sliderSound = Slider(go, "sliderSound", 1, view, nameof(SoundChanged));
        }

        /// <summary>A slider with its range whose change calls a relay bound to the view (so a clone of the view calls its own).</summary>
        static UnityEngine.UI.Slider Slider(GameObject go, string name, float max, Component view, string relay)
        {
            var slider = go.transform.Find(name).GetComponent<UnityEngine.UI.Slider>();
            (slider.maxValue, slider.wholeNumbers) = (max, max > 1);
            slider.onValueChanged.AddListener((UnityEngine.Events.UnityAction<float>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<float>), view, typeof(Game).GetMethod(relay, BindingFlags.NonPublic | BindingFlags.Static)));
            return slider;
        }
        static void WeatherChanged(WeatherSettingVC view, float value) => view.UpdateView();
        static void MusicChanged(OptionVC view, float value) => view.OnMusicValueChanged();
        static void SoundChanged(OptionVC view, float value) => view.OnSoundValueChanged();

        /// <summary>A result view: its replay label sits on the replay button, and it knows whether it is a success.</summary>
        static void Result(GameObject go, bool success)
        {
            var result = go.GetComponent<ResultVC>();
            var button = new GameObject("ButtonReplay");
            button.transform.SetParent(go.transform, false);
            result.textReplay = new GameObject("textReplay", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            result.textReplay.transform.SetParent(button.transform, false);
            typeof(ResultVC).GetField("success", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(result, success);
        }
    }
}
