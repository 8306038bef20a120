/*
 * Both overloads return the given text unchanged and ignore any extra arguments.
 */
namespace libSmartCard;

internal class Locale
{
    internal static string GetText(string v)
    {
        return v;
    }

    internal static string GetText(string v, int length, int blockSizeByte)
    {
        return v;
    }
}
