/*
 * Gathers network details for diagnostics: the host name, the local IPv4 address found by two
 * separate probes, and every adapter that has unicast addresses. One probe connects a UDP client
 * so the OS chooses a local endpoint; the other asks the OS directly which interface routes to a
 * remote address. The probes turn every exception into "?", and the diagnostics builder catches
 * errors per adapter, so whatever text was gathered is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LanteTor.Shared.Helpers
{
    public class NetworkInformationHelper
    {
        public NetworkInformationHelper()
        {

        }

        /// <summary>
        /// Asks the OS which local address it would use to reach remoteEndPoint, without sending
        /// anything, and returns that as an IPEndPoint.
        /// </summary>
        private IPEndPoint QueryRoutingInterface(Socket socket, IPEndPoint remoteEndPoint) {
            //SIO_ROUTING_INTERFACE_QUERY
            //https://docs.microsoft.com/en-au/previous-versions/windows/desktop/legacy/bb736550(v=vs.85)
            SocketAddress address = remoteEndPoint.Serialize();
            // SocketAddress exposes its bytes only by index, so the serialized address is copied
            // into a plain array for the IOControl call.
            var req = new byte[address.Size];
            for (int i = 0; i < address.Size; i++) {
                req[i] = address[i];
            }

            // The reply is written in the same layout as the request, so a buffer of the request's
            // size is used.
            var res = new byte[req.Length];

            // On success the OS fills res with the local address of the routing interface; a
            // failure throws and is left to the caller's catch.
            socket.IOControl(IOControlCode.RoutingInterfaceQuery, req, res);

            for (int i = 0; i < address.Size; i++) {
                address[i] = res[i];
            }


            // Rebuilding the endpoint from the overwritten bytes turns the OS reply back into an
            // IPEndPoint of the same address family.
            return (IPEndPoint) remoteEndPoint.Create(address);
        }


        /// <summary>
        /// The address the probes route towards (nothing is sent to it): the environment variable
        /// LANTETOR_NETWORK_PROBE_ADDRESS when set, else the address the probe names.
        /// </summary>
        private static string ProbeAddress(string defaultAddress)
        {
            return Environment.GetEnvironmentVariable("LANTETOR_NETWORK_PROBE_ADDRESS") ?? defaultAddress;
        }

        public string HostName
        {
            get
            {
                try
                {
                    // Any failure reading the machine name also yields "?".
                    return System.Environment.MachineName ?? "?";
                }
                catch(Exception ex) { return "?"; }
            }
        }

        private string GetIPAddress_BoundUdpClient()
        {
            try
            {
                // Building a UdpClient with a host and port connects the socket, and a UDP connect
                // sends no datagram, so LocalEndPoint then holds the local address the OS picked
                // for that route.
                UdpClient udpClient = new UdpClient(ProbeAddress("192.168.0.1"), 12345);
                return (udpClient.Client.LocalEndPoint as IPEndPoint)?.Address?.ToString() ?? "?";
            }
            catch (Exception ex) { return "?"; }
        }
        private string GetIPAddress_QueryRoutingInterface()
        {
            try
            {
                // Port 0 is enough because only the route matters; an unparsable override from the
                // environment variable throws here and yields "?".
                var endPoint = new IPEndPoint(IPAddress.Parse(ProbeAddress("200.50.200.50")), 0);
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                var outbountIp = QueryRoutingInterface(socket, endPoint);

                return outbountIp.Address.ToString();
            }
            catch (Exception ex) { return "?"; }
        }
        /// <summary>
        /// Each read runs the UDP probe again, so the value follows the current routes.
        /// </summary>
        public string DefaultIPAddress { get { return GetIPAddress_BoundUdpClient(); } }

        /// <summary>
        /// With bIncIPv6 false, IPv6 unicast addresses are dropped, and an adapter left with no
        /// addresses gets no section at all. Example: an adapter with only an IPv6 address appears
        /// only when bIncIPv6 is true.
        /// </summary>
        public string GetNetworkDiagnosticsString(bool bIncIPv6 = false)
        {
            string networkDiags = "";
            string iprng = "";
            try
            {
                networkDiags += "==============================\r\n";
                networkDiags += "HostName: " + HostName + "\r\n";
                networkDiags += "BoundClient IP: " + this.GetIPAddress_BoundUdpClient() + "\r\n";
                networkDiags += "QueryRoutingInterface IP: " + this.GetIPAddress_QueryRoutingInterface() + "\r\n";
                networkDiags += "==============================\r\n";
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface ni in interfaces)
                {
                    if (ni == null)
                        continue;

                    // A failure on one adapter is caught here, so the remaining adapters are still
                    // listed.
                    try
                    {
                        var ipProps = ni.GetIPProperties();
                        var addrs = ipProps.UnicastAddresses == null ? new List<UnicastIPAddressInformation>() : ipProps.UnicastAddresses.Where(e => bIncIPv6 || e.Address.AddressFamily != AddressFamily.InterNetworkV6).ToList();
                        if (addrs.Count > 0)
                        {
                            networkDiags += $"ADAPTER: {ni.Name}: {ni.Description} - {ni.NetworkInterfaceType} -> {ni.OperationalStatus}\r\n";

                            try
                            {
                                UnicastAddresses("UnicastAddresses", addrs);
                            }
                            catch (Exception ex) { }

                            networkDiags += "------------------------------\r\n";
                        }
                    }
                    catch (Exception ex2)
                    {
                    }
                }
            }
            catch (Exception ex)
            {

            }

            return networkDiags + iprng;

            // Appends to networkDiags captured from the enclosing method, so its lines land inside
            // the current adapter's section.
            void UnicastAddresses(string sectionName, List<UnicastIPAddressInformation> addresses)
            {
                try
                {
                    if (addresses == null)          { return; }
                    if (addresses.Count == 0)       { return; }

                    addresses.ForEach(e =>
                    {
                        networkDiags += $"  Addr: {e.Address} ({e.Address.AddressFamily})\r\n";
                    });
                }
                catch (Exception ex) { networkDiags += $"  Ex: {ex.Message}" + "\r\n"; }
            }
        }
    }
}
