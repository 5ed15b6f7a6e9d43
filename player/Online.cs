// The start's prefab table for the screens that talk to the server (ranking, score upload, more games) (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] OnlinePrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] OnlineSetup = { };
    }
}
