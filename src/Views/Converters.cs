using System;
using System.Globalization;
using System.Text;

namespace VELTEVEX.Views
{
    /// <summary>
    /// Number and time texts shown in the UI.
    /// </summary>
    public static class Converters
    {
        private static readonly string[] NumberSuffixes = { "", "K", "M", "B", "T" };
        private static readonly string[] TimeUnits = { "d", "h", "m", "s" };
        private static readonly int[] TimeUnitSeconds = { 86400, 3600, 60, 1 };

        /// <summary>
        /// 999 stays "999"; larger numbers are cut down to one decimal with a suffix, e.g. 12345
        /// gives "12.3K". The decimal is cut, not rounded, so an amount is never shown larger.
        /// </summary>
        public static string ShortenNumberText(long number)
        {
            double value = number;
            int suffix = 0;
            while (Math.Abs(value) >= 1000 && suffix < NumberSuffixes.Length - 1)
            {
                value /= 1000;
                suffix++;
            }
            value = Math.Truncate(value * 10) / 10;
            return value.ToString("0.#", CultureInfo.InvariantCulture) + NumberSuffixes[suffix];
        }

        /// <summary>
        /// A countdown in units from days to seconds, starting at the largest unit that is not
        /// zero and showing at most unitCount units, e.g. 3725 s gives "1h 2m 5s", or "1h 02m"
        /// with padZero and unitCount 2.
        /// </summary>
        public static string UnitTimerText(int seconds, bool padZero, int unitCount = 3)
        {
            if (seconds < 0) seconds = 0;
            StringBuilder text = new StringBuilder();
            int shown = 0;
            for (int i = 0; i < TimeUnits.Length && shown < unitCount; i++)
            {
                int amount = seconds / TimeUnitSeconds[i];
                seconds -= amount * TimeUnitSeconds[i];
                if (shown == 0 && amount == 0 && i < TimeUnits.Length - 1) continue;
                if (shown > 0) text.Append(' ');
                text.Append(amount.ToString(padZero && shown > 0 ? "00" : "0", CultureInfo.InvariantCulture)).Append(TimeUnits[i]);
                shown++;
            }
            return text.ToString();
        }

        /// <summary>
        /// A number with at most one decimal, e.g. 12.5 or 20.
        /// </summary>
        public static string FloatText(this float value)
        {
            return value.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
