using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace UsbTranslator
{
    /// <summary>
    /// Holds one UsbToSerialControl per link, stacked top to bottom, and passes each row's requests
    /// on through its own events.
    /// </summary>
    public class UsbTranslatorPanelControl : UserControl
    {
        public event Action<UsbToSerialControl, string, string, string> ConnectButtonClicked;
        public event Action<UsbToSerialControl, string, string, string> DisconnectButtonClicked;
        public event Action<UsbToSerialControl, string, string, string> SelectedUsbDeviceChanged;
        public event Action<UsbToSerialControl, string, string, string> SelectedBaudRateChanged;
        public event Action<UsbToSerialControl> UsbToSerialControlAdded;

        private IContainer components;   
        private FlowLayoutPanel ConnectionsFlowLayoutPanel;
     
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ConnectionsFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // ConnectionsFlowLayoutPanel
            // 
            this.ConnectionsFlowLayoutPanel.AutoScroll = true;
            this.ConnectionsFlowLayoutPanel.AutoSize = true;
            this.ConnectionsFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ConnectionsFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.ConnectionsFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.ConnectionsFlowLayoutPanel.Name = "ConnectionsFlowLayoutPanel";
            this.ConnectionsFlowLayoutPanel.Size = new System.Drawing.Size(396, 103);
            this.ConnectionsFlowLayoutPanel.TabIndex = 0;
            this.ConnectionsFlowLayoutPanel.WrapContents = false;
            // 
            // UsbTranslatorPanelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ConnectionsFlowLayoutPanel);
            this.Name = "UsbTranslatorPanelControl";
            this.Size = new System.Drawing.Size(396, 103);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public UsbTranslatorPanelControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Pass this a new list of availableUsbDeviceNames whenever they change.  Unconnected
        /// UsbToSerial controls will update their drop down lists accordingly.
        /// </summary>
        public void AvailableNamesChangedHandler(HashSet<string> availableUsbDeviceNames, HashSet<string> availableSerialPortNames)
        {
            // Every child of the panel must be a UsbToSerialControl, or this cast throws
            // InvalidCastException. The same holds for the other loops here.
            foreach (UsbToSerialControl usbToSerialControl in this.ConnectionsFlowLayoutPanel.Controls)
            {
                usbToSerialControl.SetAvailableNames(availableUsbDeviceNames, availableSerialPortNames);
            }
        }

        /// <summary>
        /// Each row's events get the panel's handler lists as they stand at this call. Subscribe to
        /// the panel's events before adding rows, since handlers added later never reach existing
        /// rows.
        /// </summary>
        public void AddUsbToSerialControl(string usbDeviceName, string serialPortName, string baudRate, HashSet<string> availableUsbDeviceNames, HashSet<string> availableSerialPortNames)
        {
            UsbToSerialControl usbToSerialControl = new UsbToSerialControl();

            // Connect events that the new UsbToSerialControl can use to request a connect or
            // disconnect.  Also connect to the events that indicate the user has changed the
            // USB Device or Baud Rate and a disconnect will need to take place if the control
            // is already connected.
            usbToSerialControl.ConnectButtonClicked += this.ConnectButtonClicked;
            usbToSerialControl.DisconnectButtonClicked += this.DisconnectButtonClicked;
            usbToSerialControl.SelectedUsbDeviceChanged += this.SelectedUsbDeviceChanged;
            usbToSerialControl.SelectedBaudRateChanged += this.SelectedBaudRateChanged;

            // Give the UsbToSerialControl the names of the Serial Port and and USB Device that
            // will appear in the lists for their respecitive drop-down controls.  Set the
            // drop-downs to reflect the names that are sent to this function.  The function 
            // SetAvailableNames() will select a control only if the specified name exists in
            // the provided list of names.
            usbToSerialControl.SelectedUsbDeviceName = usbDeviceName;
            usbToSerialControl.SelectedSerialPortName = serialPortName;
            usbToSerialControl.SelectedBaudRate = baudRate;
            usbToSerialControl.SetAvailableNames(availableUsbDeviceNames, availableSerialPortNames);

            // Add the UsbToSerialControl to the FlowLayoutPanel that holds the controls.
            this.ConnectionsFlowLayoutPanel.Controls.Add(usbToSerialControl);
            // The new row starts disconnected, which also makes it a candidate for the fallback in
            // RemoveUsbToSerialControl.
            usbToSerialControl.State = UsbToSerialControl.ControlState.Disconnected;

            // Issue an event notifying that a UsbToSerialControl has been added and perhaps
            // should be synced with any other related controls.
            if (this.UsbToSerialControlAdded != null) UsbToSerialControlAdded(usbToSerialControl);
        }

        /// <summary>
        /// Removes at most one row. When several rows share the name, the last one in panel order
        /// is removed.
        /// </summary>
        public void RemoveUsbToSerialControl(string usbDeviceName)
        {
            UsbToSerialControl usbToSerialControlToRemove = null;

            foreach (UsbToSerialControl usbToSerialControl in this.ConnectionsFlowLayoutPanel.Controls)
            {
                if (usbDeviceName == usbToSerialControl.SelectedUsbDeviceName) usbToSerialControlToRemove = usbToSerialControl;
            }

            // No row uses that device name, so fall back to the last disconnected row. If every
            // row is connected, nothing is removed.
            if (null == usbToSerialControlToRemove)
            {
                foreach (UsbToSerialControl usbToSerialControl in this.ConnectionsFlowLayoutPanel.Controls)
                {
                    if (UsbToSerialControl.ControlState.Disconnected == usbToSerialControl.State) usbToSerialControlToRemove = usbToSerialControl;
                }
            }

            if (null != usbToSerialControlToRemove)
            {
                this.ConnectionsFlowLayoutPanel.Controls.Remove(usbToSerialControlToRemove);
                usbToSerialControlToRemove.Dispose();
            }
        }

        /// <summary>
        /// Returns the last matching row in panel order, or null when none matches.
        /// </summary>
        public UsbToSerialControl GetUsbToSerialControlByUsbDeviceName(string usbDeviceName)
        {
            UsbToSerialControl usbToSerialControlToReturn = null;

            foreach (UsbToSerialControl usbToSerialControl in this.ConnectionsFlowLayoutPanel.Controls)
            {
                if (usbDeviceName == usbToSerialControl.SelectedUsbDeviceName) usbToSerialControlToReturn = usbToSerialControl;
            }

            return usbToSerialControlToReturn;
        }

        public int Count
        {
            get { return this.ConnectionsFlowLayoutPanel.Controls.Count; }
        }
    }
}
