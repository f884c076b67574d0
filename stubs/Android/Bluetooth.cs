// Stand-in for Android's Bluetooth API (Android.Bluetooth): paired devices come from the
// BLUETOOTH_PAIRED setting ("name=host:port;name=host:port") and an RFCOMM link is a TCP
// connection to that host:port. BLUETOOTH_STATE ("on", the default, or "off") is the adapter's
// state when it is first asked for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothAdapter
    {
        BluetoothAdapter(bool enabled)
        {
            IsEnabled = enabled;
        }

        // Each app start reads the settings afresh, so a test can pair its own devices.
        public static BluetoothAdapter DefaultAdapter =>
            new BluetoothAdapter(Environment.GetEnvironmentVariable("BLUETOOTH_STATE") != "off");

        public bool IsEnabled { get; private set; }

        public bool Enable()
        {
            IsEnabled = true;
            return true;
        }

        // Empty while the adapter is off, as on Android.
        public ICollection<BluetoothDevice> BondedDevices =>
            !IsEnabled ? new List<BluetoothDevice>() :
            (Environment.GetEnvironmentVariable("BLUETOOTH_PAIRED") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split('='))
                .Select(pair => new BluetoothDevice(pair[0].Trim(), pair[1].Trim()))
                .ToList();
    }

    public class BluetoothDevice
    {
        readonly string address;

        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            this.address = address;
        }

        public string Name { get; }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(address);
    }

    public class BluetoothSocket
    {
        readonly string address;
        readonly TcpClient client = new TcpClient();
        bool closed;

        internal BluetoothSocket(string address)
        {
            this.address = address;
        }

        public bool IsConnected => client.Connected && !closed;

        public Stream InputStream => client.GetStream();

        public Stream OutputStream => client.GetStream();

        // Throws when nothing listens at the device's address, as Android's connect does.
        public Task ConnectAsync()
        {
            int colon = address.LastIndexOf(':');
            return client.ConnectAsync(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
        }

        public void Close()
        {
            closed = true;
            client.Close();
        }
    }
}
