/*
 * Exercises UsbDevice and UsbDeviceDetector against the simulated bus, where a device is a folder.
 * Bytes the device reports are appended to its to-host file, and bytes the program sends land in
 * its from-host file. The tests check that outgoing data arrives whole, that incoming data is cut
 * into reports from a marker to a line end, and that the detector raises one appear and one
 * disappear event per folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace UsbTranslator.Tests
{
    public class UsbDeviceTests
    {
        public UsbDeviceTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void SendGoesOutInPiecesOfThirtyBytes()
        {
            string folder = TestEnvironment.PlugIn(101);
            // Serial 101 matches the folder PlugIn made; Connect must succeed before Send.
            UsbDevice device = new UsbDevice(0x0EEA, 0x1013, "101");
            Assert.True(device.Connect());
            // 70 bytes cover three pieces (30 + 30 + 10), so the equality shows the pieces are
            // written in order with nothing lost or padded.
            byte[] packet = Enumerable.Range(0, 70).Select(i => (byte)i).ToArray();

            device.Send(packet);

            Assert.Equal(packet, TestEnvironment.FromHost(folder));
            device.Disconnect();
            TestEnvironment.Unplug(folder);
        }

        [Fact]
        public void ReportsAreFramedFromTheMarkerToTheLineEnd()
        {
            string folder = TestEnvironment.PlugIn(102);
            UsbDevice device = new UsbDevice(0x0EEA, 0x1013, "102");
            List<byte[]> reports = new List<byte[]>();
            // The event may be raised off this thread, so adds are locked.
            device.PacketReceived += report => { lock (reports) reports.Add(report); };
            Assert.True(device.Connect());

            // Four bytes that start with the marker and end with 0x0A, the line end.
            byte[] shortReport = { 0x01, 0x45, 0x31, 0x0A };
            TestEnvironment.Report(folder, shortReport);
            Assert.True(TestEnvironment.WaitUntil(() => 1 == reports.Count));
            Assert.Equal(shortReport, reports[0]);

            // Over two pieces of the library: 30 bytes, then the rest.
            byte[] longReport = new byte[] { 0x01, 0x45 }.Concat(Enumerable.Repeat((byte)0x32, 37)).Concat(new byte[] { 0x0A }).ToArray();
            // 40 bytes (2 + 37 + 1): the first 30-byte piece has no line end, so the report must
            // be joined from both pieces.
            TestEnvironment.Report(folder, longReport);
            Assert.True(TestEnvironment.WaitUntil(() => 2 == reports.Count));
            Assert.Equal(longReport, reports[1]);

            // A piece that does not start with the marker is dropped.
            TestEnvironment.Report(folder, new byte[] { 0x33, 0x01, 0x45, 0x0A }.Concat(new byte[26]).Concat(shortReport).ToArray());
            // The dropped piece is 30 bytes (4 + 26 zeros), so shortReport starts the next piece
            // and is the only new report, even though the dropped piece held 0x01 0x45 and a line
            // end.
            Assert.True(TestEnvironment.WaitUntil(() => 3 == reports.Count));
            Assert.Equal(shortReport, reports[2]);

            device.Disconnect();
            TestEnvironment.Unplug(folder);
        }

        [Fact]
        public void PluggingAndUnpluggingIsDetectedOnce()
        {
            List<string> changes = new List<string>();
            // Filtering on serial 103 ignores events for devices that other tests plug in or
            // unplug late.
            System.Action<UsbDeviceBase> appeared = device => { if (103 == device.SerialNumber) lock (changes) changes.Add("appeared"); };
            System.Action<UsbDeviceBase> disappeared = device => { if (103 == device.SerialNumber) lock (changes) changes.Add("disappeared"); };
            UsbDeviceDetector.UsbDeviceAppeared += appeared;
            UsbDeviceDetector.UsbDeviceDisappeared += disappeared;

            string folder = TestEnvironment.PlugIn(103);
            Assert.True(TestEnvironment.WaitUntil(() => changes.Contains("appeared")));
            // Deleted directly rather than through Unplug, so the test's own wait is what sees the
            // disappear event.
            Directory.Delete(folder, true);
            Assert.True(TestEnvironment.WaitUntil(() => changes.Contains("disappeared")));
            // Exactly two entries in order; a repeated event from a later look of the watcher
            // would add a third.
            Assert.Equal(new[] { "appeared", "disappeared" }, changes);

            // The events are static, so the handlers are detached before later tests run.
            UsbDeviceDetector.UsbDeviceAppeared -= appeared;
            UsbDeviceDetector.UsbDeviceDisappeared -= disappeared;
        }
    }
}
