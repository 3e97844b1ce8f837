namespace TelemetryInterfaces.F12023.Packets
{
    #region Using Directives

    using System.IO;

    #endregion

    public class F12023_Partial_WeatherForecast
    {
        #region Constructors and Destructors

        #endregion

        #region Public Properties

        /// <summary>
        /// Reads 8 bytes per sample. Temperatures are signed, so sub-zero readings survive; e.g.
        /// byte 0xFB becomes -5.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_sessionType = r.ReadByte();                   // Session type - see enum
            m_timeOffset = r.ReadByte();                    // Time in minutes the forecast is for
            m_weather = r.ReadByte();                       // Weather - 0 = clear, 1 = light cloud, 2 = overcast
                                                            // 3 = light rain, 4 = heavy rain, 5 = storm
            m_trackTemperature = r.ReadSByte();              // Track temp. in degrees celsius
            // Trend codes are read as signed, but the documented codes 0 to 2 have the same value
            // either way.
            m_trackTemperatureChange = r.ReadSByte();        // Track temp. change – 0 = up, 1 = down, 2 = no change
            m_airTemperature = r.ReadSByte();                // Air temp. in degrees celsius
            m_airTemperatureChange = r.ReadSByte();          // Air temp. change – 0 = up, 1 = down, 2 = no change
            m_rainPercentage = r.ReadByte();                    // Rain percentage (0-100)
        }

        void DebugOutput(string message)
        {
        }
        #endregion

        #region Member Variables

        byte m_sessionType;
        byte m_timeOffset;
        byte m_weather;
        sbyte m_trackTemperature;
        sbyte m_trackTemperatureChange;
        sbyte m_airTemperature;
        sbyte m_airTemperatureChange;
        byte m_rainPercentage;
        #endregion
    }
}
