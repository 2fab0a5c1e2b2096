/*
 * Tests the static UsbToSerialConnectionManager joining the simulated device RA800 (SN: 201) to
 * the virtual port COM14. xUnit builds a new instance for each test, so the field initializer
 * plugs the device in and the constructor connects it before every test. Each test then ends the
 * link its own way and unplugs the folder, so the next test can plug it in again.
 */
using System.IO;
using Xunit;

namespace UsbTranslator.Tests
{
    public class UsbToSerialConnectionManagerTests
    {
        /// <summary>
        /// Touching TestEnvironment here also runs its static set-up, which is why the constructor
        /// needs no Init call.
        /// </summary>
        private readonly string folder = TestEnvironment.PlugIn(201);
        private readonly string link = Path.Combine(TestEnvironment.VirtualPortsDir, "COM14");

        public UsbToSerialConnectionManagerTests()
        {
            // Runs before Connect, which must return true for each test to begin with a live link.
            UsbToSerialConnectionManager.ForceUsbDeviceAppeared();
            Assert.True(UsbToSerialConnectionManager.Connect("RA800 (SN: 201)", "COM14", "9600"));
        }

        [Fact]
        public void AConnectedDeviceAndPortPassBytesBothWaysUntilDisconnected()
        {
            using (FileStream application = TestEnvironment.OpenApplication("COM14"))
            {
                TestEnvironment.Write(application, 0x05, 0x31, 0x0D);
                // Polls the file length because forwarding happens in the background; three bytes
                // means the whole packet arrived.
                Assert.True(TestEnvironment.WaitUntil(() => 3 == TestEnvironment.FromHost(folder).Length));
                Assert.Equal(new byte[] { 0x05, 0x31, 0x0D }, TestEnvironment.FromHost(folder));

                TestEnvironment.Report(folder, 0x01, 0x45, 0x32, 0x0A);
                // Read waits up to three seconds on a separate task for all four bytes.
                Assert.Equal(new byte[] { 0x01, 0x45, 0x32, 0x0A }, TestEnvironment.Read(application, 4));
            }

            // Runs after the using block has closed the application's handle on the link.
            UsbToSerialConnectionManager.Disconnect("RA800 (SN: 201)", "COM14");
            Assert.False(UsbToSerialConnectionManager.Connected);
            Assert.False(File.Exists(link));
            TestEnvironment.Unplug(folder);
        }

        [Fact]
        public void UnpluggingAConnectedDeviceEndsTheLink()
        {
            TestEnvironment.Unplug(folder);

            // Nothing here disconnects, so the test polls until the manager drops the link itself.
            Assert.True(TestEnvironment.WaitUntil(() => !UsbToSerialConnectionManager.Connected));
            Assert.False(File.Exists(link));

            // The row may still ask for the lost link and the gone device.
            UsbToSerialConnectionManager.Disconnect("RA800 (SN: 201)", "COM14");
            // Both calls report failure for the gone device instead of throwing.
            Assert.False(UsbToSerialConnectionManager.Switch("RA800 (SN: 201)", "COM14"));
            Assert.False(UsbToSerialConnectionManager.Connect("RA800 (SN: 201)", "COM14", "9600"));
        }

        [Fact]
        public void SwitchingToADeviceThatIsGoneEndsTheLink()
        {
            // Serial 299 was never plugged in; the failed switch also ends the existing link, as
            // the checks below show.
            Assert.False(UsbToSerialConnectionManager.Switch("RA800 (SN: 299)", "COM14"));

            Assert.False(UsbToSerialConnectionManager.Connected);
            Assert.False(File.Exists(link));
            TestEnvironment.Unplug(folder);
        }
    }
}
