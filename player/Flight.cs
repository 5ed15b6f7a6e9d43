// The start's flight scenes (the host's part, not Unity): the FlightSimulator scene, each airport scene, and the flight's prefabs.
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] FlightPrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] FlightSetup = { };

        static void FlightScenes()
        {
        }
    }
}
