using System;
using System.Linq;

using TelemetryEngine.Extensions;
using TelemetryEngine.Telemetry;

using TelemetryInterfaces.TrackMapping;

namespace TelemetryRendering.ComponentHelpers
{
	/// <summary>
	/// Base for one lap's track map. Positions are stored in one slot per sample index; empty slots
	/// are filled in before output.
	/// </summary>
	public class TrackMapGeneratorLapBase
	{

		// Internals

		protected double?[] _x; 
		protected double?[] _z;

		protected double? _minX;
		protected double? _maxX;
		protected double? _minZ;
		protected double? _maxZ;

		protected decimal _finalLapTime;
		protected bool _bLapInvalid;
		protected bool _bInPit;
		protected bool _bIsClosedCircuit;

		/// <summary>
		/// Number of Samples taken per meter during this lap
		/// </summary>
		public byte SamplesPerMeter { get; protected set; } = 1;

		/// <summary>
		/// Number of Samples taken during a full lap
		/// </summary>
		public short LapSamples { get; protected set; }

		/// <summary>
		/// Number of Samples processed during this lap
		/// </summary>
		public uint Samples { get; protected set; }

		/// <summary>
		/// Stores the Map Metadata
		/// </summary>
		public TrackMap_Metadata Metadata { get; protected set; }

		/// <summary>
		/// Indicates that the map has been completed and calculated correctly
		/// </summary>
		public bool IsFinalised { get; protected set; }

		/// <summary>
		/// Stores the final lap time for the generated track map
		/// </summary>
		public decimal FinalLapTime { get { return _finalLapTime; } }
		
		/// <summary>
		/// Indicates if the lap was invalid at any point in the lap
		/// </summary>
		public bool IsLapInvalid { get { return _bLapInvalid; } }
		
		/// <summary>
		/// Indicates if the player was in the pits at any point in the lap
		/// </summary>
		public bool IsInPit { get { return _bInPit; } }

		/// <summary>
		/// Indicates that the generated map should use positional smoothing to mitigate missing map 
		/// samples or to smooth out the imperfect nature of using real world data from a game not 
		/// exposing mapped distance values.
		/// </summary>
		public bool RequiresPositionSmoothing { get; protected set; }

		protected bool _bRequiresPrepForTrackMapOutput = true;

		/// <summary>
		/// Stored coordinates are rounded to 2 decimals, but the bounds keep the unrounded values.
		/// The y coordinate is accepted and ignored.
		/// </summary>
		protected virtual void Update_Internal(uint index, double x, double y, double z)
		{
			_x[index] = Math.Round(x,2);
			_z[index] = Math.Round(z,2);

			if (_minX == null || x < _minX) _minX = x;
			if (_maxX == null || x > _maxX) _maxX = x;
			if (_minZ == null || z < _minZ) _minZ = z;
			if (_maxZ == null || z > _maxZ) _maxZ = z;
		}

		public void Finalise(decimal lapTime, bool bInvalid, bool bInPit)
		{
			_finalLapTime = Math.Round(lapTime, 3);
			IsFinalised = true;

			// nothing else to do, all values are already set
		}

		/// <summary>
		/// Returns 0 when nothing follows, so callers treat 0 as "not found" even though index 0 is
		/// a valid slot.
		/// </summary>
		private uint NextPopulatedIndex(uint start)
		{
			for (uint i = start + 1; i < Samples; i++)
			{
				if (_x[i].HasValue)
					return i;
			}
			return 0;
		}

		/// <summary>
		/// Returns 0 when every slot is empty, which callers cannot tell apart from a populated
		/// slot 0.
		/// </summary>
		private uint FirstPopulatedIndex()
		{
			for (uint i = 0; i < Samples; i++)
			{
				if (_x[i].HasValue)
					return i; 
			}
			return 0;
		}

		private uint LastPopulatedIndex()
		{
			for (uint i = Samples-1; i < Samples; i--)
			{
				if (_x[i].HasValue)
					return i; 
			}
			return 0;
		}
		
		/// <summary>
		/// Linear blend by position between two known indexes. Example: last=10, next=14, index=12
		/// gives lastVal + (nextVal-lastVal)*2/4. Gaps under 2 return lastVal.
		/// </summary>
		private decimal Interpolate(uint index, uint lastIndex, uint nextIndex, decimal lastVal, decimal nextVal)
		{
			// The subtraction is unsigned, so nextIndex must not be below lastIndex or the
			// distance wraps.
			int interpDist = (int)Math.Abs(nextIndex - lastIndex);
			if (interpDist < 2)
				return lastVal;

			int interpIndex = (int)(index - lastIndex);

			if (interpIndex <= 0)
				return lastVal;

			if (interpIndex > interpDist)
				return nextVal;

			decimal interpStep = (nextVal - lastVal) / interpDist;

			return lastVal + (interpStep * interpIndex);
		}

		private sbyte InterpolateS8(uint index, uint lastIndex, uint nextIndex, sbyte? s1, sbyte? s2)
		{
			return (sbyte)Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
		}

		private ushort InterpolateU16(uint index, uint lastIndex, uint nextIndex, ushort? s1, ushort? s2)
		{
			return (ushort)Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
		}

		private decimal InterpolateDec(uint index, uint lastIndex, uint nextIndex, decimal? s1, decimal? s2)
		{
			return Interpolate(index, lastIndex, nextIndex, s1 ?? 0, s2 ?? 0);
		}

		private double InterpolateDouble(uint index, uint lastIndex, uint nextIndex, double? s1, double? s2)
		{
			// Goes through decimal, so a null endpoint counts as 0 rather than being skipped.
			return (double)Interpolate(index, lastIndex, nextIndex, (decimal)(s1 ?? 0), (decimal)(s2 ?? 0));
		}


		/// <summary>
		/// Fills every empty slot so the output path has no gaps. For closed loops it bridges the
		/// wrap-around from the last sample back to the first.
		/// </summary>
		protected void PrepareForTrackMapOutput(GameInterfaces gameInterface, bool? bIsClosedCircuit = null)
		{
			// The closure tolerance is 10% of the larger bounding-box side. Example: a 800 by 500
			// span gives 80. It falls back to 64 when no bounds were recorded.
			double trackWidth = (!_minX.HasValue || !_minZ.HasValue) ? 64 : Math.Max(Math.Abs((_maxX - _minX).Value), Math.Abs((_maxZ - _minZ).Value)) * 0.1;

			uint firstIndex = FirstPopulatedIndex();
			uint lastIndex = LastPopulatedIndex();

			_bIsClosedCircuit = bIsClosedCircuit ?? false;

			if (bIsClosedCircuit == null)
			{
				// closed circuit detection
				double distStartFinish = TelemetryEngine.Extensions.MathExtensions.Dist(_x[firstIndex].Value, _z[firstIndex].Value, _x[lastIndex].Value, _z[lastIndex].Value);
				// At least two indexes must lie between the first and last samples, and their
				// endpoints must be within the tolerance, before the lap counts as a loop.
				if (Samples > 2 && firstIndex < lastIndex && (lastIndex - firstIndex) > 1 && Math.Abs(distStartFinish) <= trackWidth)
				{
					_bIsClosedCircuit = true;
				}
			}

			if (_bIsClosedCircuit)
			{

				// This is always 0, which makes the wrap gap measured from the last sample.
				// Example: Samples=100, first=3, last=95 gives a gap of 8.
				uint lastTrelIndex = lastIndex - lastIndex;
				uint nextTrelIndex = Samples + firstIndex - lastIndex;

				if (firstIndex > 0)
				{ 
					// Slot 0 is filled by the wrap interpolation, so the finish line, which is
					// read from slot 0, lies on the bridge.
					Update_Internal(0, InterpolateDouble(Samples - lastIndex, lastTrelIndex, nextTrelIndex, _x[lastIndex].Value, _x[firstIndex].Value), 0, InterpolateDouble(Samples - lastIndex, lastTrelIndex, nextTrelIndex, _z[lastIndex].Value, _z[firstIndex].Value));
				}

				// mirrored pre-index  (reverse order)
				if (lastIndex < (Samples - 1))
				{ 
					Update_Internal(Samples - 1, InterpolateDouble(Samples - lastIndex - 1, lastTrelIndex, nextTrelIndex, _x[lastIndex].Value, _x[firstIndex].Value), 0, InterpolateDouble(Samples - lastIndex - 1, lastTrelIndex, nextTrelIndex, _z[lastIndex].Value, _z[firstIndex].Value));
				}
			}

			// Only these interfaces are candidates for positional smoothing.
			bool bPositionalSmoothing = (
				gameInterface == GameInterfaces.AC_PC ||
				gameInterface == GameInterfaces.ACC ||
				gameInterface == GameInterfaces.ACE ||
				gameInterface == GameInterfaces.R3E);

			int emptySamplesInARow = 0;
			int maxEmptySamplesBeforeStepInBy = 25;	// 25 samples before the app will increment in a step by step basis
			int lastSampleWithData = -1;

			for (uint i = 0; i < Samples; i++)
			{

				if (bPositionalSmoothing)
				{
					if (emptySamplesInARow < maxEmptySamplesBeforeStepInBy && _x[i].HasValue && _z[i].HasValue)
					{
						// Counts values that are not multiples of 0.25. Once 25 are seen,
						// smoothing is switched off.
						if (_x[i] % 0.25 != 0 || _z[i] % 0.25 != 0)
						{
							emptySamplesInARow++;
						}
					}
				}

				// Leading empty slots copy the first later sample. If none exists, they copy slot
				// 0.
				if (lastSampleWithData == -1)
				{
					if (!_x[i].HasValue)
					{
						uint nextIndex = NextPopulatedIndex(i);
						Update_Internal(i, _x[nextIndex].GetValueOrDefault(), 0, _z[nextIndex].GetValueOrDefault());
					}
					else
                    {
						lastSampleWithData = (int)i;
                    }
				}
				else
				{
					if (_x[i].HasValue)
					{
						lastSampleWithData = (int)i;
						continue;
					}

					uint nextSampleWithData = NextPopulatedIndex(i);
					// When no later sample exists, the tail repeats the last known point.
					if (nextSampleWithData == 0)
					{
						nextSampleWithData = (uint)lastSampleWithData;
					}

					if ((uint)lastSampleWithData == nextSampleWithData)
					{
						Update_Internal(i, _x[nextSampleWithData].GetValueOrDefault(), 0, _z[nextSampleWithData].GetValueOrDefault());
					}
					else
					{
						uint lastTrelIndex = (uint)lastSampleWithData;
						uint nextTrelIndex = nextSampleWithData;

						Update_Internal(i, InterpolateDouble(i, lastTrelIndex, nextTrelIndex, _x[lastTrelIndex], _x[nextTrelIndex]), 0, InterpolateDouble(i, lastTrelIndex, nextTrelIndex, _z[lastTrelIndex], _z[nextTrelIndex]));
					}
				}
			}

			_bRequiresPrepForTrackMapOutput = false;

			// A subclass may already have set this to true, but it is overwritten here.
			RequiresPositionSmoothing = bPositionalSmoothing && emptySamplesInARow < maxEmptySamplesBeforeStepInBy;
		}

		

		/// <summary>
		/// Replaces each inner point, but not the two ends, with the mean of the window
		/// [i-severity, i+severity). It works in place and left to right, so later points average
		/// already-smoothed neighbours.
		/// </summary>
		private double?[] NoiseReduction(double?[] src, int severity = 1)
		{
			if (severity == 0)
				return src;

			// The Telemetry app has low sampling and some large hard edges that are hard to map with 
			// absolute precision.  This results in sharp jagged cuts at the apex of every corner. 
			// Therefore we apply a positional smoothing to distort the points ever so slightly as to 
			// smooth out these cuts cutting the corners off the track.

			for (int i = 1; i < src.Length - 1; i++)
			{
				int pastI = i - severity > 0 ? i - severity : 0;
				// The window is clamped to the array end, which makes it asymmetric near the tail.
				int futI = i + severity < src.Length ? i + severity : src.Length;

				double? avg = 0;

				for (int j = pastI; j < futI; j++)
				{
					avg += src[j];
				}

				avg = (avg ?? 0) / (futI - pastI);

				// apply smoothing
				src[i] = Math.Round((double)avg, 2);
			}
			return src;
		}

		/// <summary>
		/// Heading from point p to point s. For closed loops it spans 10 samples either side of the
		/// wrap. Otherwise it spans 20 samples forward from the start.
		/// </summary>
		private float CalculateFinishLineOrientation()
		{
			// calc relative to start/finish and the immediate track direction

			uint p = FirstPopulatedIndex();
			uint s = p + 20;

			if (_bIsClosedCircuit)
			{
				s = p + 10;
				p = LastPopulatedIndex() - 10;
			}
			
			// The uint values are never negative. The bounds check is what rejects out-of-range
			// indexes, including a wrapped LastPopulatedIndex()-10.
			if (p < 0 || s < 0 || p >= this.Samples || s >= this.Samples)
			{
				return 0;
			}

			float r = TelemetryEngine.Extensions.MathExtensions.XYToDegrees(_x[p].Value, _z[p].Value, _x[s].Value, _z[s].Value);
			r -= 90;		// rough value added back in for rendering

			if (r < 0)
				r += 360;

			r = r % 360;

			return (float)Math.Round(r, 1);
		}
		
		/// <summary>
		/// Output rebuilds the arrays in place, so calling this again works on data that is already
		/// filled and smoothed.
		/// </summary>
		public virtual TrackMapDefinition ToGeneratedLap(GameInterfaces gameInterface, bool? bIsClosedCircuit = null)
		{
			// Requires that this has been previously finalised

			PrepareForTrackMapOutput(gameInterface, bIsClosedCircuit);
		
			if (RequiresPositionSmoothing)
			{
				int noiseSeverity = 10;

				// Application of smoothing improves the maps quality
				_x = NoiseReduction(_x.ToArray(), noiseSeverity);
				_z = NoiseReduction(_z.ToArray(), noiseSeverity);
			}

			// bFlip determines if the two sides are flipped from one another in simverse
			(bool bFlipX, bool bFlipZ) = TrackMapGenerator.GetDefaultFlipOptions(gameInterface);

			// Create a track map definition from the points
			var trackMap = new TrackMapDefinition()
			{
				metadata = this.Metadata,
				finishLine = new TrackMap_FinishLine()
				{
					x = (float)_x[0],
					z = (float)_z[0],
					rotation = CalculateFinishLineOrientation(),
				},
				joker = null,
				options = new TrackMap_Options()
				{
					flipX = bFlipX,
					flipY = bFlipZ,
					rotation = 0,
				},
				map = new TrackMap_Path()
				{
					x = new System.Collections.Generic.List<float>(),
					z = new System.Collections.Generic.List<float>()
				}
			};

			// Only populated slots are emitted, so the path length can be shorter than Samples.
			for (int i = 0; i < Samples; i++)
			{
				if (_x[i].HasValue)
				{
					trackMap.map.x.Add((float)_x[i]);
					trackMap.map.z.Add((float)_z[i]);
				}
			}

			return trackMap;
		}
	}
}
