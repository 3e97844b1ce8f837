namespace TelemetryInterfaces.F12023.Packets
{
    #region Using Directives

    using System;
    using System.IO;

    #endregion

    public class F12023_Partial_TyreSetData
    {

        #region Constructors and Destructors

        #endregion

        #region Public Properties

        public string TyreCompoundName { get; private set; }

        public TelemetryEngine.Telemetry.TyreSymbol TyreSymbol { get; private set; }

        /// <summary>
        /// Reads a 10-byte set in wire order: seven single bytes, a 2-byte lap delta, then the
        /// fitted flag. Changing a read type or the order misaligns every following set.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_actualTyreCompound = r.ReadByte();                     // Actual tyre compound used
            m_visualTyreCompound = r.ReadByte();                     // Visual tyre compound used
            m_wear = r.ReadByte();                                   // Tyre wear (percentage)
            m_available = r.ReadByte();                              // Whether this set is currently available
            m_recommendedSession = r.ReadByte();                     // Recommended session for tyre set
            m_lifeSpan = r.ReadByte();                               // Laps left in this tyre set
            m_usableLife = r.ReadByte();                              // Max number of laps recommended for this compound
            // BinaryReader reads this as signed little-endian, so the range is -32768 to 32767 ms.
            m_lapDeltaTime = r.ReadInt16();                           // Lap delta time in milliseconds compared to fitted set
            m_fitted = r.ReadByte();                                  // Whether the set is fitted or not

            // The display name and symbol both come from the visual compound, not the actual one.
            TyreCompoundName = TelemetryInterfaces.F12023.Enums.F12023_Constants.GetTyreName(m_visualTyreCompound);
            TyreSymbol = TelemetryInterfaces.F12023.Enums.F12023_Constants.GetTyreSymbol(m_visualTyreCompound);
        }

        void DebugOutput(string message)
        {
        }
        #endregion

        #region Member Variables

        byte m_actualTyreCompound;
        byte m_visualTyreCompound;
        byte m_wear;
        byte m_available;
        byte m_recommendedSession;
        byte m_lifeSpan;
        byte m_usableLife;
        Int16 m_lapDeltaTime;
        byte m_fitted;
        #endregion
    }
}
