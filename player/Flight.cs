// The start's flight scenes (the host's part, not Unity): the FlightSimulator scene, each airport scene, and the flight's prefabs.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FlightSimulator;
using FlightSimulator.Aeroplane;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FlightPlayer
{
    public static partial class Game
    {
        const int AirplaneLayer = 8;    // the plane's parts: the height rays (layer mask 1) pass them by

        static string[][] Rows(string table) =>
            Resources.Load<TextAsset>("Data/" + table).text.Split('\n').Where(l => l.Trim().Length > 0).Select(l => l.Trim().Split('\t')).ToArray();

        static readonly (string path, Type[] extra)[] FlightPrefabs =
            Rows("airplane").Select(r => ("Airplane/" + r[1], new[] { typeof(AeroplaneAnimator), typeof(AeroplaneControlSurfaceAnimator) })).Concat(new[]
            {
                ("FlightSimulator/UI/ImageGuide", new[] { typeof(MissionGuide) }),
                ("FlightSimulator/UI/ImageHighlight", new[] { typeof(Image) }),
                ("FlightSimulator/UI/ScoreListUnit", new[] { typeof(Text) }),
                ("FlightSimulator/WaypointUnit", new[] { typeof(BoxCollider) }),
                ("FlightSimulator/WaypointIndicator", new[] { typeof(BoxCollider) }),
                ("Particle/Weather/Rain", new[] { typeof(ParticleSystem), typeof(RainParticle) }),
                ("Particle/Explosion/Explosion", new[] { typeof(ParticleSystem) }),
                ("Particle/EngineFire/EngineFire", new[] { typeof(ParticleSystem), typeof(EngineFireParticle) }),
                ("Particle/BellyLanding/BellyLanding", new[] { typeof(ParticleSystem), typeof(BellyLandingParticle) }),
                ("Particle/Smoke/Smoke", new[] { typeof(ParticleSystem) }),
            }).ToArray();

        static readonly (string path, Action<GameObject> setup)[] FlightSetup =
            Rows("airplane").Select(r => ("Airplane/" + r[1], (Action<GameObject>)PlaneModel)).Concat(new (string, Action<GameObject>)[]
            {
                ("FlightSimulator/UI/ScoreListUnit", go => go.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 20)),
                // a gate: a thin trigger, 80 m square
                ("FlightSimulator/WaypointUnit", go => { go.tag = "Waypoint"; Box(go, Vector3.zero, new Vector3(80, 80, 1), true); }),
                // the marker on the next gate: a wide trigger wall a few metres past it, met only by a plane that missed the gate
                ("FlightSimulator/WaypointIndicator", go => Box(go, new Vector3(0, 0, 8), new Vector3(1000, 1000, 1), true)),
            }).ToArray();

        static void FlightScenes()
        {
            foreach (var row in Rows("airport")) Host.Scenes[row[0]] = row[6] == "1" ? SeaAirport : Airport;
            Host.Scenes["Himalaya"] = Host.Scenes["GrandCanyon"] = Ground;
            Host.Scenes["FlightSimulator"] = FlightSimulator;
        }

        /// <summary>Ground: a wide box on Default whose top is half a metre below the runway.</summary>
        static void Ground() => Box(Host.Create("Ground"), new Vector3(0, -50.5f, 0), new Vector3(80000, 100, 80000), false);

        /// <summary>An airport: a 3400 m runway along +z (tag "1", top at y 0), the RunwayBox trigger volume above it,
        /// the take-off point at its south end facing north, the landing point 300 m in from its north end facing south.</summary>
        static void Airport()
        {
            Ground();
            var runway = Host.Create("Runway");
            runway.tag = "1";
            Box(runway, new Vector3(0, -1, 1400), new Vector3(60, 2, 3400), false);
            Box(Host.Create("RunwayBox", typeof(RunwayBox)), new Vector3(0, 20, 1400), new Vector3(120, 42, 3500), true);
            Host.Create("RunwayTakeoffPoint", typeof(RunwayTakeoffPoint));
            var landing = Host.Create("RunwayLandingPoint", typeof(RunwayLandingPoint));
            landing.transform.position = new Vector3(0, 0, 2800);
            landing.transform.rotation = Quaternion.Euler(0, 180, 0);
            // the second landing point (a re-routed landing): the south end, landing north
            Host.Create("RunwayLandingPoint1", typeof(RunwayLandingPoint)).GetComponent<RunwayLandingPoint>().index = 1;
            Host.Create("TerrainPosition", typeof(TerrainPosition));
        }

        /// <summary>An airport by the sea (skybox 1, the ocean): the sea, tagged "Water" on Default, 5 cm above the ground
        /// from 200 m short of the runway's south end, under the approach to the take-off point (mission 24 dumps its fuel there).</summary>
        static void SeaAirport()
        {
            Airport();
            var sea = Host.Create("Sea");
            sea.tag = "Water";
            Box(sea, new Vector3(0, -0.95f, -20250), new Vector3(80000, 1, 39500), false);
        }

        static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
        {
            var box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        static GameObject Part(Transform parent, string name, Vector3 position, params Type[] types)
        {
            var go = new GameObject(name, types) { layer = parent.gameObject.layer };
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            return go;
        }

        static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>A plane model "Airplane/name", sized from its row in Data/airplane: three gear legs (front, left, right main)
        /// with a wheel whose bottom is below the gear box AeroplaneAnimator adds (-2.32), a wheel trigger at each wheel's bottom,
        /// the fuselage (BodyCapsule) and the control surfaces.</summary>
        static void PlaneModel(GameObject model)
        {
            var row = Rows("airplane").First(r => r[1] == model.name);
            float length = float.Parse(row[21], CultureInfo.InvariantCulture), span = float.Parse(row[23], CultureInfo.InvariantCulture);
            float wheelY = -(2.3f + 0.03f * length), radius = 0.5f;
            model.layer = AirplaneLayer;
            var gear = model.GetComponent<AeroplaneAnimator>();
            gear.LandingGearTr = new Transform[3];
            gear.LandingGearAni = new Animation[3];
            var legs = new[] { new Vector3(0, 0, 0.35f * length), new Vector3(-0.1f * span, 0, -0.02f * length), new Vector3(0.1f * span, 0, -0.02f * length) };
            for (int i = 0; i < 3; i++)
            {
                var leg = Part(model.transform, "LandingGear" + i, legs[i], typeof(Animation));
                gear.LandingGearTr[i] = leg.transform;
                gear.LandingGearAni[i] = leg.GetComponent<Animation>();
                Part(leg.transform, "Wheel", new Vector3(0, wheelY, 0), typeof(WheelCollider)).GetComponent<WheelCollider>().radius = radius;
                var trigger = Part(leg.transform, "WheelTrigger", new Vector3(0, wheelY - radius + 0.1f, 0), typeof(WheelTrigger));
                trigger.GetComponent<WheelTrigger>().type = (WheelTrigger.Type)i;
                Box(trigger, Vector3.zero, new Vector3(0.5f, 0.4f, 0.5f), true);
            }
            gear.FrontLandingGearMesh = Part(gear.LandingGearTr[0], "Mesh", Vector3.zero).transform;
            gear.LeftBackLandingGearMesh = Part(gear.LandingGearTr[1], "Mesh", Vector3.zero).transform;
            gear.RightBackLandingGearMesh = Part(gear.LandingGearTr[2], "Mesh", Vector3.zero).transform;
            var body = Part(model.transform, "BodyCapsule", new Vector3(0, 0, 0.05f * length), typeof(CapsuleCollider)).GetComponent<CapsuleCollider>();
            body.radius = 1.2f;
            body.height = 0.8f * length;
            body.direction = 2;
            var surfaces = model.GetComponent<AeroplaneControlSurfaceAnimator>();
            surfaces.controlSurfaces = Enumerable.Range(0, 4).Select(i => new AeroplaneControlSurfaceAnimator.ControlSurface
            {
                type = (AeroplaneControlSurfaceAnimator.ControlSurface.Type)i,
                ani = Part(model.transform, ((AeroplaneControlSurfaceAnimator.ControlSurface.Type)i).ToString(), Vector3.zero, typeof(Animation)).GetComponent<Animation>(),
            }).ToArray();
        }

        /// <summary>The flight objects, in Awake order: the plane (g.plane_controller, read by the gate marker's Awake), camera,
        /// weather, gates and the path line, instruments, the FlightManager, the recorder.</summary>
        static void FlightSimulator()
        {
            var plane = Host.Create("Aeroplane", typeof(Rigidbody), typeof(AeroplaneController), typeof(AeroplaneAudio),
                typeof(AeroplaneUserControl2Axis), typeof(AeroplaneManager));
            plane.layer = AirplaneLayer;
            plane.tag = "Player";
            var controller = plane.GetComponent<AeroplaneController>();
            var manager = plane.GetComponent<AeroplaneManager>();
            var trails = Part(plane.transform, "Trails", Vector3.zero);
            manager.trails = new[] { Part(trails.transform, "TrailL", Vector3.zero, typeof(TrailRenderer)).transform, Part(trails.transform, "TrailR", Vector3.zero, typeof(TrailRenderer)).transform };

            var cameraGo = Host.Create("Main Camera", typeof(Camera), typeof(Skybox), typeof(CameraManager));
            cameraGo.tag = "MainCamera";
            var camera = cameraGo.GetComponent<CameraManager>();
            Set(camera, "target", plane.transform);
            manager.camera_mgr = camera;

            var weather = Host.Create("WeatherManager", typeof(WeatherManager)).GetComponent<WeatherManager>();
            weather.plane_controller = controller;

            var waypoints = Host.Create("WaypointManager", typeof(WaypointManager), typeof(DrawSplinePath)).GetComponent<WaypointManager>();
            waypoints.frequency = 1;
            waypoints.items = Resources.Load<Transform>("FlightSimulator/WaypointUnit");
            // the path line in the scene, beside the map's line that the waypoint manager carries
            Host.Create("MissionLine3D", typeof(DrawSplinePath)).GetComponent<DrawSplinePath>().type = DrawSplinePath.Type._3D_1L;

            var info3d = Host.Create("FlightInfo3D", typeof(FlightInfo3D)).GetComponent<FlightInfo3D>();
            info3d.aeroplane = controller;
            info3d.weather_manger = weather;

            var info = FlightInfo(Host.Create("FlightInfo", typeof(FlightInfo)), plane, camera, weather, info3d.gameObject);
            var flight = info.flight_mgr = Host.Create("FlightManager", typeof(FlightManager)).GetComponent<FlightManager>();
            flight.plane_tr = plane.transform;
            flight.camera_mgr = camera;
            flight.flight_info = info;
            flight.waypoint_mgr = waypoints;
            flight.directional_light = new Light[2];

            var record = Host.Create("RecordGameplay", typeof(RecordGameplay)).GetComponent<RecordGameplay>();
            record.aeroplane = plane;
            record.flight_mgr = flight;
            record.flight_info = info;
            Host.Create("EventSystem", typeof(EventSystem));
        }

        /// <summary>The instruments: the controls with their handlers wired, a display for each UI type (GUI, HUD),
        /// the map with the plane's marker, the score list with its scroll; the rest is filled blank.</summary>
        static FlightInfo FlightInfo(GameObject go, GameObject plane, CameraManager camera, WeatherManager weather, GameObject info3d)
        {
            var info = go.GetComponent<FlightInfo>();
            info.aeroplane = plane.GetComponent<AeroplaneController>();
            info.user_control = plane.GetComponent<AeroplaneUserControl2Axis>();
            info.plane_audio = plane.GetComponent<AeroplaneAudio>();
            info.weather_manager = weather;
            info.flight_info_3d = info3d;
            info.camera_mgr = camera;
            Slider Control(string name, Action handler)
            {
                var slider = Part(go.transform, name, Vector3.zero, typeof(Slider)).GetComponent<Slider>();
                slider.onValueChanged.AddListener(v => handler());
                return slider;
            }
            info.sliderThrottle = Control("SliderThrottle", info.OnThrottleChanged);
            info.sliderFlaps = Control("SliderFlaps", info.OnFlapChanged);
            info.sliderBrake = Control("SliderBrake", info.OnBrakeChanged);
            info.objGUI = Part(go.transform, "GUI", Vector3.zero);
            info.objHUD = Part(go.transform, "HUD", Vector3.zero);
            info.flightDisplays = new[] { Display(info.objGUI, plane, FlightDisplay.UItype._GUI, 8, 8), Display(info.objHUD, plane, FlightDisplay.UItype._HUD, 6, 7) };
            info.rectTrLandingGearUpDown = new RectTransform[2];
            info.rectTrIndicateDirection = new RectTransform[2];
            info.spriteCameraChange = new Sprite[2];
            info.spriteShowScoreListBtn = new Sprite[2];
            info.textNavCircleDistance = new Text[3];
            // cautions and the pause panel start hidden, each with its labels
            GameObject Panel(string name, params string[] texts)
            {
                var panel = Part(go.transform, name, Vector3.zero);
                foreach (var text in texts) Set(info, text, Part(panel.transform, text, Vector3.zero, typeof(Text)).GetComponent<Text>());
                panel.SetActive(false);
                return panel;
            }
            info.LandingGearCaution = Panel("LandingGearCaution", "textLandingGearCaution");
            info.FailureCaution = Panel("FailureCaution", "textFailureCaution");
            info.StallCaution = Panel("StallCaution", "textStallCaution");
            info.VerticalSpeedCaution = Panel("VerticalSpeedCaution", "textVerticalSpeedCaution");
            info.panelPause = Panel("PanelPause", "textCalibration", "textRetry", "textQuit");
            // the map with the plane's marker
            info.panelMap = Part(go.transform, "PanelMap", Vector3.zero, typeof(MapManager));
            info.panelMap.GetComponent<MapManager>().rectTrPlane = Part(info.panelMap.transform, "ImagePlane", Vector3.zero).GetComponent<RectTransform>();

            info.rectTrScoreList = Part(go.transform, "ScoreList", Vector3.zero).GetComponent<RectTransform>();
            var scroll = Host.Create("ScrollRectScore", typeof(ScoreListScroll));
            scroll.transform.SetParent(info.rectTrScoreList, false);
            scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(240, 100);
            scroll.GetComponent<ScoreListScroll>().prefabScoreText = Resources.Load<GameObject>("FlightSimulator/UI/ScoreListUnit");
            return info;
        }

        /// <summary>A flight display: three line groups on the speed and altitude tapes (and the HUD's heading tape), each with its labels.</summary>
        static FlightDisplay Display(GameObject parent, GameObject plane, FlightDisplay.UItype type, int speedLabels, int altitudeLabels)
        {
            var go = Host.Create("FlightDisplay" + type, typeof(FlightDisplay));
            go.transform.SetParent(parent.transform, false);
            var display = go.GetComponent<FlightDisplay>();
            Set(display, "ui_type", type);
            display.aeroplane = plane.GetComponent<AeroplaneController>();
            display.rectTrSpeedLines = new RectTransform[3];
            display.textSmallSpeed = new Text[3 * speedLabels];
            display.rectTrAltitudeLines = new RectTransform[3];
            display.textSmallAltitude = new Text[3 * altitudeLabels];
            if (type == FlightDisplay.UItype._HUD)
            {
                display.rectTrDirectionLines = new RectTransform[3];
                display.textDirection = new Text[21];
            }
            return display;
        }
    }
}
