// Stand-in for the storage-ventilation controller device, on 127.0.0.1 instead of Bluetooth.
//   dotnet run --project stubs/Controller -- PORT STATUSFILE [SSID,PASSWORD,PORT [HOST [APN]]]
using System;
using System.Threading;

var controller = new Controller.ControllerListener(int.Parse(args[0]), args[1])
{
    Network = args.Length > 2 ? args[2] : null,
    Server = args.Length > 3 ? args[3] : null,
    Apn = args.Length > 4 ? args[4] : null
};
controller.Start();
Console.WriteLine("controller listening on 127.0.0.1:" + controller.Port);
Thread.Sleep(Timeout.Infinite);
