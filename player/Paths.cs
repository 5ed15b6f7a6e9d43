// The start's flight paths (the host's part, not Unity): the spline missions' prefabs, level data the scenes would hold.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FlightPlayer
{
    public static partial class Game
    {
        /// <summary>Each spline mission's prefab carries its flight path.</summary>
        static readonly (string path, Type[] extra)[] PathPrefabs =
        {
            ("Missions/Spline_Mission0", new[] { typeof(BezierSpline) }),
            ("Missions/Spline_Mission1", new[] { typeof(BezierSpline) }),
            ("Missions/Spline_Mission2", new[] { typeof(BezierSpline) }),
            ("Missions/Spline_Mission17", new[] { typeof(BezierSpline) }),
            ("Missions/Spline_Mission31", new[] { typeof(BezierSpline) }),
            ("Missions/Spline_Mission45", new[] { typeof(BezierSpline) }),
        };

        /// <summary>The routes: a level start (the plane's start, heading along z) and the turn of each
        /// segment in degrees. Tutorials ~10 km at 900 m; Himalaya 20 km at 4000 m (ceiling 5500);
        /// Grand Canyon 20 km at 450 m, under mission 31's 548.64 m limit, within its ±18000 m range.</summary>
        static readonly (string path, Action<GameObject> setup)[] PathSetup =
        {
            ("Missions/Spline_Mission0", go => Route(go, new Vector3(0f, 900f, -5000f), 3400f, 0f, 20f, -20f)),
            ("Missions/Spline_Mission1", go => Route(go, new Vector3(0f, 900f, -5000f), 3400f, 0f, -20f, 20f)),
            ("Missions/Spline_Mission2", go => Route(go, new Vector3(0f, 900f, -5000f), 3400f, 0f, 20f, 10f)),
            ("Missions/Spline_Mission17", go => Route(go, new Vector3(-3000f, 4000f, -10000f), 5000f, 0f, 25f, 25f, -20f)),
            ("Missions/Spline_Mission31", go => Route(go, new Vector3(-3000f, 450f, -10000f), 5000f, 0f, 25f, 25f, -20f)),
            ("Missions/Spline_Mission45", go => Route(go, new Vector3(3000f, 450f, -10000f), 5000f, 0f, -25f, -25f, 20f)),
        };

        /// <summary>Level segments of one length, each a gentle arc: its end along the mean heading, its
        /// handles a third of the length along the headings at its ends.</summary>
        static void Route(GameObject go, Vector3 start, float length, params float[] turns)
        {
            Vector3 Dir(float heading) => Quaternion.Euler(0f, heading, 0f) * Vector3.forward;
            var points = new List<Vector3> { start };
            float heading = 0f;
            foreach (var turn in turns)
            {
                var end = start + Dir(heading + turn * 0.5f) * length;
                points.Add(start + Dir(heading) * length / 3f);
                points.Add(end - Dir(heading + turn) * length / 3f);
                points.Add(end);
                start = end;
                heading += turn;
            }
            go.GetComponent<BezierSpline>().Points = points.ToArray();
        }
    }
}
