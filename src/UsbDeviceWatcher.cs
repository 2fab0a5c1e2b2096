/*
 * Raises UsbDeviceChanged with the vendor ID, product ID and instance ID whenever WMI reports a
 * creation, deletion or modification of a Win32_USBControllerDevice instance. The static
 * constructor builds the watcher, and events flow only between StartWatching and StopWatching.
 */
using System;
using System.Management;
using System.Text.RegularExpressions;
using System.Globalization;

namespace UsbTranslator
{
  public static class UsbDeviceWatcher
  {
    static UsbDeviceWatcher()
    {
      var usbClass = new WqlEventQuery();
      usbClass.EventClassName = "__InstanceOperationEvent";
      // WMI polls for these events every three seconds, so a notification can lag by up to that
      // interval.
      usbClass.WithinInterval = new TimeSpan(0, 0, 3);
      usbClass.Condition = @"TargetInstance ISA 'Win32_USBControllerDevice'";

      var scope = new ManagementScope("root\\CIMV2");
      scope.Options.EnablePrivileges = true; // sets required privilege

      eventWatcher = new ManagementEventWatcher(scope, usbClass);
      eventWatcher.EventArrived += EventArrived;
    }

    public static event Action<ushort, ushort, string> UsbDeviceChanged;

    public static void StartWatching()
    {
      eventWatcher.Start();
    }
    public static void StopWatching()
    {
      eventWatcher.Stop();
    }
    private static void EventArrived(object sender, EventArrivedEventArgs e)
    {
      string dependent = (e.NewEvent["TargetInstance"] as ManagementBaseObject)["Dependent"].ToString();
      string quotedDeviceId = dependent.Split('=')[1];
      string deviceId = quotedDeviceId.Trim('"');
      // The Dependent path escapes backslashes, so the pattern matches two literal backslashes at
      // each separator. For example, VID_1234&PID_ABCD gives vid 4660 and pid 43981.
      Regex regex = new Regex(@"^USB\\\\VID_([0-9A-F]{4})&PID_([0-9A-F]{4})\\\\(.*)$");
      try {
        Match match = regex.Match(deviceId);
        // If the ID does not match, the groups are empty, ushort.Parse throws FormatException, and
        // the event is dropped.
        ushort vid = ushort.Parse(match.Groups[1].Value, NumberStyles.HexNumber);
        ushort pid = ushort.Parse(match.Groups[2].Value, NumberStyles.HexNumber);
        string id = match.Groups[3].Value;
        if (null != UsbDeviceChanged) { UsbDeviceChanged(vid, pid, id); }
      }
      catch (FormatException) { }
    }

    private static ManagementEventWatcher eventWatcher = null;
  }
}
