namespace FlightSimulator.Aeroplane.DataStructures
{
    /// <summary>
    /// The unit conversions of GameConstants.Unit under MissionManger's names.
    /// </summary>
    public static class Constants
    {
        public const float MPS_TO_KNOTS = GameConstants.Unit.Ms2Knot;
        public const float METER_TO_FEET = GameConstants.Unit.Meter2Feet;
    }
}
