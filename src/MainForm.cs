#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace UsbTranslator
{
    public partial class MainForm : Form
    {
        #region Private Fields

        private UsbTranslatorPanelControl usbTranslatorPanelControl = new UsbTranslatorPanelControl();
        /// <summary>
        /// Device name to (serial port name, baud rate), both kept as the strings shown in the UI.
        /// </summary>
        private Dictionary<string, Tuple<string, string>> usbToSerialMapping = new Dictionary<string, Tuple<string, string>>();

        #endregion

        #region CTOR (Constructor)

        public MainForm()
        {
            Trace.WriteLine("INFO: UsbComAdapter version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString());

            InitializeComponent();

            Disposed += MainForm_Disposed;

            // NOTE: If the following line is in InitializeComponent() then it will (temporarily?) be removed whenever the form is viewed via the designer!
            //       As a result the designer will not display controls added that way so we add it here instead.
            usbTranslatorPanelControl.Dock = DockStyle.Fill;
            Controls.Add(usbTranslatorPanelControl);
            // BringToFront puts the panel first in the z-order, so its Fill docking gets the space
            // left by the menu and status strips.
            usbTranslatorPanelControl.BringToFront();

            // Load back user settings.
            LoadSettings();

            SetMainFormHeight(AdvancedModeToolStripMenuItem.Checked ? 3 : 1);

            // Wire button events.
            usbTranslatorPanelControl.ConnectButtonClicked += ConnectButtonClickedHandler;
            usbTranslatorPanelControl.DisconnectButtonClicked += DisconnectButtonClickedHandler;
            usbTranslatorPanelControl.SelectedUsbDeviceChanged += SelectedUsbDeviceChangedHandler;
            usbTranslatorPanelControl.SelectedBaudRateChanged += SelectedBaudRateChangedHandler;

            usbTranslatorPanelControl.UsbToSerialControlAdded += UsbToSerialControlAddedHandler;

            UsbToSerialConnectionManager.AvailableNamesChanged += usbTranslatorPanelControl.AvailableNamesChangedHandler;
            UsbToSerialConnectionManager.UsbDeviceAppeared += UsbDeviceAppearedHandler;
            UsbToSerialConnectionManager.UsbDeviceDisappeared += UsbDeviceDisappearedHandler;

            // The handle exists before the devices are reported, so that their handlers invoke
            // onto this thread.
            CreateHandle();

            // Retrieve list of currently connected USB devices.
            Task task = new Task(() =>
            {
                UsbToSerialConnectionManager.ForceUsbDeviceAppeared();
            });
            task.Start();
        }

        #endregion

        #region Public Methods


        public void ShowAsTopMost()
        {
            Show();
            WindowState = FormWindowState.Normal;
            TopMost = true;
            // Raising TopMost to true first brings the window above all others; it is then reset
            // to the menu setting, so it stays on top only when Always on Top is checked.
            TopMost = AlwaysOnTopToolStripMenuItem.Checked;
        }

        #endregion

        #region Event Handlers

        // Only called from UI thread - no need to invoke.
        private void ConnectButtonClickedHandler(UsbToSerialControl usbToSerialControl, string usbDeviceName, string serialPortName, string baudRate)
        {
            // Connect runs synchronously on the UI thread, so the Connecting state lasts only for
            // this call.
            usbToSerialControl.State = UsbToSerialControl.ControlState.Connecting;

            // Only a successful connection is remembered for the device's next appearance.
            if (UsbToSerialConnectionManager.Connect(usbDeviceName, serialPortName, baudRate))
            {
                UpdateUsbToSerialMapping(usbDeviceName, serialPortName, baudRate);
                usbToSerialControl.State = UsbToSerialControl.ControlState.Connected;
            }
            else
            {
                usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnected;
            }
        }

        // Only called from UI thread - no need to invoke.
        private void DisconnectButtonClickedHandler(UsbToSerialControl usbToSerialControl, string usbDeviceName, string serialPortName, string baudRate)
        {
            usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnecting;
            UsbToSerialConnectionManager.Disconnect(usbDeviceName, serialPortName);
            usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnected;
        }

        // Only called from UI thread - no need to invoke.
        private void SelectedUsbDeviceChangedHandler(UsbToSerialControl usbToSerialControl, string usbDeviceName, string serialPortName, string baudRate)
        {
            // The mapping follows a switch only on success. On failure the control is shown
            // Disconnected.
            if (UsbToSerialConnectionManager.Switch(usbDeviceName, serialPortName))
            {
                UpdateUsbToSerialMapping(usbDeviceName, serialPortName, baudRate);
            }
            else
            {
                usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnected;
            }
        }

        // Only called from UI thread - no need to invoke.
        private void SelectedBaudRateChangedHandler(UsbToSerialControl usbToSerialControl, string usbDeviceName, string serialPortName, string baudRate)
        {
            // baudRate must be a decimal integer string; int.Parse throws otherwise. The mapping
            // is updated only if the manager accepts the rate.
            if (UsbToSerialConnectionManager.SetBaudRate(usbDeviceName, serialPortName, int.Parse(baudRate)))
            {
                UpdateUsbToSerialMapping(usbDeviceName, serialPortName, baudRate);
            }
        }

        private void UsbToSerialControlAddedHandler(UsbToSerialControl usbToSerialControl)
        {
            // Auto connect applies to each control as it is added, not to controls already
            // present.
            if (AutoConnectToolStripMenuItem.Checked)
            {
                usbToSerialControl.DoAutoConnect();
            }
        }

        private void UsbDeviceAppearedHandler(
            string usbDeviceName,
            string serialPortName,
            string baudRate,
            HashSet<string> availableUsbDeviceNames,
            HashSet<string> availableSerialPortNames)
        {
            // Invoke is synchronous, so the worker thread waits until the UI thread has rerun this
            // handler with the same arguments.
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    UsbDeviceAppearedHandler(
                        usbDeviceName,
                        serialPortName,
                        baudRate,
                        availableUsbDeviceNames,
                        availableSerialPortNames);
                }));
            }
            else
            {
                // A saved port is restored only if it is among the available ports. The saved baud
                // rate is restored whenever the device has an entry.
                if (usbToSerialMapping.ContainsKey(usbDeviceName))
                {
                    if (availableSerialPortNames.Contains(usbToSerialMapping[usbDeviceName].Item1))
                    {
                        serialPortName = usbToSerialMapping[usbDeviceName].Item1;
                    }

                    baudRate = usbToSerialMapping[usbDeviceName].Item2;
                }

                // Only add a new control if: we are in "Advanced Mode" or the number of controls is zero (i.e. we are in "Simple Mode" and
                // the first volatile device has appeared).
                if (AdvancedModeToolStripMenuItem.Checked || usbTranslatorPanelControl.Count == 0)
                {
                    usbTranslatorPanelControl.AddUsbToSerialControl(
                        usbDeviceName,
                        serialPortName,
                        baudRate,
                        availableUsbDeviceNames,
                        availableSerialPortNames);
                }
            }
        }

        private void UsbDeviceDisappearedHandler(
            string usbDeviceName)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    UsbDeviceDisappearedHandler(usbDeviceName);
                }));
            }
            else
            {
                if (AdvancedModeToolStripMenuItem.Checked)
                {
                    // In "Advanced Mode" remove the control when the device disappears.
                    usbTranslatorPanelControl.RemoveUsbToSerialControl(usbDeviceName);
                }
                else
                {
                    // Can return null when no control exists for the device.
                    UsbToSerialControl usbToSerialControl = usbTranslatorPanelControl.GetUsbToSerialControlByUsbDeviceName(usbDeviceName);

                    // If there is a connected control for this device, we need to reflect that it is now disconnected.
                    if (usbToSerialControl != null && UsbToSerialControl.ControlState.Connected == usbToSerialControl.State)
                    {
                        usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnected;
                    }

                    // In "Simple Mode" remove the last control when the last device disappears.
                    if (0 == UsbToSerialConnectionManager.Count)
                    {
                        usbTranslatorPanelControl.RemoveUsbToSerialControl(usbDeviceName);
                    }
                }
            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the form instead. ShowAsTopMost is the way back, restoring it to
            // Normal.
            if (FormWindowState.Minimized == WindowState)
            {
                Hide();
            }
        }

        #endregion


        #region Event Headers

        public event Action ExitRequest;

        #endregion

        #region Overridden Methods

        /// <summary>
        /// A user close hands the whole-app exit to the ExitRequest subscriber, and base is not
        /// called on that path. Other close reasons go to base. Answering No cancels the close and
        /// leaves connections up.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs args)
        {
            // If the user is trying to close the form.
            if (CloseReason.UserClosing == args.CloseReason)
            {
                // If there are connected usb to serial devices then ask to disconnect.
                if (UsbToSerialConnectionManager.Connected)
                {
                    DialogResult result = MessageBox.Show(
                        "At least one device is connected to a COM port. Do you want to disconnect and exit.",
                        "Disconnect and exit?",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);

                    if (DialogResult.No == result)
                    {
                        args.Cancel = true;
                        return;
                    }
                }

                // Tell the "parent" (i.e. the tray) we want to exit the whole app.
                if (null != ExitRequest)
                    ExitRequest();
            }
            else
            {
                base.OnFormClosing(args);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Connections are torn down through the manager when the form is disposed.
        /// </summary>
        private void MainForm_Disposed(object sender, EventArgs e)
        {
            UsbToSerialConnectionManager.Dispose();
        }

        private void AdvancedModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The toggle stays even if the user answers No. The device handlers read Checked
            // directly, and SaveSettings persists it.
            AdvancedModeToolStripMenuItem.Checked = !AdvancedModeToolStripMenuItem.Checked;

            DialogResult result = MessageBox.Show(
                "Changing this setting requires the USB Com Adapter to be restarted. All connections will be disconnected!\r\n\r\nExit USB Com Adapter now?",
                "Exit USB Com Adapter?",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1);

            if (DialogResult.Yes == result && null != ExitRequest)
                ExitRequest();
        }

        private void AlwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AlwaysOnTopToolStripMenuItem.Checked = !AlwaysOnTopToolStripMenuItem.Checked;
            TopMost = AlwaysOnTopToolStripMenuItem.Checked;
        }

        private void AutoConnectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutoConnectToolStripMenuItem.Checked = !AutoConnectToolStripMenuItem.Checked;
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (null != ExitRequest)
                ExitRequest();
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutForm DialogAbout = new AboutForm())
            {
                DialogAbout.TopMost = TopMost;
                DialogAbout.StartPosition = FormStartPosition.CenterParent;

                DialogAbout.ShowDialog();
            }
        }

        private void LoadSettings()
        {
            AdvancedModeToolStripMenuItem.Checked = Properties.Settings.Default.AdvancedMode;
            AlwaysOnTopToolStripMenuItem.Checked = TopMost = Properties.Settings.Default.AlwaysOnTop;
            AutoConnectToolStripMenuItem.Checked = Properties.Settings.Default.AutoConnect;

            try
            {
                // All three arrays must exist and have equal length; otherwise the mapping stays
                // empty. A duplicate device name makes Add throw, which lands in the catch.
                if (null != Properties.Settings.Default.UsbDevices &&
                    null != Properties.Settings.Default.SerialPorts &&
                    null != Properties.Settings.Default.BaudRates &&
                    Properties.Settings.Default.UsbDevices.Length == Properties.Settings.Default.SerialPorts.Length &&
                    Properties.Settings.Default.UsbDevices.Length == Properties.Settings.Default.BaudRates.Length)
                {
                    for(int i = 0; i < Properties.Settings.Default.UsbDevices.Length; i++)
                    {
                        usbToSerialMapping.Add(Properties.Settings.Default.UsbDevices[i],
                            new Tuple<string, string>(Properties.Settings.Default.SerialPorts[i], Properties.Settings.Default.BaudRates[i]));
                    }
                }
            }
            catch
            {
                Trace.WriteLine("ERROR: Failed to load UsbToSerialMapping.");
                
                // Entries added before the failure are discarded, so a broken setting never leaves
                // a partial mapping.
                usbToSerialMapping = new Dictionary<string, Tuple<string, string>>();
            }
        }

        public void SaveSettings()
        {
            Properties.Settings.Default.AdvancedMode = AdvancedModeToolStripMenuItem.Checked;
            Properties.Settings.Default.AlwaysOnTop = AlwaysOnTopToolStripMenuItem.Checked;
            Properties.Settings.Default.AutoConnect = AutoConnectToolStripMenuItem.Checked;

            // Three parallel arrays aligned by index n. Entry i of each describes the same device.
            Properties.Settings.Default.UsbDevices = new string[usbToSerialMapping.Count];
            Properties.Settings.Default.SerialPorts = new string[usbToSerialMapping.Count];
            Properties.Settings.Default.BaudRates = new string[usbToSerialMapping.Count];

            int n = 0;
            foreach (string usbDeviceName in usbToSerialMapping.Keys)
            {
                Properties.Settings.Default.UsbDevices[n] = usbDeviceName;
                Properties.Settings.Default.SerialPorts[n] = usbToSerialMapping[usbDeviceName].Item1;
                Properties.Settings.Default.BaudRates[n] = usbToSerialMapping[usbDeviceName].Item2;

                n++;
            }

            Properties.Settings.Default.Save();
        }

        private void SetMainFormHeight(int numberOfVisibleUsbToSerialControls)
        {
            // Created only to read the default size and margins of one row.
            UsbToSerialControl usbToSerialControl = new UsbToSerialControl();

            // The width is (width of form) - (width of panel) + (width of UsbToSerialControl + margin.)
            int width = Size.Width - usbTranslatorPanelControl.Width + usbToSerialControl.Size.Width + usbToSerialControl.Margin.Left + usbToSerialControl.Margin.Right;

            // The height is (height of form) - (height of panel) + (height of number of UsbToSerialControls [i.e. including margins])
            int height = Size.Height - usbTranslatorPanelControl.Height + numberOfVisibleUsbToSerialControls * (usbToSerialControl.Size.Height + usbToSerialControl.Margin.Top + usbToSerialControl.Margin.Bottom);

            // More than one row can overflow the panel, so room is kept for its vertical scroll
            // bar.
            if (1 < numberOfVisibleUsbToSerialControls)
            {
                // If we have more than one control we'll have to take the scroll bar into account.
                width += SystemInformation.VerticalScrollBarWidth;
            }

            Size = new System.Drawing.Size(width, height);
        }

        /// <summary>
        /// Keyed by device name, so the last connect, switch or baud change for a name wins.
        /// </summary>
        private void UpdateUsbToSerialMapping(string usbDeviceName, string serialPortName, string baudRate)
        {
            Tuple<string, string> serialPortNameAndBaudRate = new Tuple<string, string>(serialPortName, baudRate);

            // Update the usbToSerialMapping so the next time a USB device with the same name appears it's automatically connected to the same COM port..
            if (usbToSerialMapping.ContainsKey(usbDeviceName))
            {
                usbToSerialMapping[usbDeviceName] = serialPortNameAndBaudRate;
            }
            else
            {
                usbToSerialMapping.Add(usbDeviceName, serialPortNameAndBaudRate);
            }
        }

        #endregion
    }
}
