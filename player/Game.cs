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
            foreach (var (path, extra) in PrefabTable.Concat(OnlinePrefabs).Concat(DevicePrefabs).Concat(FlightPrefabs))
                Host.Prefabs[path] = template =>
                {
                    foreach (var t in extra) template.AddComponent(t);
                    foreach (var (setupPath, setup) in PrefabSetup.Concat(OnlineSetup).Concat(DeviceSetup).Concat(FlightSetup)) if (setupPath == path) setup(template);
                };
            FlightScenes();
            SceneManager.sceneLoaded += (scene, mode) => Debug.Log("scene " + scene.name + (mode == LoadSceneMode.Additive ? " (added)" : ""));
            SceneManager.LoadScene("Logo");
        }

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

        /// <summary>The first scene: Global with its speakers and sound clips, GameManager and the company logo.</summary>
        static void Logo()
        {
            var global = Host.Create("Global", typeof(Global)).GetComponent<Global>();
            global.SoundClips = new AudioClip[26];
            Host.Create("GameManager", typeof(GameManager));
            Host.Create("CompanyLogoView", typeof(CompanyLogoView));
            Host.Create("EventSystem", typeof(EventSystem));
        }

        static void Scene(params Type[] views)
        {
            foreach (var v in views) Host.Create(v.Name, v, typeof(SetText));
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
            ("SubView/AirportSelection/AirportSelectionVC", new[] { typeof(SetText) }),
            ("SubView/AirplaneSelection/AirplaneSelectionVC", new[] { typeof(SetText) }),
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
            ("SubView/Result/MissionClearVC", go => Result(go, true)),
            ("SubView/Result/MissionFailVC", go => Result(go, false)),
            ("SubView/Result/FreeFlightClearVC", go => Result(go, true)),
        };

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
