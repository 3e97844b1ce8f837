using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces.PCARS1.Helpers
{
    /// <summary>
    /// One participant's name from a strings packet, with its index in the full participant list.
    /// </summary>
    public class PCARS1_ParticipantNameHelper
    {
        public int Index { get; }

        public string Name { get; }

        public PCARS1_ParticipantNameHelper(int index, string name)
        {
            Index = index;
            Name = name;
        }

        /// <summary>
        /// Records the name at its index, where the telemetry packets look participants' names up.
        /// An index outside the array is ignored.
        /// </summary>
        public void Update(Telemetry telemetry, string[] driverNamesByIndex)
        {
            if (Index >= 0 && Index < driverNamesByIndex.Length)
            {
                driverNamesByIndex[Index] = Name;
            }
        }
    }
}
