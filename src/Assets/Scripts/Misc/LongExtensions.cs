/*
 * Lets a long be formatted with thousands separators through UtilString.
 */
namespace ExtensionMethods
{
    public static class LongExtensions
    {
        public static string GetComma(this long value)
        {
            return UtilString.GetComma(value);
        }
    }
}
