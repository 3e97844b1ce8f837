using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TelemetryEngine.Telemetry;
using TelemetryInterfaces.ACUDP.Packets;

namespace TelemetryInterfaces.ACUDP
{
    /// <summary>
    /// Assetto Corsa's remote telemetry (the console entry). The game sends nothing until asked:
    /// the reader sends a handshake to the console's port, and on the answer subscribes to car
    /// updates and lap (spot) events, which the game then sends back to the reader's socket.
    /// Stop dismisses the subscription.
    /// </summary>
    public class ACUDP_InterfaceReader : UDPInterfaceReaderBase
    {
        const int _OPERATION_HANDSHAKE_ = 0;
        const int _OPERATION_SUBSCRIBE_UPDATE_ = 1;
        const int _OPERATION_SUBSCRIBE_SPOT_ = 2;
        const int _OPERATION_DISMISS_ = 3;

        /// <summary>
        /// Until the game answers, the handshake is sent again at this interval.
        /// </summary>
        const int _HANDSHAKE_RETRY_MS_ = 2000;

        readonly ACUDP_HandshakeResponse _handshakeResponse = new ACUDP_HandshakeResponse();
        readonly ACUDP_RTCarInfo _carInfo = new ACUDP_RTCarInfo();
        readonly ACUDP_RTLap _lap = new ACUDP_RTLap();

        Timer _handshakeTimer;
        IPEndPoint _console;
        int _iHandshakesSent;
        volatile bool _bIsSubscribed;
        string _playerName;

        /// <summary>
        /// The console's remote telemetry port.
        /// </summary>
        public int ConsolePort { get; set; } = 9996;

        /// <summary>
        /// The reader's own port is any free one: the game answers to wherever the handshake came
        /// from.
        /// </summary>
        public ACUDP_InterfaceReader(GameInterfaces gameInterface, string gameName, string defaultPlayerName, IInterfaceLicensing licensing, string consoleIPAddress)
            : base(gameInterface, gameName, 0, defaultPlayerName, licensing, consoleIPAddress)
        {
        }

        /// <summary>
        /// Throws when the console's IP address is missing or invalid, before any port is opened.
        /// </summary>
        public override void Start()
        {
            if (_handshakeTimer != null) return;

            _console = new IPEndPoint(IPAddress.Parse(GameIPAddress ?? ""), ConsolePort);
            _bIsSubscribed = false;
            _iHandshakesSent = 0;
            base.Start();
            _handshakeTimer = new Timer(OnHandshakeTimer, null, 0, _HANDSHAKE_RETRY_MS_);
        }

        public override void Stop()
        {
            _handshakeTimer?.Dispose();
            _handshakeTimer = null;
            if (_bIsSubscribed)
            {
                SendOperation(_OPERATION_DISMISS_);
                _bIsSubscribed = false;
            }
            base.Stop();
        }

        /// <summary>
        /// Each handshake that went unanswered is reported before the next is sent.
        /// </summary>
        void OnHandshakeTimer(object state)
        {
            if (_bIsSubscribed) return;

            if (_iHandshakesSent++ > 0)
            {
                RaiseTelemetryFormatInvalid($"{GameName} at {_console} does not answer. Check the console's IP address and that the game is on track.");
            }
            SendOperation(_OPERATION_HANDSHAKE_);
        }

        /// <summary>
        /// Sends the handshaker struct: identifier (1), version (1) and the operation, 3 ints.
        /// A socket closed by Stop or a network that cannot be reached sends nothing.
        /// </summary>
        void SendOperation(int operationId)
        {
            var ms = new MemoryStream(12);
            var w = new BinaryWriter(ms);
            w.Write(1);
            w.Write(1);
            w.Write(operationId);
            try
            {
                Send(ms.ToArray(), _console);
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The game's datagrams are told apart by their length.
        /// </summary>
        protected override bool ProcessDatagram(MemoryStream ms, IPEndPoint remote)
        {
            var r = new BinaryReader(ms);
            if (ms.Length == ACUDP_HandshakeResponse._PACKET_SIZE_)
            {
                _handshakeResponse.Populate(r);
                _playerName = _handshakeResponse.DriverName;
                _telemetry.Car.CarName = _handshakeResponse.CarName;
                _telemetry.Track.TrackName = _handshakeResponse.TrackName;
                _telemetry.Track.VariationName = _handshakeResponse.TrackConfig;
                SendOperation(_OPERATION_SUBSCRIBE_UPDATE_);
                SendOperation(_OPERATION_SUBSCRIBE_SPOT_);
                _bIsSubscribed = true;
                return false;
            }
            else if (ms.Length == ACUDP_RTCarInfo._PACKET_SIZE_)
            {
                _carInfo.Populate(r);
                _carInfo.Update(_telemetry, _playerName);
                return true;
            }
            else if (ms.Length == ACUDP_RTLap._PACKET_SIZE_)
            {
                _lap.Populate(r);
                _lap.Update(_telemetry, _playerName);
                return true;
            }
            throw new InvalidDataException($"Unexpected datagram length {ms.Length}");
        }
    }
}
