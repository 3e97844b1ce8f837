using System;
using System.IO;

using SelroLix.Shared;
using SelroLix.Shared.Logging;
using TelemetryInterfaces.F12023.Enums;
using TelemetryInterfaces.Helpers;

namespace TelemetryInterfaces.F12023.Packets
{
    /// <summary>
    /// One player's entry in the lobby list, 54 bytes on the wire: four bytes, a 48-byte name, then
    /// two bytes.
    /// </summary>
    public class F12023_Partial_LobbyInfoData
    {
        //
        // f1_2023 udp spec ...
        //
        private byte m_aiControlled;			        // uint8	        aiControlled	    Whether the vehicle is AI (1) or Human (0) controlled
        private byte m_teamId;					        // uint8	        teamId			    Team id - see appendix (255 if no team currently selected)
        private byte m_nationality;				        // uint8	        nationality		    Nationality of the driver
        private byte m_platform;				        // uint8	        platform		    1 = Steam, 3 = PlayStation, 4 = Xbox, 6 = Origin, 255 = unknown
        private byte[] m_name;                          // char[48]
        private byte m_carNumber;				        // uint8	        carNumber		    Car number of the player
        private byte m_readyStatus;				        // uint8	        readyStatus		    0 = not ready, 1 = ready, 2 = spectating

        //
        // Populate me...
        //
        public String Name { get; private set; } = string.Empty;

        //
        // Handle any interpretation
        //

        public void Populate(BinaryReader r)
        {
            m_aiControlled = r.ReadByte();				    // uint8	        aiControlled	    Whether the vehicle is AI (1) or Human (0) controlled
            m_teamId = r.ReadByte();					    // uint8	        teamId			    Team id - see appendix (255 if no team currently selected)
            m_nationality = r.ReadByte();				    // uint8	        nationality		    Nationality of the driver
            m_platform = r.ReadByte();				        // uint8	        platform		    1 = Steam, 3 = PlayStation, 4 = Xbox, 6 = Origin, 255 = unknown
            // Always 48 bytes, whatever the name's length, so the car number and ready status keep
            // their offsets.
            m_name = r.ReadBytes(48);                       // char[48]
            m_carNumber = r.ReadByte();				        // uint8	        carNumber		    Car number of the player
            m_readyStatus = r.ReadByte();				    // uint8	        readyStatus		    0 = not ready, 1 = ready, 2 = spectating
            // Decoded after all reads. Name stays string.Empty until the first Populate.
            Name = Utils.DecodeUTF8String(m_name);
        }

        private void DebugOutput(String message)
        {
        }
    }
}
