// The start's prefab table for the special missions, weather and two-airport flights (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] SpecialPrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] SpecialSetup = { };
    }
}
