/*
 * Tests UsbToSerialControl, a row with device, port and baud-rate choices, without a window or the
 * bus. Each test gets a new row whose four events append a short tag to raised. UserActs calls the
 * private handlers for a connect click and the two combo box commits by reflection. The checks
 * read which events each ControlState lets through and how SetAvailableNames treats the row's
 * wanted names.
 */
using System.Collections.Generic;
using Xunit;

namespace UsbTranslator.Tests
{
    public class UsbToSerialControlTests
    {
        private readonly UsbToSerialControl row = new UsbToSerialControl();
        private readonly List<string> raised = new List<string>();

        public UsbToSerialControlTests()
        {
            // Only the connect event records its arguments, so the tests can check which device,
            // port and rate it carries.
            row.ConnectButtonClicked += (control, device, port, baudRate) => raised.Add("Connect " + device + " " + port + " " + baudRate);
            row.DisconnectButtonClicked += (control, device, port, baudRate) => raised.Add("Disconnect");
            row.SelectedUsbDeviceChanged += (control, device, port, baudRate) => raised.Add("Device");
            row.SelectedBaudRateChanged += (control, device, port, baudRate) => raised.Add("BaudRate");
            // The wanted names are set before the lists are given; the last line lists A and COM5,
            // so the row starts with them selected.
            row.SelectedUsbDeviceName = "A";
            row.SelectedSerialPortName = "COM5";
            row.SelectedBaudRate = "9600";
            row.SetAvailableNames(new HashSet<string> { "A", "B" }, new HashSet<string> { "COM5" });
        }

        private void UserActs()
        {
            // The handlers' sender and EventArgs are passed as null.
            TestEnvironment.Private(row, "ConnectButton_Click", null, null);
            TestEnvironment.Private(row, "UsbDeviceComboBox_SelectionChangeCommitted", null, null);
            TestEnvironment.Private(row, "BaudRateComboBox_SelectionChangeCommitted", null, null);
        }

        [Fact]
        public void EachStateLetsItsOwnEventsThrough()
        {
            UserActs();
            // Disconnected: only the click raises an event, and both commits raise nothing.
            Assert.Equal(new[] { "Connect A COM5 9600" }, raised);

            raised.Clear();
            row.State = UsbToSerialControl.ControlState.Connected;
            UserActs();
            // Connected: the same click now raises Disconnect, and both commits raise their own
            // events.
            Assert.Equal(new[] { "Disconnect", "Device", "BaudRate" }, raised);

            raised.Clear();
            row.State = UsbToSerialControl.ControlState.Connecting;
            UserActs();
            row.State = UsbToSerialControl.ControlState.Disconnecting;
            UserActs();
            // Connecting and Disconnecting let none of the three actions through.
            Assert.Empty(raised);
        }

        [Fact]
        public void AutoConnectAndTheConnectButtonNeedADeviceAndAPort()
        {
            // No port is listed, so auto-connect raises nothing.
            row.SetAvailableNames(new HashSet<string> { "A" }, new HashSet<string>());
            row.DoAutoConnect();
            // The wanted device A is not listed, so the click below raises nothing either.
            row.SetAvailableNames(new HashSet<string> { "B" }, new HashSet<string> { "COM5" });
            TestEnvironment.Private(row, "ConnectButton_Click", null, null);
            Assert.Empty(raised);

            // With A and COM5 both listed, auto-connect raises connect with the row's set rate.
            row.SetAvailableNames(new HashSet<string> { "A" }, new HashSet<string> { "COM5" });
            row.DoAutoConnect();
            Assert.Equal(new[] { "Connect A COM5 9600" }, raised);
        }

        [Fact]
        public void ADisconnectedRowSelectsItsWantedNamesOnlyWhenListed()
        {
            // A is not listed, so the disconnected row selects no device rather than falling back
            // to B.
            row.SetAvailableNames(new HashSet<string> { "B" }, new HashSet<string> { "COM5" });
            Assert.Null(row.SelectedUsbDeviceName);

            row.SetAvailableNames(new HashSet<string> { "A", "B" }, new HashSet<string> { "COM5" });
            // Once A is listed again, the row goes back to its wanted name.
            Assert.Equal("A", row.SelectedUsbDeviceName);

            // A connected row keeps its lists and selection.
            row.State = UsbToSerialControl.ControlState.Connected;
            row.SetAvailableNames(new HashSet<string> { "B" }, new HashSet<string>());
            Assert.Equal("A", row.SelectedUsbDeviceName);
            Assert.Equal("COM5", row.SelectedSerialPortName);
        }
    }
}
