using Android.Bluetooth;
using Java.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GS7000
{
  public static class BlueInterface
  {
    public static bool btSendLockFlag = false;

    public static List<string> GetListOfPairedDevices(BluetoothAdapter btAdapter)
    {
      List<string> BTDeviceList = new List<string>();  // holds the list of devices to be returned

      int BTDeviceCount;
      ICollection<BluetoothDevice> BTDevices = btAdapter.BondedDevices;
      BTDeviceCount = BTDevices.Count;    // get the number of paired bluetooth devices to iterate through

      BluetoothDevice[] BTDeviceArray = new BluetoothDevice[BTDeviceCount]; // create an array of bluetooth devices
      BTDevices.CopyTo(BTDeviceArray, 0);

      for (int x = 0; x < BTDeviceCount; x++)       // add each of the bonded devices to the list
      {
        // Returns names in bonded-collection order, or an empty list when nothing is paired.
        BTDeviceList.Add(BTDeviceArray[x].Name);
      }

      return BTDeviceList;
    }

    public static async Task<BluetoothSocket> ConnectDevice(BluetoothDevice btDevice)
    {
      BluetoothSocket btSocket = null;
      try
      {
        // This is the standard Serial Port Profile UUID, needed for an RFCOMM serial link.
        btSocket = btDevice.CreateRfcommSocketToServiceRecord(UUID.FromString("00001101-0000-1000-8000-00805f9b34fb"));
        await btSocket.ConnectAsync();
      }
      catch
      {
        // Any creation or connect failure closes the socket and returns null, so callers must
        // check before sending.
        try
        {
          btSocket?.Close();
        }
        catch { }
        btSocket = null;
      }

      return btSocket;
    }

    public async static Task<bool> SendString(string s, BluetoothSocket btSocket)
    {
      int stringSize = s.Length;
      bool retVar = true;

      // Strings over 1024 characters are rejected; an empty string passes and writes zero bytes.
      if (stringSize > 1024)
      {
        // string is too long
        return false;
      }

      // this member prevents us from sending strings
      // while another string is being transmitted. 
      if (btSendLockFlag)
      {
        // The flag is never waited on in a loop: after 500 ms it is cleared and this send proceeds
        // regardless.
        await Task.Delay(500);
        btSendLockFlag = false;
      }

      // set the flag so that no other string
      // transmissions can interrupt this one

      try
      {
        btSendLockFlag = true;
        byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes(s);

        // ASCII yields exactly one byte per character, so s.Length equals the byte count;
        // non-ASCII characters still take one byte each.
        await btSocket.OutputStream.WriteAsync(sendBytes, 0, stringSize);
      }
      catch
      {
        retVar = false;
      }

      return retVar;
    }


  }

}
