using System;

using TelemetryEngine.Telemetry;

using TelemetryInterfaces.TrackMapping;

namespace TelemetryRendering.ComponentHelpers
{
	/// <summary>
	/// Indexes samples by lap distance, one slot per 1/SamplesPerMeter metres.
	/// </summary>
	public class TrackMapGeneratorLap_LapDistance: TrackMapGeneratorLapBase, ITrackMapGeneratorLap
	{
		public bool IsStarted { get; protected set; }
		public bool IsFinished { get; protected set; }

		public bool IsComplete { get { return IsStarted && IsFinished && IsFinalised && FinalLapTime > 0; } }

		/// <summary>
		/// Counts distinct sample indexes hit per tenth of the lap. It is used to reject or smooth
		/// sparse laps.
		/// </summary>
		private int[] _sampleDistribution = new int[10];	// 0%-9%, 10%-19%, 20%-29%, .., 90%-99%, 100% to indicate confidence in the processing of the lap map

		private decimal? _lastPlayerLapProgressPct;
		private uint _lastSampleIndex;

		/// <summary>
		/// Percentage complete for a lap
		/// </summary>
		public int ProgressPct
		{
			get
			{
				if (IsStarted && Samples > 0 && !IsInPit && !IsLapInvalid)
				{
					return (int)(((decimal)_lastSampleIndex / (decimal)Samples) * 100); 
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Indicates if the lap is sufficiently complete and valid to be able to construct a useable map from
		/// </summary>
		public bool CanGenerateTrackMap
		{
			get
			{
				if (!IsComplete || IsLapInvalid || IsInPit || Samples == 0)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// Returns a text status string
		/// </summary>
		public string Status
		{
			get
			{
				if (ProgressPct == 0)
				{
					if (_lastPlayerLapProgressPct != null && _lastPlayerLapProgressPct > 0)
					{
						return "Waiting for start of next lap.." + " (" + (int)_lastPlayerLapProgressPct + "%)";
					}
					else
					{
						return "Waiting for start of next lap..";
					}
				}
				else
					return "Map Progress: " + ProgressPct + "%";
			}
		}

		public TrackMapGeneratorLap_LapDistance(TelemetryEngine.Telemetry.Telemetry telemetry, byte samplesPerMeter): this(telemetry.Track.TrackLength, samplesPerMeter)
		{
			this.Metadata = new TrackMap_Metadata()
			{
				interfaceCode = TelemetryEngine.Telemetry.Telemetry.ToInterfaceCode(telemetry.GameInterface),
				trackLength = telemetry.Track.TrackLength,
				trackName = telemetry.Track.TrackName,
				trackVariation = telemetry.Track.VariationName,
				trackReference = telemetry.Track.TrackMapReference
			};
		}

		public TrackMapGeneratorLap_LapDistance(decimal trackLength, byte samplesPerMeter)
		{
			this.SamplesPerMeter = samplesPerMeter;
			this.LapSamples = 1;

			// The track length is truncated to whole metres before scaling. Example: 3602.7 m at 2
			// per metre gives 7204 slots.
			this.Samples = (uint)trackLength * samplesPerMeter;

			_x = new double?[this.Samples];
			_z = new double?[this.Samples];
		}

		private uint GetSampleIndex(decimal lapDistance)
		{
			// The cast truncates, so the lower clamp never applies. The upper clamp folds any
			// overshoot into the last slot.
			uint sampleIndex = (uint)(lapDistance * SamplesPerMeter);

			if (sampleIndex < 0)
				sampleIndex = 0;

			if (sampleIndex >= this.Samples)
				sampleIndex = this.Samples - 1;

			return sampleIndex;
		}

		public void Update(Driver player)
		{
			Update(player.LapDistanceM, player.X, player.Y, player.Z, player.CurrentLapNum, player.CurrentLapTime, player.InPits, player.CurrentLapInvalid);
		}

		public void Update(decimal lapDistance, float x, float y, float z, int lap, decimal lapTime, bool bInPits, bool bLapInvalid)
		{
			// filter out incorrect samples prior to race start
			if (lap <= 0 || lapTime <= 0 || lapDistance < 0 || lapDistance > 999999)
				return;

			uint sampleIndex = GetSampleIndex(lapDistance);

			if (!IsStarted)
			{
				// Recording only starts near the start line, within the first 500 slots. This
				// skips laps joined partway.
				if (sampleIndex > 500)
					return;
			}

			// Samples must move forward. Any backwards distance, such as after a reset, is
			// dropped.
			if (sampleIndex < _lastSampleIndex)
				return;

			Update_Internal(sampleIndex, x, y, z);
			IsStarted = true;

			// Increment current sample distribution stats
			if (_lastSampleIndex != sampleIndex)
			{
				// tenths only
				int distIndex = Math.Min(9, Math.Max(0, (int)(((decimal)sampleIndex / (decimal)Samples) * 10)));
				_sampleDistribution[distIndex]++;
			}

			_lastSampleIndex = sampleIndex;

			if (bInPits)
				_bInPit = true;

			if (bLapInvalid)
				_bLapInvalid = true;

			// Finishing means reaching the last 500 slots. When Samples is below 500 every slot
			// is within that range.
			if (sampleIndex + 500 > Samples)
				IsFinished = true;
		}

		public override TrackMapDefinition ToGeneratedLap(GameInterfaces gameInterface, bool? bIsClosedCircuit = null)
		{
			// ensure sufficient samples were recorded, 10% min number of samples per tenth and no more than 25% as a max
			int minSamples = (int)((Samples / 10) / 10);
			int minRecommendedSamples = (int)((Samples / 10) / 4);

			for (int i = 0; i < 10; i++)
			{
				if (_sampleDistribution[i] < minSamples)
					return null;   // cannot calculate an accurate map if sampling is too low at any part of the lap

				if (_sampleDistribution[i] < minRecommendedSamples)
					this.RequiresPositionSmoothing = true;
			}


			return base.ToGeneratedLap(gameInterface, bIsClosedCircuit);
		}
	}
}
