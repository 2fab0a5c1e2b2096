/*
 * Lists the COM port names this program may use. The candidates are COM1 to COMn, minus the ports
 * the system reports that are not virtual ports known to the shared VSPortAxClass instance.
 */
using System.Collections.Generic;
using System.IO.Ports;
using VSPortLib;

namespace UsbTranslator
{
  public static class SerialPortDetector
  {
    public static HashSet<string> GetAvailableSerialPortNames(int maximumSerialPortName = 16)
    {
      var availableNames = new HashSet<string>();
      for (var i = 1; i <= maximumSerialPortName; i++)
      {
        availableNames.Add("COM" + i.ToString());
      }
      // Virtual ports stay in the result. With the default 16, system ports COM1 and COM5, and
      // COM5 virtual, the result is COM2 to COM16.
      availableNames.ExceptWith(RealSerialPortNames);
      return availableNames;
    }

    private static HashSet<string> VirtualSerialPortNames
    {
      get
      {
        var names = new HashSet<string>();
        for (var i = 0; i < serialPort.CountVirtualPort; i++)
        {
          names.Add(serialPort.EnumVirtualPort(i));
        }
        return names;
      }
    }
    private static HashSet<string> RealSerialPortNames
    {
      get
      {
        var names = new HashSet<string>(SerialPort.GetPortNames());
        names.ExceptWith(VirtualSerialPortNames);
        return names;
      }
    }

    private static VSPortAxClass serialPort = new VSPortAxClass();
  }
}
