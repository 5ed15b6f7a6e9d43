// The start's prefab table for the in-flight screens (tutorials, pause, replay, results) (the host's part, not Unity).
using System;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static readonly (string path, Action<GameObject> setup)[] InFlightSetup =
        {
            // the guide's two speakers: captain, control tower
            ("FlightSimulator/UI/ImageGuide", go => go.GetComponent<MissionGuide>().spriteIcons = new Sprite[2]),
        };
    }
}
