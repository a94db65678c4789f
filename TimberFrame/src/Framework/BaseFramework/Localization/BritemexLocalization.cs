/*
 * Holds one shared TeklaLocalization set by LoadFile; GetText translates through it, or returns
 * the text unchanged until LoadFile has been called.
 */
namespace TimberFrame.Framework.BaseFramework.Localization;

public static class BritemexLocalization
{
    private static TeklaLocalization _teklaLocalization;

    public static void LoadFile(string fileName)
    {
        _teklaLocalization = new TeklaLocalization(fileName);
    }

    public static string GetText(string text)
    {
        if (_teklaLocalization == null)
            return text;

        return _teklaLocalization.GetText(text);
    }
}
