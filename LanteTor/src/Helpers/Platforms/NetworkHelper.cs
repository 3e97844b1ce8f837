using System;
using System.Net;
using System.Net.Sockets;
using Xamarin.Essentials;

namespace LanteTor.Helpers.Platforms
{
    /// <summary>
    /// Platform network helpers.
    /// </summary>
    public static class NetworkHelper
    {
        /// <summary>
        /// iOS 14 asks the user for local network access only once the app sends on the local
        /// network, so a game's UDP telemetry would not arrive until then. On iOS this sends one
        /// broadcast byte to raise that prompt; other platforms need nothing.
        /// </summary>
        public static void iOS14NetworkPermissionsTrigger()
        {
            if (DeviceInfo.Platform != DevicePlatform.iOS)
                return;

            try
            {
                using (var client = new UdpClient())
                {
                    client.EnableBroadcast = true;
                    client.Send(new byte[] { 0 }, 1, new IPEndPoint(IPAddress.Broadcast, 20777));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
