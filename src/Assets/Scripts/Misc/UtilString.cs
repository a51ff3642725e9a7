/*
 * Formats with comma separators in invariant culture: 1234567 gives "1,234,567".
 */
using System.Globalization;

public static class UtilString
{
    public static string GetComma(long value)
    {
        return value.ToString("#,##0", CultureInfo.InvariantCulture);
    }
}
