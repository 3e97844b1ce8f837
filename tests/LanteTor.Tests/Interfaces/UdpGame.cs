using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace LanteTor.Tests.Interfaces
{
    /// <summary>
    /// Readers bind the games' own ports, so every test that starts one runs in this collection.
    /// </summary>
    [CollectionDefinition("UDP", DisableParallelization = true)]
    public class UdpCollection
    {
    }

    /// <summary>
    /// Plays the game: sends datagrams to a reader's port on loopback and waits for its events.
    /// </summary>
    public static class UdpGame
    {
        public static void Send(int port, params byte[][] datagrams)
        {
            using (var client = new UdpClient())
            {
                foreach (var datagram in datagrams)
                {
                    client.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, port));
                }
            }
        }

        /// <summary>
        /// Waits up to five seconds for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            return SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5));
        }
    }
}
