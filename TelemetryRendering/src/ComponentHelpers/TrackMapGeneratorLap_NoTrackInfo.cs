using System;

using TelemetryEngine.Telemetry;

using TelemetryInterfaces.TrackMapping;

namespace TelemetryRendering.ComponentHelpers
{
	/// <summary>
	/// Used when the track length is unknown. A new sample is added each time the player moves at
	/// least 1 m.
	/// </summary>
	public class TrackMapGeneratorLap_NoTrackInfo: TrackMapGeneratorLapBase, ITrackMapGeneratorLap
	{
		/// <summary>
		/// Indicates if the lap is sufficiently complete and valid to be able to construct a useable map from
		/// </summary>
		public bool CanGenerateTrackMap
		{
			get
			{
				if (!this.IsFinalised || IsLapInvalid || IsInPit || Samples < 32)
					return false;

				// avoid any footguns
				if (Samples >= _maxAllowedSamples)
					return false;

				// ensure the lap is closed within a reasonable tolerance
				if (Math.Abs(Math.Sqrt(Math.Pow(_x[0].Value - _x[Samples - 1].Value, 2) + Math.Pow(_z[0].Value - _z[Samples - 1].Value, 2))) > _maxDistStartAndFinish)
					return false;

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
				if (this.Samples == 0)
					return "Waiting for start of next lap..";
				else
					return "Map Progress: " + this.Samples + " samples processed..";
			}
		}

		public TrackMapGeneratorLap_NoTrackInfo(TelemetryEngine.Telemetry.Telemetry telemetry, byte samplesPerMeter): this(samplesPerMeter)
		{
			this.Metadata = new TrackMap_Metadata()
			{
				interfaceCode = TelemetryEngine.Telemetry.Telemetry.ToInterfaceCode(telemetry.GameInterface),
				trackLength = 0,
				trackName = "",
				trackVariation = "",
				trackReference = ""
			};
		}

		/// <summary>
		/// Update stops adding once Samples exceeds this limit. CanGenerateTrackMap rejects
		/// anything at or above it.
		/// </summary>
		private int _maxAllowedSamples = 50000;
		private float _maxDistStartAndFinish = 10;

		public TrackMapGeneratorLap_NoTrackInfo(byte samplesPerMeter)
		{
			this.SamplesPerMeter = samplesPerMeter;
			this.LapSamples = 1;

			this.Samples = 0;

			_x = new double?[1024];
			_z = new double?[1024];
		}

		private uint _index;
		private double? _lastX;
		private double? _lastZ;

		public void Update(Driver player)
		{
			Update(player.X, player.Y, player.Z, player.CurrentLapNum, player.CurrentLapTime, player.InPits, player.CurrentLapInvalid);
		}

		private void Update(float x, float y, float z, int lap, decimal lapTime, bool bInPits, bool bLapInvalid)
		{
			// filter out incorrect samples prior to race start
			if (lap <= 0 || lapTime <= 0 )
				return;

			if (Samples > _maxAllowedSamples)
				return;	// apply hard limit

			if (_lastX == null || _lastZ == null)
			{
				_index = 0u;
			}
			else
            {
				// apply sampling distribution
				if (Math.Abs(Math.Sqrt(Math.Pow(x - (double)_lastX , 2) + Math.Pow(z - (double)_lastZ, 2))) < 1)				
					return;
			
				_index++;
			}
			_lastX = x;
			_lastZ = z;

			Samples = _index + 1;

			Update_Internal(_index, x, y, z);
		
			if (bInPits)
				_bInPit = true;

			if (bLapInvalid)
				_bLapInvalid = true;
		}

		/// <summary>
		/// The arrays grow by 1024 slots when an index reaches the end. Indexes only rise by one,
		/// so one step of growth always suffices.
		/// </summary>
		protected override void Update_Internal(uint index, double x, double y, double z)
		{
			// rebuild memory arrays for indexes > 1024 (the most common lap lengths are 1-2k samples so this expansion has no overhead)
			if (index >= _x.Length)
			{
				Array.Resize(ref _x, _x.Length + 1024);
				Array.Resize(ref _z, _z.Length + 1024);
			}

			base.Update_Internal(index, x, y, z);
		}

		public override TrackMapDefinition ToGeneratedLap(GameInterfaces gameInterface, bool? bIsClosedCircuit = null)
		{
			return base.ToGeneratedLap(gameInterface, bIsClosedCircuit);
		}

	}

}
