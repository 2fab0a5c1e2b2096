using IA.Common.StandardCommunication;
using IA.Common.UsbCommunication;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UsbTranslator
{
    public class UsbDeviceBase
    {
        public readonly ushort VendorId;

        public readonly ushort ProductId;

        public readonly string Descriptor;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vendorId">vendor id</param>
        /// <param name="productId">product id</param>
        /// <param name="descriptor">the descriptor is the serial number converted to a string</param>
        public UsbDeviceBase(ushort vendorId, ushort productId, string descriptor)
        {
            this.VendorId = vendorId;
            this.ProductId = productId;
            this.Descriptor = descriptor;
        }

        /// <summary>
        /// This is the serial number of the device you have connected to.
        /// </summary>
        public long SerialNumber
        {
            get
            {
                long serialNumber = 0;
                // A descriptor that does not parse as a number gives 0, so all such devices
                // compare equal to each other.
                try { serialNumber = long.Parse(this.Descriptor); }
                catch (Exception) { }
                return serialNumber;
            }
        }

        public override string ToString()
        {
            return "RA800 (SN: " + this.SerialNumber + ")";
        }

        /// <summary>
        /// Compare objects
        /// </summary>
        /// <param name="obj">other object</param>
        /// <returns>equal?</returns>
        public override bool Equals(object obj)
        {
            UsbDeviceBase other = obj as UsbDeviceBase;
            if (null == other) return false;
            else return this.SerialNumber == other.SerialNumber;
        }

        /// <summary>
        /// Compare usb devices
        /// </summary>
        /// <param name="usbDevice">other usb device</param>
        /// <returns>Equal?</returns>
        public bool Equals(UsbDeviceBase usbDevice)
        {
            if (null == usbDevice) return false;
            else return this.SerialNumber == usbDevice.SerialNumber;
        }

        /// <summary>
        /// Hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // Derived from ToString, which holds only the serial number, so equal devices give
            // equal hash codes.
            return this.ToString().GetHashCode();
        }
    }


    public class UsbDevice : UsbDeviceBase
    {
        public event Action<byte[]> PacketReceived;
        public event Action ConnectionLost;

        private UsbCommunication usbCommunication;

        /// <summary>
        /// Used when USB reporting mode is used on the RA800
        /// </summary>
        readonly List<byte> START_BYTES = new List<byte>() { 0x01, 0x45 };

        /// <summary>
        /// Termination characters for USB reporting
        /// </summary>
        readonly List<byte> END_BYTES = new List<byte>() { 0x0A, 0x0D };

        private List<byte> receiveBuffer;
        private object receiveBufferLock = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public UsbDevice(ushort vendorId, ushort productId, string descriptor)
            : base(vendorId, productId, descriptor)
        {
            this.usbCommunication = new UsbCommunication(productId);
            this.usbCommunication.SetEventReceiver(0x270b, this.Receive);
            this.usbCommunication.SurpriseRemoved += this.SurpriseRemoved;
        }

        /// <summary>
        /// Connect a USB device
        /// </summary>
        /// <returns>Result</returns>
        public bool Connect()
        {
            // Returns false both when already connected and when the connect attempt fails.
            if (false == this.usbCommunication.Connected && true == usbCommunication.Connect(this.SerialNumber)) return true;
            return false;
        }

        /// <summary>
        /// Disconnect the USB device
        /// </summary>
        public void Disconnect()
        {
            if (true == usbCommunication.Connected) usbCommunication.Disconnect();
        }

        /// <summary>
        /// Connection state
        /// </summary>
        public bool Connected
        {
            get { return usbCommunication.Connected; }
        }

        /// <summary>
        /// Send a packet
        /// </summary>
        /// <param name="packet">packet to be send</param>
        public void Send(byte[] packet)
        {
            Parameters parameters = new Parameters();
            int index = 0;
            while (index < packet.Length)
            {
                // Splits the packet into pieces of at most 0x1E (30) bytes; a 70-byte packet goes
                // out as 30, 30 and 10. An empty packet sends nothing.
                int length = (packet.Length - index) <= 0x1E ? (packet.Length - index) : 0x1E;

                // One Parameters object is reused, so it is cleared before each piece.
                parameters.Clear();
                parameters.CopyFrom(packet, index, length);
                this.usbCommunication.SendCommand(0x270A, ref parameters);
                index += length;
            }
        }

        /// <summary>
        /// Clear receive Buffer
        /// </summary>
        public void ClearBuffer()
        {
            lock (receiveBufferLock)
            {
                // Drops any partly assembled message; the next piece must start with the start
                // marker.
                this.receiveBuffer = null;
            }
        }

        /// <summary>
        /// Receive data from the USB device
        /// </summary>
        /// <param name="command">not used</param>
        /// <param name="parameters">the 30 bytes of data received</param>
        /// <param name="data">not used</param>
        /// <param name="dataLength">not used</param>
        private void Receive(ushort command, Parameters parameters, System.IO.Stream data, int dataLength)
        {
            // Each receive event is handled as one fixed 30-byte piece, matching the 30-byte
            // pieces Send writes; bytes past the line-end marker in a piece are dropped.
            byte[] rawData = new byte[30];
            parameters.CopyTo(rawData, 0);

            byte[] receivedMessage = null;
            lock (receiveBufferLock)
            {
                if (null == receiveBuffer)
                {
                    // A new message must begin at offset 0 with the start marker; a piece that
                    // does not is traced and discarded, so a stream that lost sync waits for the
                    // next piece starting with the marker.
                    int startIndex = rawData.IndexOf(START_BYTES);
                    if (-1 == startIndex || 0 != startIndex)
                    {
                        Trace.WriteLine("ERROR: rawData[0] != 0x" + string.Format("{0:X2}", START_BYTES[0]));
                        return;
                    }
                    else
                    {
                        // A message that starts and ends within one piece is reported at once and
                        // never touches the buffer.
                        int endIndex = rawData.IndexOf(END_BYTES);
                        if (-1 != endIndex)
                        {
                            // Takes endIndex + 1 bytes, which keeps the first marker byte and
                            // leaves out the second; with the marker found at 12 the message is
                            // bytes 0 to 12.
                            receivedMessage = rawData.GetRange(0, endIndex + 1);
                        }
                        else
                        {
                            // A non-null buffer means a message is in progress, so later pieces
                            // are appended without checking for a start marker.
                            receiveBuffer = rawData.ToList();
                        }
                    }
                }
                else
                {
                    // Only the new piece is searched; either marker byte on its own ends the
                    // message, so a marker split across two pieces ends it in the first.
                    int endIndex = rawData.IndexOf(END_BYTES);
                    if (endIndex != -1)
                    {
                        receiveBuffer.AddRange(rawData.GetRange(0, endIndex + 1));
                        receivedMessage = receiveBuffer.ToArray();
                        // Resetting to null makes the next piece be checked for a start marker
                        // again.
                        receiveBuffer = null;
                    }
                    else
                    {
                        receiveBuffer.AddRange(rawData);
                    }
                }
            }

            // Listeners are called outside the lock so a slow handler does not hold up ClearBuffer
            // or the next piece.
            if (null != receivedMessage)
            {
                if (null != PacketReceived) PacketReceived(receivedMessage);
            }
        }

        /// <summary>
        /// Surprise removal
        /// </summary>
        private void SurpriseRemoved()
        {
            if (null != ConnectionLost) ConnectionLost();
        }
    }
}
