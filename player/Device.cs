// The start's prefab table for the screens that talk to the device (store, photo) (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Type[] extra)[] DevicePrefabs = { };
        static readonly (string path, Action<GameObject> setup)[] DeviceSetup = { };
    }
}
