// Stand-in for Xamarin.Essentials' Connectivity (package Xamarin.Essentials, whose served build
// only throws off a device), written from LanteTor's DashLayoutForm and CreateButtonMapPage: the
// connection profiles (Wi-Fi, Ethernet: the two LanteTor asks about) of this machine's network
// interfaces that are up, and a ConnectivityChanged event raised when the machine's network
// addresses or availability change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        private static readonly object _lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> _changed;

        /// <summary>
        /// The kinds of connection the machine has now (Wi-Fi, Ethernet), each once.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(e => e.OperationalStatus == OperationalStatus.Up)
                    .Select(e => ToProfile(e.NetworkInterfaceType))
                    .Where(e => e.HasValue)
                    .Select(e => e.Value)
                    .Distinct()
                    .ToList();
            }
        }

        /// <summary>
        /// Raised when the machine's network addresses or availability change.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (_lock)
                {
                    // The machine's network is watched only while someone listens.
                    if (_changed == null)
                    {
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
                    }
                    _changed += value;
                }
            }
            remove
            {
                lock (_lock)
                {
                    _changed -= value;
                    if (_changed == null)
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
                    }
                }
            }
        }

        private static void OnNetworkChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handler;
            lock (_lock)
            {
                handler = _changed;
            }
            handler?.Invoke(null, new ConnectivityChangedEventArgs(ConnectionProfiles));
        }

        /// <summary>
        /// The profile of an interface type; null for kinds other than Wi-Fi and Ethernet
        /// (loopback, tunnels...).
        /// </summary>
        private static ConnectionProfile? ToProfile(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionProfile.WiFi;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.GigabitEthernet:
                    return ConnectionProfile.Ethernet;
                default:
                    return null;
            }
        }
    }

    public enum ConnectionProfile
    {
        Ethernet,
        WiFi,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The kinds of connection the machine has after the change.
        /// </summary>
        public ConnectivityChangedEventArgs(IEnumerable<ConnectionProfile> connectionProfiles)
        {
            ConnectionProfiles = connectionProfiles;
        }

        /// <summary>
        /// The kinds of connection the machine has after the change.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }
}
