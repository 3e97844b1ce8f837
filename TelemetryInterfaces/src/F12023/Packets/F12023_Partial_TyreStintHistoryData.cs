/*
 * Reads one three-byte tyre stint record (end lap, actual compound, visual compound) from a
 * BinaryReader and exposes the end lap and visual compound as read-only values.
 */
namespace TelemetryInterfaces.F12023.Packets
{
    #region Using Directives

    using System.IO;

    #endregion

    public class F12023_Partial_TyreStintHistoryData
    {
        #region Constructors and Destructors

        #endregion

        #region Public Properties

        public byte EndLap
        {
            get
            {
                return m_endLap;
            }
        }

        public byte VisualTyreCompound
        {
            get
            {
                return m_tyreVisualCompound;
            }
        }

        /// <summary>
        /// Consumes exactly three bytes in wire order, so the caller must position the reader at
        /// the record start; a truncated stream makes ReadByte throw EndOfStreamException.
        /// </summary>
        public void Populate(BinaryReader r)
        {
            m_endLap = r.ReadByte();                        // Lap the tyre usage ends on (255 = current tyre)
            m_tyreActualCompound = r.ReadByte();            // Actual tyres used by this driver
            m_tyreVisualCompound = r.ReadByte();            // Visual tyres used by this driver

        }

        void DebugOutput(string message)
        {
        }
        #endregion

        #region Member Variables

        byte m_endLap;
        byte m_tyreActualCompound;
        byte m_tyreVisualCompound;
        #endregion
    }

}
