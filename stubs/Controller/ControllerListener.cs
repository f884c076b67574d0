// Stand-in for the controller device: one client at a time on a loopback TCP port (a new
// connection replaces the old one, as after the app reconnects). Each line received prints as
// "rx: LINE". A "status," line is answered with the status file as one line, read afresh each
// time; network, server and APN settings are kept in memory, written and read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Controller
{
    public class ControllerListener : IDisposable
    {
        readonly TcpListener listener;
        readonly string statusFile;
        readonly List<string> received = new List<string>();
        TcpClient client;

        public ControllerListener(int port, string statusFile)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.statusFile = statusFile;
        }

        // "SSID,PASSWORD,PORT", HOST and APN name; null until set.
        public string Network { get; set; }
        public string Server { get; set; }
        public string Apn { get; set; }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public List<string> Received
        {
            get { lock (received) return new List<string>(received); }
        }

        public void Start()
        {
            listener.Start();
            _ = AcceptLoop();
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient next;
                try
                {
                    next = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                lock (received)
                {
                    client?.Close();
                    client = next;
                }
                _ = Serve(next);
            }
        }

        async Task Serve(TcpClient connection)
        {
            try
            {
                var stream = connection.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    Console.WriteLine("rx: " + line);
                    lock (received)
                        received.Add(line);
                    string reply = Reply(line);
                    if (reply != null)
                    {
                        var bytes = Encoding.ASCII.GetBytes(reply + "\r\n");
                        await stream.WriteAsync(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
            connection.Close();
        }

        string Reply(string line)
        {
            if (line.StartsWith("status,"))
                return File.ReadAllText(statusFile).Replace("\r", "").Replace("\n", "");
            if (line.StartsWith("network,write,"))
                Network = line.Substring("network,write,".Length);
            else if (line.StartsWith("server,write,"))
                Server = line.Substring("server,write,".Length);
            else if (line.StartsWith("apn,write,"))
                Apn = line.Substring("apn,write,".Length);
            else if (line == "network,read" && Network != null)
                return "network," + Network;
            else if (line == "server,read" && Server != null)
                return "server," + Server;
            else if (line == "apn,read" && Apn != null)
                return "apn," + Apn;
            return null;
        }

        public void Dispose()
        {
            listener.Stop();
            lock (received)
                client?.Close();
        }
    }
}
