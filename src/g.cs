/*
 * Static fields giving global access to shared managers, scene objects and settings. No field here
 * is set apart from gl, which starts as null, so readers should expect null until a value is
 * assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using FlightSimulator;
using FlightSimulator.Aeroplane;



public class g
{
    public static Global gl = null;


    // This offers easy access to the GameManager
    public static GameManager game_mgr;

    public static FlightManager flight_mgr;

    public static AeroplaneController plane_controller;

    public static BezierSpline spline;
    public static WaypointManager waypoint_mgr;
    public static FlightInfo flight_info;

    public static Transform tr_runway_takeoff;
    public static Transform tr_runway_landing;
    public static Transform tr_runway_landing1;

    public static GameCenterMgr gameCenterMgr;

    /// <summary>
    /// CompanyLogoView.Start writes this before it changes the resolution, so it holds the native
    /// screen size.
    /// </summary>
    public static Vector2 original_screen_size;

    public static WELTAREL.Advertisement.ADmanager ad_mgr;

    public static ScoreListScroll score_list_scroll;
  
}
