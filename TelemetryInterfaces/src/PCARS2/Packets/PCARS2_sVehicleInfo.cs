/*
 * Holds one vehicle's index, class id and name, which the timings packet uses to name each car and
 * find its class.
 */
namespace TelemetryInterfaces.PCARS2.Packets
{
    public class PCARS2_sVehicleInfo
    {
        public ushort Index { get; private set; }

        public uint Class { get; private set; }

        public string Name { get; private set; } = "";

        public PCARS2_sVehicleInfo(ushort sIndex, uint sClass, string sName)
        {
            Index = sIndex;
            Class = sClass;
            Name = sName;
        }

        /// <summary>
        /// Example: index 3, class 7 and name "GT" give "3: GT (ClassID: 7)".
        /// </summary>
        public override string ToString()
        {
            return Index.ToString() + ": " + Name + " (ClassID: " + Class.ToString() + ")";
        }
    }
}
