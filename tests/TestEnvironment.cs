using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UsbTranslator.Tests
{
    /// <summary> A simulated bus and port folder of the tests' own, and helpers to play the device and the serial application. </summary>
    static class TestEnvironment
    {
        public static readonly string UsbDevicesDir = Path.Combine(Path.GetTempPath(), "usb-translator-tests", Guid.NewGuid().ToString("N"), "usb");
        public static readonly string VirtualPortsDir = Path.Combine(Path.GetDirectoryName(UsbDevicesDir), "ports");

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("USB_DEVICES_DIR", UsbDevicesDir);
            Environment.SetEnvironmentVariable("VIRTUAL_PORTS_DIR", VirtualPortsDir);
            Directory.CreateDirectory(UsbDevicesDir);
            // Rows made by the tests' windows must not connect on their own.
            Properties.Settings.Default.AutoConnect = false;
        }

        /// <summary> Sets the environment up before a test class uses the program. </summary>
        public static void Init() { }

        /// <summary> Plugs in a device: its folder on the simulated bus. </summary>
        public static string PlugIn(long serialNumber)
        {
            string folder = Path.Combine(UsbDevicesDir, "0EEA_1013_" + serialNumber);
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Unplugs a device, and gives the program time to be told of it, so that no later window
        /// hears of it. A device that came and went between two looks of the watcher is never told of.
        /// </summary>
        public static void Unplug(string deviceFolder)
        {
            Directory.Delete(deviceFolder, true);
            UsbDeviceBase device = new UsbDeviceBase(0x0EEA, 0x1013, Path.GetFileName(deviceFolder).Split('_')[2]);
            WaitUntil(() => !UsbDeviceDetector.AvailableUsbDevices.Contains(device), 4000);
            Pause(300);
        }

        /// <summary> The device reports these bytes. </summary>
        public static void Report(string deviceFolder, params byte[] bytes)
        {
            using (FileStream stream = new FileStream(Path.Combine(deviceFolder, "to-host"), FileMode.Append)) stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary> What the program has sent to the device. </summary>
        public static byte[] FromHost(string deviceFolder)
        {
            string path = Path.Combine(deviceFolder, "from-host");
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        /// <summary> A serial application that opens the virtual port's link. </summary>
        public static FileStream OpenApplication(string serialPortName)
        {
            return new FileStream(Path.Combine(VirtualPortsDir, serialPortName), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        public static void Write(FileStream application, params byte[] bytes)
        {
            application.Write(bytes, 0, bytes.Length);
            application.Flush();
        }

        public static byte[] Read(FileStream application, int count)
        {
            byte[] bytes = new byte[count];
            Task reading = Task.Run(() => { for (int read = 0; read < count;) read += application.Read(bytes, read, count - read); });
            Assert.True(reading.Wait(3000), "the application got no bytes");
            return bytes;
        }

        /// <summary> Waits while the windows made on this thread take their calls. </summary>
        public static void Pause(int milliseconds)
        {
            WaitUntil(() => false, milliseconds);
        }

        /// <summary> Waits for the condition while the windows made on this thread take their calls. </summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            for (DateTime end = DateTime.Now.AddMilliseconds(milliseconds); !condition(); Thread.Sleep(50))
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
            }
            return true;
        }

        public static object Private(object target, string name, params object[] arguments)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            MethodInfo method = target.GetType().GetMethod(name, flags);
            return null != method ? method.Invoke(target, arguments) : target.GetType().GetField(name, flags).GetValue(target);
        }
    }
}
