// The start's prefab table for the in-flight screens (tutorials, pause, replay, results) (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] InFlightPrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] InFlightSetup = { };
    }
}
