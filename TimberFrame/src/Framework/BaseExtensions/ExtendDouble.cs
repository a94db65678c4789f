/*
 * Rounding helpers for doubles: ordinary decimal rounding, and rounding up to the next multiple of
 * a step.
 */
using System;

namespace TimberFrame.Framework.BaseExtensions
{
 
	public static class ExtendDouble
	{
		public static double Round(this double d, int decimals = 0)
		{
			return Math.Round(d, decimals);
		}

        public static double Round(this double value, double roundToValue)
        {
            // Always rounds up: 7 with step 5 gives Ceiling(1.4) * 5 = 10, and -7 gives
            // Ceiling(-1.4) * 5 = -5.
            return (Math.Ceiling(value / roundToValue) * roundToValue);
        }


    }
}
