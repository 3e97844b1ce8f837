namespace TelemetryInterfaces.PCARS2
{
    /// <summary>
    /// PCARS2 UDP format (v2) constants: header size, the default port and the packet types
    /// (EUDPStreamerPacketHandlerType) this build decodes.
    /// </summary>
    public static class PCARS2_PacketConstants
    {
        public const int _PACKET_HEADER_SIZE_ = 12;

        public const int _UDP_PORT_ = 5606;

        public const byte _PACKET_TYPE_RACE_DEFINITION_ = 1;
        public const byte _PACKET_TYPE_TIMINGS_ = 3;
        public const byte _PACKET_TYPE_TIME_STATS_ = 7;
        /// <summary>
        /// Vehicle names and class names share this type; their lengths tell them apart.
        /// </summary>
        public const byte _PACKET_TYPE_PARTICIPANT_VEHICLE_NAMES_ = 8;
    }

    /// <summary>
    /// sLapsTimeInEvent of the race definition packet: the top bit marks a timed session, the rest
    /// is the lap count (or the duration in 5-minute blocks).
    /// </summary>
    public static class PCARS2_RaceStateFlags
    {
        public const int SRD_EVENT_TIME_OR_LAP_MASK = 0x8000;
        public const int SRD_EVENT_NUM_LAPS_MASK = 0x7FFF;
    }
}
