/*
 * Tests VirtualSerialPort, which exposes a named link in the ports folder that
 * TestEnvironment.OpenApplication opens as a serial application would. Bytes the application
 * writes are cut into packets from a start byte to an end byte and raised as events. Bytes the
 * port sends reach the application, and a name stays taken until its port is disposed.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace UsbTranslator.Tests
{
    public class VirtualSerialPortTests
    {
        private readonly List<byte[]> packets = new List<byte[]>();

        public VirtualSerialPortTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Create must return true for a free name; the handler locks the list because packets may
        /// arrive on another thread.
        /// </summary>
        private VirtualSerialPort Create(string name)
        {
            VirtualSerialPort port = new VirtualSerialPort();
            Assert.True(port.Create(name));
            port.PacketReceived += packet => { lock (packets) packets.Add(packet); };
            return port;
        }

        [Fact]
        public void PacketsFromTheApplicationAreFramedFromStartToEndByte()
        {
            using (VirtualSerialPort port = Create("COM21"))
            using (FileStream application = TestEnvironment.OpenApplication("COM21"))
            {
                // One packet: the 0x05 start byte, two data bytes and the 0x0D end byte.
                TestEnvironment.Write(application, 0x05, 0x31, 0x32, 0x0D);
                Assert.True(TestEnvironment.WaitUntil(() => 1 == packets.Count));
                Assert.Equal(new byte[] { 0x05, 0x31, 0x32, 0x0D }, packets[0]);

                // Bytes before a start byte are dropped; two packets in one write give two events.
                TestEnvironment.Write(application, 0x41, 0x42, 0x05, 0x33, 0x0D, 0x05, 0x34, 0x0D);
                // The stray 0x41 0x42 add nothing, so the two new packets bring the count from one
                // to three.
                Assert.True(TestEnvironment.WaitUntil(() => 3 == packets.Count));
                Assert.Equal(new byte[] { 0x05, 0x33, 0x0D }, packets[1]);
                Assert.Equal(new byte[] { 0x05, 0x34, 0x0D }, packets[2]);
            }
        }

        [Fact]
        public void SendReachesTheApplication()
        {
            using (VirtualSerialPort port = Create("COM22"))
            using (FileStream application = TestEnvironment.OpenApplication("COM22"))
            {
                port.Send(new byte[] { 0x01, 0x0D, 0x0A });
                // All three bytes must arrive as sent within Read's three-second limit.
                Assert.Equal(new byte[] { 0x01, 0x0D, 0x0A }, TestEnvironment.Read(application, 3));
            }
        }

        [Fact]
        public void APortNameIsTakenUntilItsPortIsDisposed()
        {
            VirtualSerialPort port = Create("COM13");
            // A created port shows up among the available serial port names.
            Assert.Contains("COM13", SerialPortDetector.GetAvailableSerialPortNames());
            // A second port cannot take a name that is already in use.
            Assert.False(new VirtualSerialPort().Create("COM13"));

            port.Dispose();
            Assert.Null(port.CurrentSerialPortName);
            // Dispose frees the name, so a new port can take COM13 again, and Create asserts that
            // it does.
            Create("COM13").Dispose();
        }
    }
}
