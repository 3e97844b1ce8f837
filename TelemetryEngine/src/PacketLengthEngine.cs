namespace TelemetryEngine
{
    /// <summary>
    /// Length checks for the per-car records of game packets: whether a record fits in what is
    /// left of the packet before it is read, and whether reading stopped at a record boundary.
    /// </summary>
    public static class PacketLengthEngine
    {
        /// <summary>
        /// F1 2023 record kinds. Their records follow the 29-byte packet header, except final
        /// classification, whose records follow a one-byte car count.
        /// </summary>
        public static class F12023
        {
            public const int LapData = 0;
            public const int CarTelemetry = 1;
            public const int CarStatus = 2;
            public const int FinalClassification = 3;

            internal static readonly int[] RecordLength = { 50, 60, 55, 45 };
            internal static readonly int[] FirstRecordPosition = { 29, 29, 29, 30 };
        }

        /// <summary>
        /// True if a whole record of this kind fits between position and the end of the packet.
        /// </summary>
        public static bool HasEnough(int recordKind, long position, long length)
        {
            return position + F12023.RecordLength[recordKind] <= length;
        }

        /// <summary>
        /// True if position is within the packet and at the end of a record of this kind.
        /// </summary>
        public static bool HasNoMore(int recordKind, long position, long length)
        {
            var offset = position - F12023.FirstRecordPosition[recordKind];
            return position <= length && offset > 0 && offset % F12023.RecordLength[recordKind] == 0;
        }
    }
}
