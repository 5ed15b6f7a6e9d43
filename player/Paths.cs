// The start's flight paths (the host's part, not Unity): the spline missions' prefabs, level data the scenes would hold.
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] PathPrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] PathSetup = { };
    }
}
