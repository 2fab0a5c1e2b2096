using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace UsbTranslator
{
    /// <summary>
    /// One row of the main window: a USB device, the COM port it is bridged to, the baud rate, and
    /// a Connect/Disconnect button. Each event hands (this row, device name, port name, baud rate).
    /// </summary>
    public partial class UsbToSerialControl : UserControl
    {
        public enum ControlState { Connecting, Connected, Disconnecting, Disconnected }

        public event Action<UsbToSerialControl, string, string, string> ConnectButtonClicked;
        public event Action<UsbToSerialControl, string, string, string> DisconnectButtonClicked;
        public event Action<UsbToSerialControl, string, string, string> SelectedUsbDeviceChanged;
        public event Action<UsbToSerialControl, string, string, string> SelectedBaudRateChanged;

        private ControlState state = ControlState.Disconnected;
        /// <summary> The names to select whenever they are in the lists. </summary>
        private string wantedUsbDeviceName, wantedSerialPortName;

        public UsbToSerialControl()
        {
            InitializeComponent();
        }

        public ControlState State
        {
            get { return state; }
            set
            {
                state = value;
                ConnectButton.Text = ControlState.Connected == value ? "Disconnect" : "Connect";
                // While connecting or disconnecting nothing can be used; while connected the port
                // stays as it is, and the device and baud rate can still be switched.
                ConnectButton.Enabled = UsbDeviceComboBox.Enabled = BaudRateComboBox.Enabled =
                    ControlState.Connected == value || ControlState.Disconnected == value;
                SerialPortComboBox.Enabled = ControlState.Disconnected == value;
            }
        }

        public string SelectedUsbDeviceName
        {
            get { return (string)UsbDeviceComboBox.SelectedItem; }
            set { wantedUsbDeviceName = value; Select(UsbDeviceComboBox, value); }
        }

        public string SelectedSerialPortName
        {
            get { return (string)SerialPortComboBox.SelectedItem; }
            set { wantedSerialPortName = value; Select(SerialPortComboBox, value); }
        }

        public string SelectedBaudRate
        {
            get { return (string)BaudRateComboBox.SelectedItem; }
            set { Select(BaudRateComboBox, value); }
        }

        /// <summary>
        /// A disconnected row refills its lists and selects its wanted names only if they are in
        /// the new lists. A row that is connected, or on its way, keeps its lists and selection.
        /// </summary>
        public void SetAvailableNames(HashSet<string> usbDeviceNames, HashSet<string> serialPortNames)
        {
            this.InvokeIfRequired(control =>
            {
                if (ControlState.Disconnected != state) return;
                Fill(UsbDeviceComboBox, usbDeviceNames, wantedUsbDeviceName);
                Fill(SerialPortComboBox, serialPortNames, wantedSerialPortName);
            });
        }

        public void DoAutoConnect()
        {
            if (ControlState.Disconnected == state && null != SelectedUsbDeviceName && null != SelectedSerialPortName)
                Raise(ConnectButtonClicked);
        }

        private static void Fill(ComboBox comboBox, HashSet<string> names, string wantedName)
        {
            comboBox.Items.Clear();
            comboBox.Items.AddRange(names.OrderBy(name => name.Length).ThenBy(name => name).ToArray<object>());
            Select(comboBox, wantedName);
        }

        private static void Select(ComboBox comboBox, string name)
        {
            if (null != name && comboBox.Items.Contains(name)) comboBox.SelectedItem = name;
        }

        private void Raise(Action<UsbToSerialControl, string, string, string> handler)
        {
            if (null != handler) handler(this, SelectedUsbDeviceName, SelectedSerialPortName, SelectedBaudRate);
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            if (ControlState.Connected == state) Raise(DisconnectButtonClicked);
            else DoAutoConnect();
        }

        // Only the user's changes (SelectionChangeCommitted) count; they are wanted from now on,
        // and reach a live link only while the row is connected.
        private void UsbDeviceComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            wantedUsbDeviceName = SelectedUsbDeviceName;
            if (ControlState.Connected == state) Raise(SelectedUsbDeviceChanged);
        }

        private void SerialPortComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            wantedSerialPortName = SelectedSerialPortName;
        }

        private void BaudRateComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (ControlState.Connected == state) Raise(SelectedBaudRateChanged);
        }
    }
}
