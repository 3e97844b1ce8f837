using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TelemetryEngine.Telemetry;

namespace TelemetryInterfaces
{
    /// <summary>
    /// A reader that listens on the game's UDP port on this machine and hands each datagram to the
    /// game's decoder as its own exact-length stream.
    /// </summary>
    public abstract class UDPInterfaceReaderBase : InterfaceReaderBase
    {
        UdpClient _udpClient;
        Thread _receiveThread;

        /// <summary>
        /// The local port the game sends to.
        /// </summary>
        public int Port { get; }

        public override TelemetryInterfaceMethods TelemetryInterfaceMethod => TelemetryInterfaceMethods.UDP;

        protected UDPInterfaceReaderBase(GameInterfaces gameInterface, string gameName, int port, string defaultPlayerName, IInterfaceLicensing licensing, string gameIPAddress)
            : base(gameInterface, gameName, defaultPlayerName, licensing, gameIPAddress)
        {
            Port = port;
        }

        /// <summary>
        /// Binds the port and starts receiving; throws when the port cannot be opened.
        /// </summary>
        public override void Start()
        {
            if (_udpClient != null) return;

            _udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, Port));
            _receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = GameName + " UDP" };
            _receiveThread.Start(_udpClient);
            RaiseInterfaceStatus(true);
        }

        public override void Stop()
        {
            var client = _udpClient;
            if (client == null) return;

            _udpClient = null;
            client.Close();
            if (_receiveThread != Thread.CurrentThread) _receiveThread?.Join(1000);
            _receiveThread = null;
            RaiseInterfaceStatus(false);
        }

        /// <summary>
        /// Sends a datagram to the game (for games that are asked for their telemetry).
        /// </summary>
        protected void Send(byte[] data, IPEndPoint target)
        {
            _udpClient?.Send(data, data.Length, target);
        }

        void ReceiveLoop(object state)
        {
            var client = (UdpClient)state;
            while (true)
            {
                byte[] data;
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    data = client.Receive(ref remote);
                }
                catch (SocketException)
                {
                    // Closed by Stop, or a failed send's ICMP reply; only a closed socket ends the loop.
                    if (client.Client == null) return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                // Stop closed the socket: what a closed socket hands back is not the game's.
                if (_udpClient != client) return;

                ProcessReceived(data, remote);
            }
        }

        void ProcessReceived(byte[] data, IPEndPoint remote)
        {
            if (!IsLicensed)
            {
                RaiseTelemetryFormatInvalid($"{GameName} is not included in your licence.");
                return;
            }

            bool bApplied;
            try
            {
                using (var ms = new MemoryStream(data, 0, data.Length, false))
                {
                    bApplied = ProcessDatagram(ms, remote);
                }
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is EndOfStreamException)
            {
                RaiseTelemetryFormatInvalid($"The telemetry received is not in the format {GameName} is expected to send. Check the game's UDP telemetry format setting.");
                return;
            }

            if (bApplied) RaiseUpdate(IsLapBeingRepeated);
        }

        /// <summary>
        /// True while the game replays part of a lap (e.g. after a flashback).
        /// </summary>
        protected virtual bool IsLapBeingRepeated => false;

        /// <summary>
        /// Decodes one datagram and writes it into the model. Returns true when a frame was applied;
        /// throws InvalidDataException (or EndOfStreamException) for a datagram of the wrong format,
        /// leaving the model as it was.
        /// </summary>
        protected abstract bool ProcessDatagram(MemoryStream ms, IPEndPoint remote);
    }
}
