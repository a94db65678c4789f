/*
 * Pulls numbers or letters out of free text with regular expressions; both number parsers return
 * -1 when nothing parses.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Tekla.BIM.Geometry;
using Tekla.Common.Geometry;

namespace TimberFrame.Framework.BaseExtensions;

public static class ExtendString
{
    public static int GetIntFromString(this string input)
    {
        // Takes only the first run of digits and ignores any sign, so "W-12a34" gives 12; text
        // with no digits, or a run too large for int, gives -1.
        string numericValue = Regex.Match(input, @"\d+").Value;

        if (int.TryParse(numericValue, out int result))
        {
            return result;
        }

        return -1;
    }
    
    public static double GetDoubleFromString(this string input)
    {
        // Invariant culture makes the dot the decimal mark, so "L=-2.5m" gives -2.5.
        Match match = Regex.Match(input, @"[+-]?\d+\.?\d*");

        if (double.TryParse(match.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result))
        {
            return result;
        }

        return -1;
    }
    
    public static string GetLettersFromString(this string input)
    {
        // Keeps only the letters a to z in either case, so "2x4 Stud" gives "xStud".
        var regex = new Regex("[^a-z]", RegexOptions.IgnoreCase);
        return regex.Replace(input, "");
    }
}
