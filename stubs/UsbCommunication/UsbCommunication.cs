// Stand-in for the measuring device's USB library (IA.Common.UsbCommunication and
// IA.Common.StandardCommunication), which, like the device, is not on these machines. The USB bus
// is simulated as the folder that USB_DEVICES_DIR names (default: a folder in the temp directory):
// a device is a sub-folder named <VID hex>_<PID hex>_<serial number>, such as 0EEA_1013_12345.
// Bytes appended to its file to-host are what the device reports; what the program sends is
// appended to from-host. Only the members that the program calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IA.Common.StandardCommunication;

namespace IA.Common.StandardCommunication
{
    /// <summary> The bytes of one command or report. </summary>
    public class Parameters
    {
        private readonly List<byte> bytes = new List<byte>();

        public void Clear() { bytes.Clear(); }

        public void CopyFrom(byte[] source, int index, int length) { bytes.AddRange(source.Skip(index).Take(length)); }

        public void CopyTo(byte[] destination, int index) { bytes.CopyTo(destination, index); }

        internal byte[] ToArray() { return bytes.ToArray(); }
    }
}

namespace IA.Common.UsbCommunication
{
    public delegate void EventReceiver(ushort command, Parameters parameters, Stream data, int dataLength);

    public class UsbCommunication
    {
        /// <summary> The reports of the device go to the receiver of this command, at most this many bytes a call. </summary>
        private const ushort REPORT_COMMAND = 0x270B;
        private const int PIECE_LENGTH = 30;

        private readonly ushort productId;
        private readonly Dictionary<ushort, EventReceiver> receivers = new Dictionary<ushort, EventReceiver>();
        private readonly object syncRoot = new object();
        private string deviceFolder;
        private long readPosition;
        private Timer timer;

        public event Action SurpriseRemoved;

        public UsbCommunication(ushort productId)
        {
            this.productId = productId;
        }

        public static string BusFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("USB_DEVICES_DIR");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "usb-devices");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public bool Connected { get { lock (syncRoot) return null != deviceFolder; } }

        /// <summary> The serial numbers of the attached devices with this product id. </summary>
        public long[] FindDevices()
        {
            return Devices().Select(d => d.Item2).ToArray();
        }

        public bool Connect(long serialNumber)
        {
            lock (syncRoot)
            {
                deviceFolder = Devices().Where(d => d.Item2 == serialNumber).Select(d => d.Item1).FirstOrDefault();
                if (null == deviceFolder) return false;
                string toHost = Path.Combine(deviceFolder, "to-host");
                readPosition = File.Exists(toHost) ? new FileInfo(toHost).Length : 0;
                // The timer hands itself to Poll, so a tick of an earlier connection is told apart.
                timer = new Timer(Poll);
                timer.Change(50, Timeout.Infinite);
                return true;
            }
        }

        public void Disconnect()
        {
            lock (syncRoot)
            {
                if (null != timer) timer.Dispose();
                timer = null;
                deviceFolder = null;
            }
        }

        public void SetEventReceiver(ushort command, EventReceiver receiver)
        {
            lock (syncRoot) receivers[command] = receiver;
        }

        public void SendCommand(ushort command, ref Parameters parameters)
        {
            lock (syncRoot)
            {
                if (null == deviceFolder) return;
                byte[] bytes = parameters.ToArray();
                using (FileStream stream = new FileStream(Path.Combine(deviceFolder, "from-host"), FileMode.Append))
                    stream.Write(bytes, 0, bytes.Length);
            }
        }

        private IEnumerable<Tuple<string, long>> Devices()
        {
            foreach (string folder in Directory.GetDirectories(BusFolder))
            {
                string[] parts = Path.GetFileName(folder).Split('_');
                ushort pid;
                long serialNumber;
                if (3 == parts.Length && ushort.TryParse(parts[1], NumberStyles.HexNumber, null, out pid) && productId == pid && long.TryParse(parts[2], out serialNumber))
                    yield return Tuple.Create(folder, serialNumber);
            }
        }

        /// <summary> Hands new reports to the receiver, and tells of a device whose folder went away. </summary>
        private void Poll(object state)
        {
            byte[] report = new byte[0];
            EventReceiver receiver;
            lock (syncRoot)
            {
                if (state != timer) return;
                if (!Directory.Exists(deviceFolder))
                {
                    timer.Dispose();
                    timer = null;
                    deviceFolder = null;
                    report = null;
                }
                else if (File.Exists(Path.Combine(deviceFolder, "to-host")))
                {
                    using (FileStream stream = new FileStream(Path.Combine(deviceFolder, "to-host"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        stream.Position = readPosition;
                        report = new byte[stream.Length - readPosition];
                        readPosition += stream.Read(report, 0, report.Length);
                    }
                }
                receivers.TryGetValue(REPORT_COMMAND, out receiver);
            }
            if (null == report)
            {
                Action handler = SurpriseRemoved;
                if (null != handler) handler();
                return;
            }
            for (int index = 0; index < report.Length && null != receiver; index += PIECE_LENGTH)
            {
                Parameters parameters = new Parameters();
                parameters.CopyFrom(report, index, Math.Min(PIECE_LENGTH, report.Length - index));
                receiver(REPORT_COMMAND, parameters, null, 0);
            }
            lock (syncRoot)
            {
                if (state == timer) timer.Change(50, Timeout.Infinite);
            }
        }
    }
}
