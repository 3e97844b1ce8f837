/*
 * Table-driven checks of the unit-conversion and dash-formatting extension methods, pinning
 * rounding to a given number of decimals and the placeholder strings shown for zero or negative
 * values.
 */
using TelemetryEngine.Extensions;
using Xunit;

namespace LanteTor.Tests.TelemetryModel
{
    public class ValueExtensionsTests
    {
        [Theory]
        [InlineData("mph", 100.0, 62.0)]
        [InlineData("kph", 100.4, 100.0)]
        [InlineData("fromMph", 62.0, 100.0)]
        [InlineData("degF", 100.0, 212.0)]
        [InlineData("fromDegF", 212.0, 100.0)]
        [InlineData("psi", 189.6, 27.5)]
        [InlineData("bar", 189.6, 1.90)]
        [InlineData("km", 12345.0, 12.3)]
        [InlineData("mi", 1609.344, 1.0)]
        [InlineData("gal", 10.0, 2.64)]
        public void ConvertsMetricAndImperialUnits(string unit, double value, double expected)
        {
            // InlineData holds doubles because decimal cannot be an attribute argument, so each
            // input is converted here before the decimal extensions are called.
            var v = (decimal)value;
            var result = unit switch
            {
                "mph" => v.ToMPH(0),
                "kph" => v.ToKPH(0),
                "fromMph" => ValueExtensions.FromMPH(v, 0),
                "degF" => ((float)value).ToDegF(0),
                "fromDegF" => v.FromDegF(0),
                "psi" => ((float)value).ToPSI(1),
                "bar" => v.ToBar(2),
                "km" => v.ToKm(1),
                "mi" => v.ToMi(1),
                _ => v.ToUSGallons(2),
            };
            Assert.Equal((decimal)expected, result);
        }

        [Fact]
        public void FormatsDashValues()
        {
            Assert.Equal("1:35.234", 95.234M.ToLapTimeString());
            Assert.Equal("1:35.234*", 95.234M.ToLapTimeString(true));
            Assert.Equal("-:--.---", 0M.ToLapTimeString());
            Assert.Equal("1:00:01.500", 3601.5M.ToLapTimeString());
            Assert.Equal("-5.678", (-5.678M).ToGapTimeString());
            Assert.Equal("+1:05.678", 65.678M.ToGapTimeString());
            // 108000 s is 30 hours, and the hours do not wrap at 24.
            Assert.Equal("30:00:00", 108000M.ToSessionTimeString());
            Assert.Equal("--:--", (-1M).ToSessionTimeString());
            Assert.Equal("R", ((sbyte)-1).ToGearString());
            Assert.Equal("N", ((sbyte)0).ToGearString());
            // With the flag set, neutral shows blank instead of N.
            Assert.Equal("", ((sbyte)0).ToGearString(true));
            Assert.Equal("3", ((sbyte)3).ToGearString(true));
            Assert.Equal("1st 2nd 3rd 11th 12th 22nd 25th",
                string.Join(" ", 1.ToOrdinal(), 2.ToOrdinal(), 3.ToOrdinal(), 11.ToOrdinal(), 12.ToOrdinal(), 22.ToOrdinal(), 25.ToOrdinal()));
            // The flag inverts the value, so 30 shows as 100 minus 30.
            Assert.Equal("70%", 30M.ToPercentString(true));
            Assert.Equal("55.25%", 55.25M.ToPercentString(false, true, 2));
        }
    }
}
