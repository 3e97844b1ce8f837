/*
 * Drives the telemetry model frame by frame and checks that tuning results split wheel-slip time
 * by cornering phase, wheel and attributed source. It then checks that closing a lap feeds the
 * fastest-lap and average summaries. The expected totals count each 0.1 s lap-time step as 100 ms
 * of slip.
 */
using TelemetryEngine.Telemetry;
using TelemetryEngine.Tuning;
using Xunit;

namespace LanteTor.Tests.TelemetryModel
{
    public class TuningResultsTests
    {
        [Fact]
        public void SlipTimeIsSplitByPhaseWheelAndSource()
        {
            var t = new Telemetry();
            var d = t.GetOrCreateDriver("0", "Me", true);
            // Sets the lap clock and recomputes statistics, so each call stands for one telemetry
            // frame.
            void Frame(int lap, decimal lapTime)
            {
                d.CurrentLapNum = lap;
                d.CurrentLapTime = lapTime;
                t.UpdateRaceStatistics();
            }

            // a right-hander under power with the inside (right) rear spinning: 100 ms a frame
            t.Car.SteeringPct = 30M;
            t.Car.RearRight.TyreSlipRatio = 0.2F;
            t.Car.ThrottlePct = 60M;
            for (var i = 1; i <= 5; i++)
                Frame(1, i * 0.1M);
            t.Car.ThrottlePct = 100M;
            Frame(1, 0.6M);
            Frame(1, 0.7M);

            var lap1 = t.TuningResults.SlipValuesGroupForLap(1);
            // The five frames at 60% throttle expect 500 ms for the differential and the two at
            // full throttle 200 ms for the driver. Unspecified holds their 700 ms sum, and the
            // outside rear never slipped, so it stays at zero.
            Assert.Equal(500M, lap1.Get(TuningSlipSources.Differential).CornerExit.IR_SlipDurationMS);
            Assert.Equal(200M, lap1.Get(TuningSlipSources.Driver).CornerExit.IR_SlipDurationMS);
            Assert.Equal(700M, lap1.Get(TuningSlipSources.Unspecified).CornerExit.IR_SlipDurationMS);
            Assert.Equal(0M, lap1.Get(TuningSlipSources.Chassis).CornerExit.IR_SlipDurationMS);
            Assert.Equal(0M, lap1.Get(TuningSlipSources.Unspecified).CornerExit.OR_SlipDurationMS);

            // closing lap 1 with its time makes it the fastest (and only) lap of the averages
            d.CurrentLapNum = 2;
            d.CurrentLapTime = 0.1M;
            // Lap 1 is recorded as 75 s, and with no other completed lap it is both the fastest
            // lap and the only input to the averages.
            d.UpdatePreviousLap(75M, 1);
            t.UpdateRaceStatistics();
            var fastest = t.TuningResults.SlipFastest.Get(TuningSlipSources.Unspecified);
            Assert.Equal((75M, 700M), (fastest.LapTime, fastest.CornerExit.IR_SlipDurationMS));
            Assert.Equal(500M, t.TuningResults.SlipAverages.Get(TuningSlipSources.Differential).CornerExit.IR_SlipDurationMS);
        }
    }
}
