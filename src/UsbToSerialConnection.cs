/*
 * Bridges a USB device and a virtual serial port: after Connect, each packet the device receives
 * is sent out the serial port, and each packet the port receives is sent to the device. One lock
 * guards both fields across Connect, Switch, Disconnect, the properties and the forwarding
 * handlers. Switch replaces only the USB side and keeps the serial port. Any failed step calls
 * Disconnect, which leaves both fields null. A lost USB connection is reported through
 * ConnectionLost with the device and the port name.
 */
using System;
using IA.Common.StandardCommunication;
using IA.Common.UsbCommunication;
using System.Diagnostics;
using VSPortLib;

namespace UsbTranslator
{
    /// <summary>
    /// Makes a connection between a USB device and the Compass 822 application
    /// by using a serial port as an intermediary.
    /// </summary>
    public class UsbToSerialConnection
    {
        /// <summary>
        /// Connect to the USB device, create a serial port if one doesn't already exist
        /// under the given name, and connect to it.  Return success or failure.
        /// </summary>
        public bool Connect(UsbDeviceBase usbDeviceBase, string serialPortName, int baudRate)
        {
            Trace.Assert(null != usbDeviceBase && !String.IsNullOrWhiteSpace(serialPortName));

            lock (syncRoot)
            {
                // Connect is valid only from a fully disconnected state, so calling it twice
                // without Disconnect trips this assertion.
                Trace.Assert(null == usbDevice && null == serialPort);

                usbDevice = new UsbDevice(usbDeviceBase.VendorId, usbDeviceBase.ProductId, usbDeviceBase.Descriptor);
                usbDevice.ConnectionLost += UsbConnectionLostHandler;
                // On failure, Disconnect clears the half-built state, including the ConnectionLost
                // subscription just added, so a later Connect passes the assertion above.
                if (!usbDevice.Connect())
                {
                    Disconnect();
                    return false;
                }

                serialPort = new VirtualSerialPort();
                if (!serialPort.Create(serialPortName))
                {
                    Disconnect();
                    return false;
                }

                serialPort.BaudRate = baudRate;

                //  Hook up the send/receive event handlers.
                usbDevice.PacketReceived += UsbDevicePacketReceivedHandler;
                // These handlers are attached only after both ends exist, so neither forwarding
                // handler can run while the other end is still null.
                serialPort.PacketReceived += SerialPortPacketReceivedHandler;
            }

            return true;
        }

        /// <summary>
        /// Switch the connection to an already open USB endpoint (on an already open USB device).
        /// </summary>
        public bool Switch(UsbDeviceBase usbDeviceBase)
        {
            Trace.Assert(null != usbDeviceBase);

            lock (syncRoot)
            {
                // Connected also requires usbDevice.Connected, so a switch after the device has
                // dropped returns false and changes nothing.
                if (!Connected) { return false; }

                //  Disconnect the old USB connection.
                usbDevice.PacketReceived -= UsbDevicePacketReceivedHandler;
                usbDevice.ConnectionLost -= UsbConnectionLostHandler;
                usbDevice.Disconnect();

                //  Connect to the new one.
                usbDevice = new UsbDevice(usbDeviceBase.VendorId, usbDeviceBase.ProductId, usbDeviceBase.Descriptor);
                usbDevice.ConnectionLost += UsbConnectionLostHandler;
                if (!usbDevice.Connect())
                {
                    // A failure here tears down the serial port too, so the caller must call
                    // Connect again rather than retry Switch.
                    Disconnect();
                    return false;
                }

                usbDevice.PacketReceived += UsbDevicePacketReceivedHandler;
            }

            return true;
        }
        
        public void Disconnect()
        {
            lock (syncRoot)
            {
                // Either field may be null, so Disconnect can clean up after a partial Connect or
                // run more than once. Handlers are detached before each object is released.
                if (null != serialPort)
                {
                    serialPort.PacketReceived -= SerialPortPacketReceivedHandler;
                    serialPort.Dispose();
                    serialPort = null;
                }

                if (null != usbDevice)
                {
                    usbDevice.PacketReceived -= UsbDevicePacketReceivedHandler;
                    usbDevice.ConnectionLost -= UsbConnectionLostHandler;
                    usbDevice.Disconnect();
                    usbDevice = null;
                }
            }
        }

        /// <summary>
        /// True if both the underlying serial port and the USB device are connected.
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (syncRoot)
                {
                    return null != usbDevice && usbDevice.Connected && null != serialPort;
                }
            }
        }

        public event Action<UsbDeviceBase, string> ConnectionLost;

        public UsbDeviceBase UsbDevice {
            get {
                lock (syncRoot) {
                    return usbDevice;
                }
            }
        }
        public string SerialPortName {
            get {
                lock (syncRoot) {
                    if (null == serialPort) {
                        return null;
                    }
                    return serialPort.CurrentSerialPortName;
                }
            }
        }
        /// <summary>
        /// Setting the rate while disconnected has no effect; Connect applies its own baudRate
        /// argument.
        /// </summary>
        public int BaudRate {
            set {
                lock (syncRoot) {
                    if (null != serialPort) {
                        serialPort.BaudRate = value;
                    }
                }
            }
        }
        private void UsbConnectionLostHandler()
        {
            // This is raised outside the lock. The arguments are read through the locking
            // properties, so they reflect the state at that moment and may be null after a
            // Disconnect.
            if (null != ConnectionLost)
            {
                ConnectionLost(UsbDevice, SerialPortName);
            }
        }
        private void UsbDevicePacketReceivedHandler(byte[] packet)
        {
            lock (syncRoot)
            {
                serialPort.Send(packet);
            }
        }
        private void SerialPortPacketReceivedHandler(byte[] packet)
        {
            lock (syncRoot)
            {
                usbDevice.Send(packet);
            }
        }
        private readonly object syncRoot = new object();
        private UsbDevice usbDevice;
        private VirtualSerialPort serialPort;
    }
}
