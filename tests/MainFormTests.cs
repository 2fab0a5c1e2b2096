/*
 * Drives MainForm through TestEnvironment: private members are reached by reflection, and devices
 * are plugged in as folders on the simulated bus. WaitUntil and Pause pump this thread's window
 * messages while they poll. Each test builds fresh windows after changing
 * Properties.Settings.Default, so the checks read what a new window takes from the saved settings
 * and from UsbDeviceDetector's static device list. That list carries over from test to test, so
 * tests that plug in devices unplug them at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace UsbTranslator.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// Touching TestEnvironment runs its static constructor, which points the program at the
        /// temporary bus and port folders and turns AutoConnect off before any window is made.
        /// </summary>
        public MainFormTests()
        {
            TestEnvironment.Init();
        }

        /// <summary>
        /// Reads the form's private mapping field by reflection; the cast throws if the field has
        /// another type.
        /// </summary>
        private static Dictionary<string, Tuple<string, string>> Mapping(MainForm form)
        {
            return (Dictionary<string, Tuple<string, string>>)TestEnvironment.Private(form, "usbToSerialMapping");
        }

        [Fact]
        public void SavedPortsAndBaudRatesAreLoadedByTheNextWindow()
        {
            MainForm form = new MainForm();
            // Two devices with different ports and rates, so the comparison below would catch a
            // swapped or dropped entry.
            TestEnvironment.Private(form, "UpdateUsbToSerialMapping", "RA800 (SN: 1)", "COM3", "9600");
            TestEnvironment.Private(form, "UpdateUsbToSerialMapping", "RA800 (SN: 2)", "COM4", "115200");
            form.SaveSettings();

            // xUnit compares dictionaries entry by entry, so the new window must load both pairs
            // exactly; the Count check rules out both mappings being empty, which would also
            // compare equal.
            Assert.Equal(Mapping(form), Mapping(new MainForm()));
            Assert.Equal(2, Mapping(new MainForm()).Count);

            // Arrays of unequal length give an empty mapping.
            Properties.Settings.Default.BaudRates = new[] { "9600" };
            Assert.Empty(Mapping(new MainForm()));
        }

        [Fact]
        public void ARowIsAddedOnTheWindowsThreadAndConnectsAndDisconnectsItsDeviceAndPort()
        {
            // Serial 401 makes the folder 0EEA_1013_401, which matches the UsbDeviceBase built on
            // the next line and the row name RA800 (SN: 401).
            string folder = TestEnvironment.PlugIn(401);
            Assert.True(TestEnvironment.WaitUntil(() => UsbDeviceDetector.AvailableUsbDevices.Contains(new UsbDeviceBase(0x0EEA, 0x1013, "401"))));
            UsbTranslatorPanelControl panel = (UsbTranslatorPanelControl)TestEnvironment.Private(new MainForm(), "usbTranslatorPanelControl");
            Thread addedOn = null;
            // Records the thread that raised the event, so the test can require that the row is
            // added on the thread that made the window.
            panel.UsbToSerialControlAdded += control => addedOn = Thread.CurrentThread;
            // WaitUntil calls Application.DoEvents while polling, which lets calls sent to this
            // thread's window run.
            Assert.True(TestEnvironment.WaitUntil(() => null != panel.GetUsbToSerialControlByUsbDeviceName("RA800 (SN: 401)")));
            Assert.Same(Thread.CurrentThread, addedOn);
            UsbToSerialControl row = panel.GetUsbToSerialControlByUsbDeviceName("RA800 (SN: 401)");
            // The port's link in the ports folder; whether it exists shows whether the port is
            // exposed.
            string link = Path.Combine(TestEnvironment.VirtualPortsDir, row.SelectedSerialPortName);

            // The handler's sender and EventArgs are passed as null; the same handler connects
            // here and disconnects on the second click.
            TestEnvironment.Private(row, "ConnectButton_Click", null, null);
            Assert.Equal(UsbToSerialControl.ControlState.Connected, row.State);
            Assert.True(File.Exists(link));

            TestEnvironment.Private(row, "ConnectButton_Click", null, null);
            Assert.Equal(UsbToSerialControl.ControlState.Disconnected, row.State);
            Assert.False(File.Exists(link));
            // Unplug waits for the detector to drop the device, so later tests start without it.
            TestEnvironment.Unplug(folder);
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void AdvancedModeGivesARowPerDeviceAndSimpleModeOne(bool advancedMode, int rows)
        {
            string first = TestEnvironment.PlugIn(301), second = TestEnvironment.PlugIn(302);
            Properties.Settings.Default.AdvancedMode = advancedMode;
            // The window starts once both devices are known, as at a start with both plugged in.
            Assert.True(TestEnvironment.WaitUntil(() => 2 == UsbDeviceDetector.AvailableUsbDevices.Count));
            // The watcher's look reports each of the two; the second report may still be on its way.
            TestEnvironment.Pause(500);

            MainForm form = new MainForm();
            UsbTranslatorPanelControl panel = (UsbTranslatorPanelControl)TestEnvironment.Private(form, "usbTranslatorPanelControl");

            // Waits for at least the expected rows, then pauses and counts again, so a late extra
            // row would fail the test.
            Assert.True(TestEnvironment.WaitUntil(() => rows <= panel.Count));
            TestEnvironment.Pause(500);
            Assert.Equal(rows, panel.Count);
            // Sets AdvancedMode back to true, since the settings object is shared by every later
            // test in the run.
            Properties.Settings.Default.AdvancedMode = true;
            TestEnvironment.Unplug(first);
            TestEnvironment.Unplug(second);
        }
    }
}
