/*
 * Creates the named virtual port and hooks Receive to its arrivals; a failed create changes
 * nothing, and Dispose unhooks, deletes the port and clears the name.
 */
namespace UsbTranslator
{
	public partial class VirtualSerialPort
	{
		/// <summary> 仮想シリアルポートを作成 </summary>
		public bool Create(string serialPortName)
		{
			if (!serialPort.CreatePort(serialPortName)) return false;
			currentSerialPortName = serialPortName;
			// 受信したらReceiveへ
			serialPort.OnRxChar += Receive;
			return true;
		}

		/// <summary> 仮想シリアルポートを削除 </summary>
		public void Dispose()
		{
			serialPort.OnRxChar -= Receive;
			serialPort.DeletePort();
			currentSerialPortName = null;
		}
	}
}
