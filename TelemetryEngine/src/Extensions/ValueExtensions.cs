using System;
using System.Globalization;

namespace TelemetryEngine.Extensions
{
    /// <summary>
    /// Unit conversions and display formats for the model's values. The model holds speeds in
    /// kph, temperatures in °C, pressures in kPa, fuel in litres, distances in metres and times in
    /// seconds; decimals is the number of decimal places the result is rounded to.
    /// </summary>
    public static class ValueExtensions
    {
        private const decimal MilesPerKm = 0.621371192M;
        private const decimal MetresPerMile = 1609.344M;
        private const decimal PsiPerKPa = 0.145037738M;
        private const decimal USGallonsPerLitre = 0.264172052M;

        #region Speed and distance

        public static decimal ToKPH(this decimal kph, int decimals = 1)
            => Math.Round(kph, decimals);

        public static decimal ToMPH(this decimal kph, int decimals = 1)
            => Math.Round(kph * MilesPerKm, decimals);

        public static int ToMPH(this int kph)
            => (int)Math.Round(kph * MilesPerKm);

        /// <summary>
        /// Miles per hour back to kph.
        /// </summary>
        public static decimal FromMPH(decimal mph, int decimals = 0)
            => Math.Round(mph / MilesPerKm, decimals);

        /// <summary>
        /// Metres to kilometres.
        /// </summary>
        public static decimal ToKm(this decimal metres, int decimals = 1)
            => Math.Round(metres / 1000M, decimals);

        /// <summary>
        /// Metres to miles.
        /// </summary>
        public static decimal ToMi(this decimal metres, int decimals = 1)
            => Math.Round(metres / MetresPerMile, decimals);

        #endregion

        #region Temperature, pressure and fuel

        public static decimal ToDegC(this decimal degC, int decimals = 0)
            => Math.Round(degC, decimals);

        public static decimal ToDegC(this float degC, int decimals = 0)
            => ToDecimal(degC, decimals);

        public static decimal ToDegF(this decimal degC, int decimals = 0)
            => Math.Round(degC * 9M / 5M + 32M, decimals);

        public static decimal ToDegF(this float degC, int decimals = 0)
            => ToDegF(ToDecimal(degC, 6), decimals);

        /// <summary>
        /// °F back to °C.
        /// </summary>
        public static decimal FromDegF(this decimal degF, int decimals = 0)
            => Math.Round((degF - 32M) * 5M / 9M, decimals);

        public static decimal ToPSI(this decimal kpa, int decimals = 0)
            => Math.Round(kpa * PsiPerKPa, decimals);

        public static decimal ToPSI(this float kpa, int decimals = 0)
            => ToPSI(ToDecimal(kpa, 6), decimals);

        public static decimal ToBar(this decimal kpa, int decimals = 2)
            => Math.Round(kpa / 100M, decimals);

        public static decimal ToBar(this float kpa, int decimals = 2)
            => ToBar(ToDecimal(kpa, 6), decimals);

        public static decimal ToLitres(this decimal litres, int decimals = 2)
            => Math.Round(litres, decimals);

        public static decimal ToUSGallons(this decimal litres, int decimals = 2)
            => Math.Round(litres * USGallonsPerLitre, decimals);

        #endregion

        #region Numbers

        /// <summary>
        /// A float as a rounded decimal; NaN and infinities (which decimal cannot hold) give 0.
        /// </summary>
        public static decimal ToDecimal(this float value, int decimals = 0)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
            {
                return 0M;
            }

            return Math.Round((decimal)value, decimals);
        }

        /// <summary>
        /// A double as a decimal; NaN and infinities give 0, values past decimal's range its limit.
        /// </summary>
        public static decimal ToDecimal(this double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return 0M;
            }

            return value >= (double)decimal.MaxValue ? decimal.MaxValue
                : value <= (double)decimal.MinValue ? decimal.MinValue
                : (decimal)value;
        }

        /// <summary>
        /// A percentage, or with bInvert its remainder to 100 (e.g. wear 30 % as 70 % left).
        /// </summary>
        public static decimal ToPercentValue(this decimal pct, bool bInvert)
            => bInvert ? 100M - pct : pct;

        public static decimal ToPercentValue(this byte pct, bool bInvert)
            => ToPercentValue((decimal)pct, bInvert);

        /// <summary>
        /// A percentage as text, e.g. "57%": see ToPercentValue for bInvert. bShowSign adds the
        /// "%" sign.
        /// </summary>
        public static string ToPercentString(this decimal pct, bool bInvert, bool bShowSign = true, int decimals = 0)
        {
            var text = Math.Round(ToPercentValue(pct, bInvert), decimals).ToString("F" + decimals, CultureInfo.InvariantCulture);
            return bShowSign ? text + "%" : text;
        }

        public static string ToPercentString(this byte pct, bool bInvert)
            => ToPercentString((decimal)pct, bInvert);

        /// <summary>
        /// 1 as "1st", 2 as "2nd", 11 as "11th", 23 as "23rd".
        /// </summary>
        public static string ToOrdinal(this int value)
        {
            var suffix = (value % 100) >= 11 && (value % 100) <= 13 ? "th"
                : (value % 10) == 1 ? "st"
                : (value % 10) == 2 ? "nd"
                : (value % 10) == 3 ? "rd"
                : "th";
            return value.ToString(CultureInfo.InvariantCulture) + suffix;
        }

        /// <summary>
        /// A gear as shown on a dash: "R" for reverse (-1), "N" for neutral (0), else the number.
        /// A suggested gear of 0 means no suggestion and shows nothing.
        /// </summary>
        public static string ToGearString(this sbyte gear, bool suggested = false)
        {
            if (gear < 0)
            {
                return "R";
            }

            if (gear == 0)
            {
                return suggested ? "" : "N";
            }

            return gear.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Times

        /// <summary>
        /// A lap or sector time as "m:ss.fff" ("h:mm:ss.fff" from an hour), e.g. 95.234 as
        /// "1:35.234". No time (0 or less) shows as "-:--.---"; an invalid lap's time is marked "*".
        /// </summary>
        public static string ToLapTimeString(this decimal seconds, bool invalid = false)
        {
            if (seconds <= 0)
            {
                return "-:--.---";
            }

            var ms = (long)Math.Round(seconds * 1000M);
            var text = ms >= 3600000
                ? String.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}.{3:000}", ms / 3600000, ms / 60000 % 60, ms / 1000 % 60, ms % 1000)
                : String.Format(CultureInfo.InvariantCulture, "{0}:{1:00}.{2:000}", ms / 60000, ms / 1000 % 60, ms % 1000);
            return invalid ? text + "*" : text;
        }

        /// <summary>
        /// A gap with its sign, e.g. "+0.345", "-5.678", "+1:05.678" from a minute.
        /// </summary>
        public static string ToGapTimeString(this decimal seconds)
        {
            var sign = seconds < 0 ? "-" : "+";
            var ms = (long)Math.Round(Math.Abs(seconds) * 1000M);
            return ms >= 60000
                ? String.Format(CultureInfo.InvariantCulture, "{0}{1}:{2:00}.{3:000}", sign, ms / 60000, ms / 1000 % 60, ms % 1000)
                : String.Format(CultureInfo.InvariantCulture, "{0}{1}.{2:000}", sign, ms / 1000, ms % 1000);
        }

        /// <summary>
        /// A session clock as "m:ss", or "h:mm:ss" from an hour (whole seconds). A negative time
        /// (the game gives none) shows as "--:--".
        /// </summary>
        public static string ToSessionTimeString(this decimal seconds)
        {
            if (seconds < 0)
            {
                return "--:--";
            }

            var s = (long)Math.Floor(seconds);
            return s >= 3600
                ? String.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60)
                : String.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", s / 60, s % 60);
        }

        #endregion
    }
}
