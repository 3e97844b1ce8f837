/*
 * Holds one lap's telemetry as parallel nullable arrays indexed by distance along the track, and
 * converts it into an export model. Update writes each sample into the slot for its lap distance
 * and only ever moves forward, while Finalise records the final time and the validity and pit
 * flags. Before export, PrepareForSerialization fills every empty slot by copying or linearly
 * interpolating neighbouring samples, clips trailing lap times to the final time and decides
 * whether positions need smoothing. ToPublicModel runs that preparation once if it has not yet
 * run, smooths X and Z when flagged and copies every channel into non-nullable arrays. Clone makes
 * an independent copy of all arrays and state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using TelemetryInterfaces.RSTX.Helpers;

using SyreBex.BindingModels;

using TelemetryEngine.Extensions;

namespace TelemetryProcessing.Entities
{
    #region AnalysisLap

    /// <summary>
    /// Analysis data for a lap - used for map and graph rendering
    /// </summary>
    public class AnalysisLap : ICloneable
    {
        #region Constructor

        /// <summary>
        /// The track length is truncated to whole metres before scaling, so 4200.9 m at 2 samples
        /// per metre gives 8400 slots. Every channel array gets that length and starts all null,
        /// where null marks a slot never written.
        /// </summary>
        public AnalysisLap(short lapNumber, decimal trackLength, byte samplesPerMeter)
        {
            Lap = lapNumber;
            SamplesPerMeter = samplesPerMeter;
            Samples = (uint)trackLength * samplesPerMeter;
            ThrottlePct = new sbyte?[Samples];
            BrakePct = new sbyte?[Samples];
            SteeringPct = new sbyte?[Samples];
            Gear = new sbyte?[Samples];
            X = new double?[Samples];
            Z = new double?[Samples];
            GForceLat = new double?[Samples];
            GForceLong = new double?[Samples];
            SpeedKPH = new decimal?[Samples];
            RPM = new ushort?[Samples];
            LapTime = new decimal?[Samples];
        }

        #endregion

        #region Properties

        [JsonProperty(PropertyName = "Lap")]
        public short Lap { get; private set; }

        [JsonProperty(PropertyName = "Samples")]
        public uint Samples { get; private set; } //length of the track = the amount of samples in the track

        [JsonProperty(PropertyName = "SamplesPerMeter")]
        public byte SamplesPerMeter { get; private set; } = 1;

        [JsonProperty(PropertyName = "ThrottlePct")]
        public sbyte?[] ThrottlePct { get; private set; }

        [JsonProperty(PropertyName = "BrakePct")]
        public sbyte?[] BrakePct { get; private set; }

        [JsonProperty(PropertyName = "SteeringPct")]
        public sbyte?[] SteeringPct { get; private set; }

        [JsonProperty(PropertyName = "Gear")]
        public sbyte?[] Gear { get; private set; }

        [JsonProperty(PropertyName = "X")]
        public double?[] X { get; private set; }

        [JsonProperty(PropertyName = "Z")]
        public double?[] Z { get; private set; }

        [JsonProperty(PropertyName = "GForceLat")]
        public double?[] GForceLat { get; private set; }

        [JsonProperty(PropertyName = "GForceLong")]
        public double?[] GForceLong { get; private set; }

        [JsonProperty(PropertyName = "SpeedKPH")]
        public decimal?[] SpeedKPH { get; private set; }

        [JsonProperty(PropertyName = "RPM")]
        public ushort?[] RPM { get; private set; }

        [JsonProperty(PropertyName = "LapTime")]
        public decimal?[] LapTime { get; private set; }

        #region Additional Properties

        /// <summary>
        /// Set by the first accepted Update. Until then Update rejects samples landing beyond slot
        /// 500.
        /// </summary>
        [JsonIgnore]
        internal bool IsStarted { get; private set; } = false;

        [JsonIgnore]
        internal bool IsFinalised { get; private set; } = false;

        /// <summary>
        /// Update and Finalise must both have run, and the final time must be positive, before
        /// Analysis treats the lap as syncable.
        /// </summary>
        [JsonIgnore]
        public bool IsComplete => (this.IsStarted && this.IsFinalised && this.FinalLapTime > decimal.Zero);

        [JsonIgnore]
        public decimal FinalLapTime => _finalLapTime;

        [JsonIgnore]
        public bool IsLapInvalid => _bLapInvalid;

        [JsonIgnore]
        public bool IsInPit => _bInPit;

        [JsonIgnore]
        public bool RequiresPositionSmoothing => _bRequiresPositionSmoothing; // used to indicate whether MappedTrack rendering should perform smoothening or NOT

        #endregion

        #endregion

        #region Fields

        decimal _finalLapTime = decimal.Zero;
        bool _bLapInvalid = false;
        bool _bInPit = false;

        /// <summary>
        /// Highest slot written so far. Update drops samples landing before it, and a sample at the
        /// same slot overwrites it.
        /// </summary>
        uint _lastSampleIndex = 0;

        bool _bRequiresPositionSmoothing = false;

        #endregion

        #region Commands

        /// <summary>
        /// Truncates distance times SamplesPerMeter to a slot and clamps it to the last slot. At 1
        /// sample per metre, 123.7 m maps to slot 123, and on a 3000-slot lap 3005 m maps to slot
        /// 2999.
        /// </summary>
        private uint GetSampleIndex(decimal lapDistance)
        {
            var index = (uint)(lapDistance * SamplesPerMeter);

            if (index < 0)
                index = 0;

            if (index >= Samples)
                index = Samples - 1;

            return index;
        }

        public void Update(decimal lapDistance, decimal lapTime, decimal throttlePct, decimal brakePct, decimal steeringPct, int gear, int rpm, 
            decimal speedKPH, float x, float y, float z, float gForceLat, float gForceLong)
        {
            // Negative distances and distances too large for uint are dropped before the
            // conversion in GetSampleIndex.
            if (lapDistance < decimal.Zero)
                return;

            if (lapDistance > uint.MaxValue)
                return;

            var index = GetSampleIndex(lapDistance);

            // The limit counts slots, not metres, so at 2 samples per metre it covers roughly the
            // first 250 m.
            if(!IsStarted && index > 500)
                return; //does not support starting mid-lap

            if (index < _lastSampleIndex) //don't allow backwards data, hold current lap time
                return;

            // Bounds handed to the converter: pedals 0 to 100, steering -100 to 100, gear -1 to 16
            // and RPM 0 to 65535.
            Update_Internal(
                index,
                lapTime,
                RSTXConverter.ToSByte(throttlePct, 0, 100),
                RSTXConverter.ToSByte(brakePct, 0, 100),
                RSTXConverter.ToSByte(steeringPct, -100, 100),
                RSTXConverter.ToSByte(gear, -1, 16),
                RSTXConverter.ToUShort(rpm, 0, 65535),
                speedKPH,
                x,
                y,
                z,
                gForceLat,
                gForceLong
            );

            // Set only after a stored sample, so rejected samples neither start the lap nor
            // advance the last slot.
            IsStarted = true; //now started

            _lastSampleIndex = index;
        }

        void Update_Internal(uint index, decimal lapTime, sbyte throttlePct, sbyte brakePct, sbyte steeringPct, sbyte gear, ushort rpm, decimal speedKPH, double x, double y, double z,
            double gForceLat, double gForceLong)
        {
            // Lap time is rounded to 3 decimals, speed to 1, and positions and G-forces to 2. Y is
            // accepted but not stored, since there is no Y array.
            LapTime[index] = Math.Round(lapTime, 3);
            ThrottlePct[index] = throttlePct;
            BrakePct[index] = brakePct;
            SteeringPct[index] = steeringPct;
            Gear[index] = gear;
            RPM[index] = rpm;
            SpeedKPH[index] = Math.Round(speedKPH, 1);
            X[index] = Math.Round(x, 2);
            Z[index] = Math.Round(z, 2);
            GForceLat[index] = Math.Round(gForceLat, 2);
            GForceLong[index] = Math.Round(gForceLong, 2);
        }

        public void Finalise(decimal lapTime, bool bInvalid, bool bInPit)
        {
            // Rounded to 3 decimals like the per-slot lap times that the clipping step compares
            // against it.
            _finalLapTime = Math.Round(lapTime, 3);
            _bLapInvalid = bInvalid;
            _bInPit = bInPit;

            IsFinalised = true;
        }

        public void PrepareForSerialization(string gameInterfaceCode)
        {
            // Returns the first later slot holding a lap time, or 0 when none exists. Because the
            // search starts at start + 1, 0 is never a real result.
            uint NextPopulatedIndex(uint start)
            {
                for (uint s = start + 1; s < Samples; s++)
                {
                    if (LapTime[s].HasValue)
                        return s;
                }

                return 0;
            }

            // Linear interpolation between two recorded slots. With last slot 10 at 5.0 s and next
            // slot 14 at 5.4 s, slot 12 gives range 4, step 2 and 0.1 per slot, so 5.2 s. Ranges
            // under 2 and steps at or before last return the last value, and steps past the range
            // return the next value.
            decimal Interpolate(uint index, uint lastIndex, uint nextIndex, decimal lastVal, decimal nextVal)
            {
                int range = (int)Math.Abs(nextIndex - lastIndex);
                if(range < 2)
                    return lastVal;

                int step = (int)index - (int)lastIndex;
                if (step <= 0)
                    return lastVal;

                if (step > range)
                    return nextVal;

                decimal rangeLap = (nextVal - lastVal) / range;

                return lastVal + (rangeLap * step);
            }

            // The typed wrappers treat a null neighbour as 0 and cast the decimal result back,
            // which drops any fraction for the integer channels.
            sbyte InterpolateS8(uint index, uint lastIndex, uint nextIndex, sbyte? s1, sbyte? s2)
            {
                return (sbyte)Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
            }

            ushort InterpolateU16(uint index, uint lastIndex, uint nextIndex, ushort? s1, ushort? s2)
            {
                return (ushort)Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
            }

            decimal InterpolateDec(uint index, uint lastIndex, uint nextIndex, decimal? s1, decimal? s2)
            {
                return Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
            }

            double InterpolateDouble(uint index, uint lastIndex, uint nextIndex, double? s1, double? s2)
            {
                return (double)Interpolate(index, lastIndex, nextIndex, (s1 ?? 0).ToDecimal(), (s2 ?? 0).ToDecimal());
            }

            //check if target game does not support position update
            bool bNoSmoothPosition = gameInterfaceCode.ToUpperInvariant().StartsWith("PCARS", StringComparison.InvariantCultureIgnoreCase) 
                                || gameInterfaceCode.ToUpperInvariant().Equals("AMS2", StringComparison.InvariantCultureIgnoreCase);


            // Counts recorded samples whose X or Z is not a multiple of 0.25, stopping at 25.
            // Smoothing is flagged only for interface codes starting with PCARS or equal to AMS2,
            // ignoring case, and only when fewer than 25 such samples are found.
            int posPopulation = 0;
            int posSampleRequirementPerquarterMeter = 25; //assuming 100 samples per second this states the lap position must have updated every quarter of a second

            // Holds the last slot that had a recorded lap time, or -1 before the first one is met.
            int pending = -1;
            for (uint index = 0; index < Samples; index++)
            {
                //check if we have enough population of position data
                if (bNoSmoothPosition && posPopulation < posSampleRequirementPerquarterMeter && X[index].HasValue && Z[index].HasValue)
                {
                    // This test runs before the current slot is filled below, so only recorded
                    // samples are counted.
                    if (X[index] % 0.25 != 0 || Z[index] % 0.25 != 0)
                        posPopulation++;
                }

                if (pending == -1)
                {
                    // Empty slots before the first recorded one copy that first sample. With no
                    // recorded sample at all, NextPopulatedIndex returns 0 and every field takes
                    // its default value.
                    if (!LapTime[index].HasValue)
                    {
                        uint populatedIndex = NextPopulatedIndex(index);

                        Update_Internal(index, LapTime[populatedIndex].GetValueOrDefault(),
                                           ThrottlePct[populatedIndex].GetValueOrDefault(),
                                           BrakePct[populatedIndex].GetValueOrDefault(),
                                           SteeringPct[populatedIndex].GetValueOrDefault(),
                                           Gear[populatedIndex].GetValueOrDefault(),
                                           RPM[populatedIndex].GetValueOrDefault(),
                                           SpeedKPH[populatedIndex].GetValueOrDefault(),
                                           X[populatedIndex].GetValueOrDefault(), 
                                           0, //we don't bother saving 'Y' for player
                                           Z[populatedIndex].GetValueOrDefault(),
                                           GForceLat[populatedIndex].GetValueOrDefault(),
                                           GForceLong[populatedIndex].GetValueOrDefault()
                        );

                        // pending stays -1 after a copy, so the next slot is tested afresh.
                        continue;
                    }
                    else
                        pending = (int)index; //start pending
                }
                else
                {
                    if (LapTime[index].HasValue)
                        pending = (int)index; //new pending start
                    else //ready to populate post-pending data
                    {
                        // Filling a slot does not move pending, so every slot in one gap
                        // interpolates between the same two recorded neighbours.
                        uint last = (uint)pending;
                        // No later recorded slot means this is the tail of the lap. last and next
                        // then coincide, and the tail holds the last recorded sample.
                        uint next = NextPopulatedIndex(index);
                        if (next == 0)
                            next = (uint)pending; //end reached

                        if (last == next)
                            Update_Internal(index, LapTime[next].GetValueOrDefault(),
                                           ThrottlePct[next].GetValueOrDefault(),
                                           BrakePct[next].GetValueOrDefault(),
                                           SteeringPct[next].GetValueOrDefault(),
                                           Gear[next].GetValueOrDefault(),
                                           RPM[next].GetValueOrDefault(),
                                           SpeedKPH[next].GetValueOrDefault(),
                                           X[next].GetValueOrDefault(), 
                                           0, //we don't bother saving 'Y' for player
                                           Z[next].GetValueOrDefault(),
                                           GForceLat[next].GetValueOrDefault(),
                                           GForceLong[next].GetValueOrDefault()
                            );
                        else
                            Update_Internal(index, InterpolateDec(index, last, next, LapTime[last], LapTime[next]),
                                           InterpolateS8(index, last, next, ThrottlePct[last], ThrottlePct[next]),
                                           InterpolateS8(index, last, next, BrakePct[last], BrakePct[next]),
                                           InterpolateS8(index, last, next, SteeringPct[last], SteeringPct[next]),
                                           InterpolateS8(index, last, next, Gear[last], Gear[next]),
                                           InterpolateU16(index, last, next, RPM[last], RPM[next]),
                                           InterpolateDec(index, last, next, SpeedKPH[last], SpeedKPH[next]),
                                           InterpolateDouble(index, last, next, X[last], X[next]),
                                           0, //we don't bother saving 'Y' for player
                                           InterpolateDouble(index, last, next, Z[last], Z[next]),
                                           InterpolateDouble(index, last, next, GForceLat[last], GForceLat[next]),
                                           InterpolateDouble(index, last, next, GForceLong[last], GForceLong[next])
                        );
                    }
                }
            }

            //clip last sample to be final time
            if (_finalLapTime > decimal.Zero)
            {
                // Walking back from the end, the last slot is set to the final time, and earlier
                // slots above it are lowered to it until a slot at or below it is met. For a final
                // time of 92.345 and tail times 92.100, 92.400, 92.500, the last two become
                // 92.345.
                int lastSlot = (int)Samples - 1;
                for (int i = lastSlot; i >= 0; i--)
                {
                    if (i == lastSlot)
                        LapTime[i] = _finalLapTime; //always set last to be final lap time
                    else
                    {
                        if (LapTime[i] <= _finalLapTime)
                            break; //stop once end reached
                        else
                            LapTime[i] = _finalLapTime; //clip lap time to correct level
                    }
                }
            }

            // Cleared so ToPublicModel does not repeat the work. The smoothing flag needs both a
            // matching interface code and fewer than 25 off-grid position samples.
            _bRequiresPrepForSerialisation = false;
            _bRequiresPositionSmoothing = bNoSmoothPosition && posPopulation < posSampleRequirementPerquarterMeter;
        }

        private bool _bRequiresPrepForSerialisation = true; // indicates whether "PrepareForSerialization()" needs to performed before exporting the AnalysisLap in an uncompressed format

        /// <summary>
        /// Returns the same ten channel flags regardless of what the lap holds.
        /// </summary>
        public SyreBex.Enums.AnalysisChannels GetActiveChannels()
        {
            SyreBex.Enums.AnalysisChannels channels = SyreBex.Enums.AnalysisChannels.None;

            channels |= SyreBex.Enums.AnalysisChannels.Laptime;
            channels |= SyreBex.Enums.AnalysisChannels.ThrottlePct;
            channels |= SyreBex.Enums.AnalysisChannels.BrakePct;
            channels |= SyreBex.Enums.AnalysisChannels.SteeringPct;
            channels |= SyreBex.Enums.AnalysisChannels.Gear;
            channels |= SyreBex.Enums.AnalysisChannels.Position;
            channels |= SyreBex.Enums.AnalysisChannels.RPM;
            channels |= SyreBex.Enums.AnalysisChannels.Speed;
            channels |= SyreBex.Enums.AnalysisChannels.GForceLat;
            channels |= SyreBex.Enums.AnalysisChannels.GForceLong;

            return channels;
        }


        public Analysis_LapBindingModel ToPublicModel(Guid sessionID, string gameInterfaceCode)
        {
            if (_bRequiresPrepForSerialisation)
                PrepareForSerialization(gameInterfaceCode); //doing this here should be a second time so shouldn't call for json serialization

            var model = new Analysis_LapBindingModel
            {
                Lap = this.Lap,
                Samples = (int)this.Samples,
                SamplesPerMeter = this.SamplesPerMeter,
                SessionGUID = sessionID,
                Channels = GetActiveChannels(),
                FinalLapTime = this.FinalLapTime,
                IsInvalid = this.IsLapInvalid,

                ThrottlePct =     new sbyte[this.Samples],
                BrakePct =        new sbyte[this.Samples],
                SteeringPct =     new sbyte[this.Samples],
                Gear =            new sbyte[this.Samples],
                X =               new decimal[this.Samples],
                Z =               new decimal[this.Samples],
                GForceLat =       new decimal[this.Samples],
                GForceLong =      new decimal[this.Samples],
                SpeedKPH =        new decimal[this.Samples],
                RPM =             new ushort[this.Samples],
                LapTime =         new decimal[this.Samples]
            };

            double?[] arrayX, arrayZ;

            // Smoothing runs on copies made by ToArray, so the stored X and Z stay as recorded and
            // each export smooths from the same data.
            if (_bRequiresPositionSmoothing)
            {
                int noiseReductionSeverity = 10;
                arrayX = NoiseReduction(this.X.ToArray(), noiseReductionSeverity);
                arrayZ = NoiseReduction(this.Z.ToArray(), noiseReductionSeverity);
            }
            else
            {
                arrayX = this.X;
                arrayZ = this.Z;
            }


            // Every channel is copied into non-nullable arrays of Samples length, and any null is
            // read as the type's default.
            for (int i = 0; i < this.Samples; i++)
            {
                model.ThrottlePct[i] =  this.ThrottlePct[i].GetValueOrDefault();
                model.BrakePct[i] =     this.BrakePct[i].GetValueOrDefault();
                model.SteeringPct[i] =  this.SteeringPct[i].GetValueOrDefault();
                model.Gear[i] =         this.Gear[i].GetValueOrDefault();
                model.X[i] =            arrayX[i].GetValueOrDefault().ToDecimal();
                model.Z[i] =            arrayZ[i].GetValueOrDefault().ToDecimal();
                model.GForceLat[i] =    this.GForceLat[i].GetValueOrDefault().ToDecimal();
                model.GForceLong[i] =   this.GForceLong[i].GetValueOrDefault().ToDecimal();
                model.SpeedKPH[i] =     this.SpeedKPH[i].GetValueOrDefault();
                model.RPM[i] =          this.RPM[i].GetValueOrDefault();
                model.LapTime[i] =      this.LapTime[i].GetValueOrDefault();
            }

            return model;
        }


        #endregion

        #region Cloning

        public object Clone()
        {
            // Passing LapTime.Length with 1 sample per metre creates arrays as long as the
            // source's arrays. The initializer then restores the real Samples, SamplesPerMeter and
            // every flag.
            var clone = new AnalysisLap(this.Lap, (decimal)this.LapTime.Length, 1)
            {
                Lap = this.Lap,
                Samples = this.Samples,
                SamplesPerMeter = this.SamplesPerMeter,
                IsFinalised = this.IsFinalised,
                IsStarted = this.IsStarted,
                _bInPit = this._bInPit,
                _bLapInvalid = this._bLapInvalid,
                _finalLapTime = this._finalLapTime,
                _lastSampleIndex = this._lastSampleIndex,
                _bRequiresPositionSmoothing = this._bRequiresPositionSmoothing,
                _bRequiresPrepForSerialisation = this._bRequiresPrepForSerialisation
            };

            // The elements are nullable value types, so these copies leave the clone independent
            // of this lap's arrays.
            Array.Copy(this.BrakePct, clone.BrakePct, this.Samples);
            Array.Copy(this.Gear, clone.Gear, this.Samples);
            Array.Copy(this.GForceLat, clone.GForceLat, this.Samples);
            Array.Copy(this.GForceLong, clone.GForceLong, this.Samples);
            Array.Copy(this.LapTime, clone.LapTime, this.Samples);
            Array.Copy(this.RPM, clone.RPM, this.Samples);
            Array.Copy(this.SpeedKPH, clone.SpeedKPH, this.Samples);
            Array.Copy(this.SteeringPct, clone.SteeringPct, this.Samples);
            Array.Copy(this.ThrottlePct, clone.ThrottlePct, this.Samples);
            Array.Copy(this.X, clone.X, this.Samples);
            Array.Copy(this.Z, clone.Z, this.Samples);

            return clone;
        }

        #endregion


        #region Support Methods

        private double?[] NoiseReduction(double?[] src, int severity = 1)
        {
            if (severity == 0)
                return src;

            // Moving average written in place over slots from i - severity up to but excluding i +
            // severity, clamped to the array, and the first and last slots are left alone. At
            // severity 10, slot 5 averages slots 0 to 14 and slot 50 averages slots 40 to 59.
            // Because results are written back into src, later windows include values already
            // smoothed. Severity 0 returns the input untouched.
            for (int i = 1; i < src.Length - 1; i++)
            {
                int s = i - severity > 0 ? i - severity : 0;
                int e = i + severity < src.Length ? i + severity : src.Length;

                double? sum = 0;
                for (int n = s; n < e; n++)
                {
                    sum = sum + src[n];
                }
                var count = e - s;

                var value = sum / count;
                src[i] = Math.Round(value ?? 0, 2);
            }

            return src;
        }
        #endregion

        #region Support Methods - used in unit tests

        /// <summary>
        /// Uses the same arithmetic as the local Interpolate in PrepareForSerialization, but is
        /// static and internal so it can be called on its own.
        /// </summary>
        internal static decimal InterpolateLerp(uint index, uint lastIndex, uint nextIndex, decimal lastVal, decimal nextVal)
        {
            int range = (int)Math.Abs(nextIndex - lastIndex);
            if (range < 2)
                return lastVal;

            int step = (int)index - (int)lastIndex;
            if (step <= 0)
                return lastVal;

            if (step > range)
                return nextVal;

            decimal rangeLap = (nextVal - lastVal) / range;

            return lastVal + (rangeLap * step);
        }

        #endregion
    }

    #endregion

    #region Lap

    /// <summary>
    /// A player stint data lap
    /// </summary>
    public class Lap : Telemetry_SessionLapBindingModel
    {
        public Lap(short lapNumber) : base()
        {
            // Only the lap number is set here; every other member keeps the value the base
            // constructor gives it.
            this.Lap = lapNumber;
        }
    }

    #endregion
}
