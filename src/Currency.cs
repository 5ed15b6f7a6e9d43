using System.Globalization;

public static class Currency
{
    /// <summary>
    /// A score or price as the screens show it, with thousands separators: 1234567 gives "1,234,567".
    /// </summary>
    public static string currency(int value)
    {
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }
}
