/*
 * Plain data with no behaviour: a lap header (session, lap number, sample count, final time,
 * validity flag) plus parallel channel arrays, where index i in every array describes the same
 * sample.
 */
using System;
using SyreBex.Enums;

namespace SyreBex.BindingModels
{
  /// <summary>
  /// Upload model for one analysis lap: every channel array holds one value per sample.
  /// </summary>
  public class Analysis_LapBindingModel
  {
    #region Properties

    public Guid SessionGUID { get; set; }
    public short Lap { get; set; }
    public int Samples { get; set; }
    public byte SamplesPerMeter { get; set; }
    public AnalysisChannels Channels { get; set; }
    public decimal FinalLapTime { get; set; }
    public bool IsInvalid { get; set; }

    /// <summary>
    /// sbyte allows -128 to 127 per sample.
    /// </summary>
    public sbyte[] ThrottlePct { get; set; }
    public sbyte[] BrakePct { get; set; }
    public sbyte[] SteeringPct { get; set; }
    public sbyte[] Gear { get; set; }
    public decimal[] X { get; set; }
    public decimal[] Z { get; set; }
    public decimal[] GForceLat { get; set; }
    public decimal[] GForceLong { get; set; }
    public decimal[] SpeedKPH { get; set; }
    /// <summary>
    /// ushort caps each RPM sample at 65535.
    /// </summary>
    public ushort[] RPM { get; set; }
    public decimal[] LapTime { get; set; }

    #endregion
  }
}
