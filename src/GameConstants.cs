/// <summary>
/// Shared game constants with no state of their own. It holds enums for spline walking, Bezier
/// control-point modes and airports, and static classes of string and integer constants for the
/// scene index, resource folders, place names, view paths, airport, mission and aircraft indices,
/// and unit conversion factors. Because these are const, their values are copied into calling code
/// when that code is compiled.
/// </summary>
public enum SplineWalkerMode {
	Once,
	Loop,
	PingPong
}

public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}

/// <summary>
/// Rows of Data/airport. Only Incheon and Sydney have a row there; the others take values past
/// Global.MaxAirportNum, so no row matches them and they keep zero offsets in TerrainPosition.
/// </summary>
public enum Airport {
	INCHEON = 4,
	SYDNEY = 15,
	PYEONGTAEK = Global.MaxAirportNum,
	/// <summary>
	/// Members after PYEONGTAEK count up by one, so BANDARAYA is Global.MaxAirportNum + 1 and
	/// HONGKONG is Global.MaxAirportNum + 9.
	/// </summary>
	BANDARAYA,
	CHANO,
	FAILLEFER,
	JAGWADONG,
	SINDEKALIJE,
	EMPTY_SPACE,
	CARDIFF,
	HAMPTON,
	HONGKONG
}

/// <summary>
/// Values of Global.CurrentSceneIdx: the mission's first scene is 0.
/// </summary>
public static class SceneIndex {
	public const int MissionStage = 0;
}

/// <summary>
/// Resource folders under Resources.
/// </summary>
public static class GlobalConstants {
	public const string PREFAB_PARTICLE = "Particle/";
	public const string PREFAB_SUBVIEW = "SubView/";
}

public static class GameConstants {
	// string
	public const string Himalaya = "Himalaya";
	public const string GrandCanyon = "GrandCanyon";
	public const string Lukla = "Lukla";

	// UI path
	public const string CenterVC = "SubView/Center/CenterVC";
	/// <summary>
	/// Each view path, like CenterVC above, starts with the same SubView/ folder as
	/// GlobalConstants.PREFAB_SUBVIEW.
	/// </summary>
	public const string MissionVC = "SubView/Mission/MissionVC";
	public const string StoreVC = "SubView/Store/StoreVC";
	public const string AirportSelectionVC = "SubView/AirportSelection/AirportSelectionVC";
	public const string AirplaneSelectionVC = "SubView/AirplaneSelection/AirplaneSelectionVC";
	public const string OptionVC = "SubView/Option/OptionVC";
	public const string ReportVC = "SubView/Report/ReportVC";
	public const string WeatherSettingVC = "SubView/WeatherSetting/WeatherSettingVC";
	public const string RankingVC = "SubView/Ranking/RankingVC";
	public const string ResultVC = "SubView/Result/ResultVC";
	public const string PhotoVC = "SubView/Misc/PhotoVC";

	/// <summary>
	/// Plain int indices, kept apart from the Airport enum, whose members have different values.
	/// </summary>
	public static class AirportIndex {
		public const int Bern = 2;
		public const int Lukla = 8;
		public const int Saba = 12;
	}

	public static class Mission {
		/// <summary>
		/// Only some mission indices are named here; numbers between them, such as 6 to 9 or 11 to
		/// 13, have no constant.
		/// </summary>
		public const int TutorialFlight1 = 0;
		public const int TutorialFlight2 = 1;
		public const int TutorialFlight3 = 2;
		public const int Takeoff1 = 3;
		public const int Takeoff2 = 4;
		public const int BasicLanding1 = 5;
		public const int IntermediateLanding3 = 10;
		public const int BasicTOL = 14;
		public const int RegularFlight1 = 15;
		public const int AlpineFlight1 = 17;
		public const int PrecisionLanding1 = 18;
		public const int AileronProblem = 19;
		public const int ObstacleOnRunway = 21;
		public const int RegularFlight2 = 23;
		public const int EmergencyPatient = 24;
		public const int Turbulence1 = 25;
		public const int LowFuel = 26;
		public const int AlpineLanding = 27;
		public const int LandingAtCenter1 = 28;
		public const int EngineTrouble1 = 29;
		public const int PrecisionLanding2 = 30;
		public const int BombInPlane = 31;
		public const int OnScheduleLanding1 = 32;
		public const int ShortestLanding = 33;
		public const int RegularFlight3 = 34;
		public const int Turbulence2 = 35;
		public const int LandingAtCenter2 = 36;
		public const int RegularFlight4 = 38;
		public const int EngineTrouble2 = 39;
		public const int OnScheduleLanding2 = 40;
		public const int LandingGearTrouble = 41;
		public const int RegularFlight5 = 42;
		public const int Turbulence3 = 43;
		public const int OnScheduleLanding3 = 44;
		public const int RegularFlight6 = 46;
		public const int LandingAtCenter3 = 47;
		public const int ReLandingCuzOfGust = 49;
	}

	public static class PlaneModel {
		/// <summary>
		/// Named models start at 3; indices 0 to 2 have no constant here.
		/// </summary>
		public const int B737_7 = 3;
		public const int B747_8I = 4;
		public const int B787_9 = 5;
		public const int A320neo = 6;
		public const int A330_800 = 7;
		public const int A340_200 = 8;
		public const int A380_800 = 9;
		public const int CS100 = 10;
	}

	public static class Unit {
		/// <summary>
		/// Multiply metres per second by this to get knots, so 100 m/s × 1.943844 ≈ 194.4 kt.
		/// </summary>
		public const float Ms2Knot = 1.943844f;
		/// <summary>
		/// For example, 1000 m × 3.28084 ≈ 3281 ft.
		/// </summary>
		public const float Meter2Feet = 3.28084f;
		/// <summary>
		/// One nautical mile is 1852 m, so 3704 m × Meter2NM = 2 NM.
		/// </summary>
		public const float Meter2NM = 1.0f / 1852.0f;
		public const float Ms2MPH = 2.23694f;
		/// <summary>
		/// Multiply pounds by this to get kilograms, so 1000 lb × 0.453592 ≈ 453.6 kg.
		/// </summary>
		public const float lbs2kg = 0.453592f;
	}
}
