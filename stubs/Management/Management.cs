// Stand-in for WMI's device events (System.Management), which these machines lack: Mono's
// System.Management throws NotImplementedException at the first query. It watches the simulated
// USB bus of the device library's stand-in, the folder that USB_DEVICES_DIR names, and tells of
// each device folder (<VID hex>_<PID hex>_<serial number>) that appears or goes away in the form
// that Windows gives for a Win32_USBControllerDevice. Only the members that the program calls are
// here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IA.Common.UsbCommunication;

namespace System.Management
{
    public class WqlEventQuery
    {
        public string EventClassName { get; set; }
        public TimeSpan WithinInterval { get; set; }
        public string Condition { get; set; }
    }

    public class ConnectionOptions
    {
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) { Options = new ConnectionOptions(); }
        public ConnectionOptions Options { get; private set; }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;
        public ManagementBaseObject(Dictionary<string, object> properties) { this.properties = properties; }
        public object this[string propertyName] { get { return properties[propertyName]; } }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        public EventArrivedEventArgs(ManagementBaseObject newEvent) { NewEvent = newEvent; }
        public ManagementBaseObject NewEvent { get; private set; }
    }

    public class ManagementEventWatcher
    {
        private readonly WqlEventQuery query;
        private Timer timer;
        private HashSet<string> devices;

        public event EventHandler<EventArrivedEventArgs> EventArrived;

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query) { this.query = query; }

        public void Start()
        {
            devices = Devices();
            timer = new Timer(Look, null, query.WithinInterval, query.WithinInterval);
        }

        public void Stop()
        {
            if (null != timer) timer.Dispose();
            timer = null;
        }

        private static HashSet<string> Devices()
        {
            return new HashSet<string>(System.IO.Directory.GetDirectories(UsbCommunication.BusFolder).Select(System.IO.Path.GetFileName));
        }

        private void Look(object state)
        {
            HashSet<string> now = Devices(), changed;
            lock (this)
            {
                changed = new HashSet<string>(now);
                changed.SymmetricExceptWith(devices);
                devices = now;
            }
            foreach (string[] parts in changed.Select(name => name.Split('_')).Where(parts => 3 == parts.Length))
            {
                string dependent = "\\\\" + Environment.MachineName + "\\root\\cimv2:Win32_PnPEntity.DeviceID=\"USB\\\\VID_" + parts[0] + "&PID_" + parts[1] + "\\\\" + parts[2] + "\"";
                ManagementBaseObject target = new ManagementBaseObject(new Dictionary<string, object> { { "Dependent", dependent } });
                EventHandler<EventArrivedEventArgs> handler = EventArrived;
                if (null != handler) handler(this, new EventArrivedEventArgs(new ManagementBaseObject(new Dictionary<string, object> { { "TargetInstance", target } })));
            }
        }
    }
}
