/*
 * Holds one lap of telemetry and computes a checksum over its core timing fields. Either public
 * CalculateChecksum overload turns the session Guid or int into text and passes it to the private
 * method. That method builds a data string from the session text, Lap, Position, the three sectors
 * and LapTime. It folds the bytes of that string into a value below 16777215 and returns the value
 * with a longer code string. Nothing here stores the result in Checksum, so a caller has to assign
 * it.
 */
using System;
using Newtonsoft.Json;

namespace SyreBex.BindingModels
{
  public class Telemetry_SessionLapBindingModel
  {
    #region Properties

    [JsonProperty("lap")]
    public short Lap { get; set; }
    [JsonProperty("lapTime")]
    public decimal LapTime { get; set; }
    [JsonProperty("sector1")]
    public decimal Sector1 { get; set; }
    [JsonProperty("sector2")]
    public decimal Sector2 { get; set; }
    [JsonProperty("sector3")]
    public decimal Sector3 { get; set; }
    [JsonProperty("invalid")]
    public bool Invalid { get; set; }
    /// <summary>
    /// True once the game has confirmed the lap's time. Not part of the checksum.
    /// </summary>
    [JsonProperty("official")]
    public bool Official { get; set; }

    /// <summary>
    /// Set by the caller, typically from the ChecksumCode or ChecksumValue returned by
    /// CalculateChecksum; this class never writes it.
    /// </summary>
    [JsonProperty("checksum")]
    public string Checksum { get; set; }

    [JsonProperty("position")]
    public byte Position { get; set; }

    [JsonProperty("tempAmbient")]
    public decimal TempAmbient { get; set; }
    [JsonProperty("tempTrack")]
    public decimal TempTrack { get; set; }

    [JsonProperty("pitIn")]
    public bool PitIn { get; set; }
    [JsonProperty("pitOut")]
    public bool PitOut { get; set; }
    
    [JsonProperty("flagYellow")]
    public bool FlagYellow { get; set; }
    [JsonProperty("offTrack")]
    public bool OffTrack { get; set; }
    [JsonProperty("hadContact")]
    public bool HadContact { get; set; }

    [JsonProperty("damageSuspension")]
    public byte DamageSuspension { get; set; }
    [JsonProperty("damageAero")]
    public byte DamageAero { get; set; }
    [JsonProperty("damageEngine")]
    public byte DamageEngine { get; set; }
    [JsonProperty("damageTransmission")]
    public byte DamageTransmission { get; set; }

    [JsonProperty("fuelLevel")]
    public decimal FuelLevel { get; set; }
    [JsonProperty("fuelUsage")]
    public decimal FuelUsage { get; set; }
    [JsonProperty("fuelMix")]
    public decimal FuelMix { get; set; }
    
    [JsonProperty("tyrePressureFL")]
    public decimal TyrePressureFL { get; set; }
    [JsonProperty("tyrePressureFR")]
    public decimal TyrePressureFR { get; set; }
    [JsonProperty("tyrePressureRL")]
    public decimal TyrePressureRL { get; set; }
    [JsonProperty("tyrePressureRR")]
    public decimal TyrePressureRR { get; set; }
    
    [JsonProperty("tyreTempFL")]
    public decimal TyreTempFL { get; set; }
    [JsonProperty("tyreTempFR")]
    public decimal TyreTempFR { get; set; }
    [JsonProperty("tyreTempRL")]
    public decimal TyreTempRL { get; set; }
    [JsonProperty("tyreTempRR")]
    public decimal TyreTempRR { get; set; }
    
    [JsonProperty("tyreWearFL")]
    public decimal TyreWearFL { get; set; }
    [JsonProperty("tyreWearFR")]
    public decimal TyreWearFR { get; set; }
    [JsonProperty("tyreWearRL")]
    public decimal TyreWearRL { get; set; }
    [JsonProperty("tyreWearRR")]
    public decimal TyreWearRR { get; set; }

    [JsonProperty("tyreCompoundFL")]
    public string TyreCompoundFL { get; set; } = string.Empty;
    [JsonProperty("tyreCompoundFR")]
    public string TyreCompoundFR { get; set; } = string.Empty;
    [JsonProperty("tyreCompoundRL")]
    public string TyreCompoundRL { get; set; } = string.Empty;
    [JsonProperty("tyreCompoundRR")]
    public string TyreCompoundRR { get; set; } = string.Empty;

    [JsonProperty("avgSpeed")]
    public decimal AvgSpeed { get; set; }
    /// <summary>
    /// MinSpeed and MaxSpeed start at -1, unlike the other numbers, which start at 0. A lap that
    /// never updates them serializes -1.
    /// </summary>
    [JsonProperty("minSpeed")]
    public decimal MinSpeed { get; set; } = -1;
    [JsonProperty("maxSpeed")]
    public decimal MaxSpeed { get; set; } = -1;
    /// <summary>
    /// ushort limits RPM values to 0 to 65535.
    /// </summary>
    [JsonProperty("maxRPM")]
    public ushort MaxRPM { get; set; }

    [JsonProperty("topGearMaxRPM")]
    public ushort TopGearMaxRPM { get; set; }

    [JsonProperty("topGear")]
    public byte TopGear { get; set; }
    /// <summary>
    /// A byte holds 0 to 255; nothing here limits it to 100.
    /// </summary>
    [JsonProperty("lapPctFullThrottle")]
    public byte LapPctFullThrottle { get; set; }

    [JsonProperty("minTyrePressureFL")]
    public decimal MinTyrePressureFL { get; set; }
    [JsonProperty("minTyrePressureFR")]
    public decimal MinTyrePressureFR { get; set; }
    [JsonProperty("minTyrePressureRL")]
    public decimal MinTyrePressureRL { get; set; }
    [JsonProperty("minTyrePressureRR")]
    public decimal MinTyrePressureRR { get; set; }
    
    [JsonProperty("minTyreTempFL")]
    public decimal MinTyreTempFL { get; set; }
    [JsonProperty("minTyreTempFR")]
    public decimal MinTyreTempFR { get; set; }
    [JsonProperty("minTyreTempRL")]
    public decimal MinTyreTempRL { get; set; }
    [JsonProperty("minTyreTempRR")]
    public decimal MinTyreTempRR { get; set; }
    
    [JsonProperty("maxTyrePressureFL")]
    public decimal MaxTyrePressureFL { get; set; }
    [JsonProperty("maxTyrePressureFR")]
    public decimal MaxTyrePressureFR { get; set; }
    [JsonProperty("maxTyrePressureRL")]
    public decimal MaxTyrePressureRL { get; set; }
    [JsonProperty("maxTyrePressureRR")]
    public decimal MaxTyrePressureRR { get; set; }
    
    [JsonProperty("maxTyreTempFL")]
    public decimal MaxTyreTempFL { get; set; }
    [JsonProperty("maxTyreTempFR")]
    public decimal MaxTyreTempFR { get; set; }
    [JsonProperty("maxTyreTempRL")]
    public decimal MaxTyreTempRL { get; set; }
    [JsonProperty("maxTyreTempRR")]
    public decimal MaxTyreTempRR { get; set; }

    #endregion

    #region Public Methods
    
    /// <summary>
    /// Only Lap, Position, Sector1 to Sector3 and LapTime feed the checksum, so changing any other
    /// field leaves it the same. Both public overloads always produce non-empty text, so the (0,
    /// null) result occurs only for a null or empty identifier.
    /// </summary>
    private (int ChecksumValue, string ChecksumCode) CalculateChecksum_Internal(string sessionIdentifier)
    {
      if (string.IsNullOrEmpty(sessionIdentifier)) return (0, null);

      // Position is a short times a byte, so the product fits in an int. Worked example for
      // session 42, Lap 3, Position 5, Sector3 30.1, Sector2 28.25, Sector1 25 and LapTime 83.35:
      // the product is 15 and the data string is "42-1530.10028.25025.00083.35015".
      int lapTimesPosition = Lap * Position;
      // Field order is identifier, "-", lapTimesPosition, then Sector3, Sector2, Sector1, LapTime,
      // then lapTimesPosition again. Each time uses F3 in the invariant culture, so 83.4567 becomes
      // "83.457" whatever the device locale. Reordering these fields, or changing the format or
      // culture, changes every checksum.
      string dataString = $"{sessionIdentifier}-{lapTimesPosition.ToString(System.Globalization.CultureInfo.InvariantCulture)}{Sector3.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}{Sector2.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}{Sector1.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}{LapTime.ToString("F3", System.Globalization.CultureInfo.InvariantCulture)}{lapTimesPosition.ToString(System.Globalization.CultureInfo.InvariantCulture)}";

      // The fold starts at 0, so the result depends only on the bytes of dataString, in order.
      int checksumValue = 0;
      for (int x = 0; x < dataString.Length; x++)
      {
        // Each char is cast to byte, so any character above 255 keeps only its low 8 bits. Worked
        // example for "ab": after 'a' (97), checksumValue = 97; after 'b' (98), checksumValue =
        // 98 + 97*98 = 9604. The modulo keeps checksumValue below 16777215.
        checksumValue = ((byte)dataString[x] + (checksumValue * ((byte)dataString[x]))) % 16777215;
      }

      // The code appends the current local DateTime.Now tick count. Identical lap data therefore
      // gives the same ChecksumValue but a different ChecksumCode on every call.
      string checksumCode = $"{checksumValue.ToString(System.Globalization.CultureInfo.InvariantCulture)}-{dataString}-{DateTime.Now.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
      return (checksumValue, checksumCode);
    }
    
    /// <summary>
    /// The Guid is formatted with its default hyphenated text.
    /// </summary>
    public (int ChecksumValue, string ChecksumCode) CalculateChecksum(Guid sessionGuid) => this.CalculateChecksum_Internal(sessionGuid.ToString());
    /// <summary>
    /// The int is formatted in the invariant culture, so 42 becomes "42" on any device.
    /// </summary>
    public (int ChecksumValue, string ChecksumCode) CalculateChecksum(int sessionID) => this.CalculateChecksum_Internal(sessionID.ToString(System.Globalization.CultureInfo.InvariantCulture));

    #endregion
  }
}
