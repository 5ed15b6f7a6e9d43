// The start's flight scenes (the host's part, not Unity): the FlightSimulator scene and each airport scene.
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        static void FlightScenes()
        {
        }
    }
}
