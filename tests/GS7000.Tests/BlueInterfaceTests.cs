/*
 * Exercises BlueInterface's connect and send calls with a TCP listener on the loopback address as
 * the far end of a paired device. Each test first sets the Bluetooth environment variables through
 * Paired so that the adapter reports exactly one bonded device pointing at the listener's port.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Bluetooth;
using Xunit;

namespace GS7000.Tests
{
    public class BlueInterfaceTests
    {
        /// <summary>
        /// Switches Bluetooth on and pairs a single device described as "name=host:port"; Single()
        /// throws unless exactly one bonded device results.
        /// </summary>
        static BluetoothDevice Paired(int port)
        {
            Environment.SetEnvironmentVariable("BLUETOOTH_STATE", "on");
            Environment.SetEnvironmentVariable("BLUETOOTH_PAIRED", "GS7000-Link=127.0.0.1:" + port);
            return BluetoothAdapter.DefaultAdapter.BondedDevices.Single();
        }

        [Fact]
        public async Task SendsLinesUpTo1024CharactersAndRefusesLonger()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which is then read back from LocalEndpoint.
            var socket = await BlueInterface.ConnectDevice(Paired(((IPEndPoint)listener.LocalEndpoint).Port));
            var reader = new StreamReader((await listener.AcceptTcpClientAsync()).GetStream());

            // 1025 characters plus the newline are refused, while 1023 plus the newline (1024 in
            // all) are sent.
            Assert.False(await BlueInterface.SendString(new string('x', 1025) + "\n", socket));
            Assert.True(await BlueInterface.SendString(new string('y', 1023) + "\n", socket));

            Assert.Equal(new string('y', 1023), await reader.ReadLineAsync());
            listener.Stop();
        }

        [Fact]
        public async Task ConnectWithoutListenerGivesNull()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port that was free but now has nothing accepting, so
            // the connect attempt must fail.
            listener.Stop();

            Assert.Null(await BlueInterface.ConnectDevice(Paired(port)));
        }
    }
}
