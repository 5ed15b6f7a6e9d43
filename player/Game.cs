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
    public static class Game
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
            Prefabs();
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
            foreach (var v in views) Host.Create(v.Name, v);
            Host.Create("EventSystem", typeof(EventSystem));
        }

        static void Prefabs()
        {
        }
    }
}
