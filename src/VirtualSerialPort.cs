/*
 * Wraps a VSPortLib virtual serial port. It sends raw byte arrays and lists the COM names in use.
 * Received bytes go into a buffer that is cut into packets, each starting with one of START_BYTES
 * and ending with END_BYTE, and PacketReceived is raised for each packet. The buffer is shared by
 * Receive and ClearBuffer under receiveBufferLock.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using VSPortLib;

namespace UsbTranslator
{
	/// <summary> 仮想シリアルポートを扱うクラス </summary>
	public partial class VirtualSerialPort : IDisposable
	{
		/// <summary> USBデバイスのベンダーID </summary>
		public const int USB_DEVICE_VENDOR_ID = 0x0EEA;
		/// <summary> USBデバイスのプロダクトID </summary>
		public const int USB_DEVICE_PRODUCT_ID = 0x1013;
		/// <summary> パケットの最後に入る固定値 </summary>
		public const byte END_BYTE = 0x0d;
		/// <summary> スタートバイトのリスト </summary>
		public readonly List<byte> START_BYTES = new List<byte>() { 0x05, 0x06, 0x15 };

		/// <summary> 仮想シリアルポートのオブジェクト </summary>
		private VSPortAxClass serialPort = new VSPortAxClass();
		/// <summary> 仮想シリアルポートの受信用バッファ </summary>
		private List<byte> receiveBuffer = new List<byte>();
		/// <summary> 受信バッファ用のロック用オブジェクト </summary>
		private object receiveBufferLock = new object();
		/// <summary> 現在開いている仮想シリアルポートの名前 </summary>
		private string currentSerialPortName;

		/// <summary> パケット受信時のイベント </summary>
		public event Action<byte[]> PacketReceived;
		/// <summary> 現在開いている仮想シリアルポートの名前 </summary>
		public string CurrentSerialPortName { get { return currentSerialPortName; } }
		/// <summary> ボーレート </summary>
		public int BaudRate { get { return serialPort.Baudrate; } set { serialPort.Baudrate = value; } }
		/// <summary> 仮想シリアルポート名のリスト（設定されているもの） </summary>
		private HashSet<string> VirtualSerialPortNames
		{
			get
			{
				HashSet<string> result = new HashSet<string>();
				// The names are read by index, from 0 to CountVirtualPort - 1.
				for (int i = 0; i < serialPort.CountVirtualPort; i++) result.Add(serialPort.EnumVirtualPort(i));
				return result;
			}
		}
		/// <summary> シリアルポート名のリスト（USB仮想シリアルポートを除いたもの） </summary>
		public HashSet<string> GetAvailableSerialPortNames(int maximumSerialPortName = 16)
		{
			// 全てのシリアルポート名のリストから仮想シリアルポート名のリストを除く
			HashSet<string> result = new HashSet<string>();
			// COM1 to COMn are built as candidates and the real ports are removed, so virtual
			// ports and unused numbers remain: with 16 and real ports COM1 and COM3, 14 names are
			// left.
			for (int i = 1; i <= maximumSerialPortName; i++) result.Add("COM" + i);
			result.ExceptWith(RealSerialPortNames);
			return result;
		}
		/// <summary> 全てのシリアルポート名のリスト </summary>
		private HashSet<string> AllSerialPortNames { get { return new HashSet<string>(SerialPort.GetPortNames()); } }
		/// <summary> シリアルポート名のリスト（USB仮想シリアルポートを除いたもの） </summary>
		private HashSet<string> RealSerialPortNames
		{
			get
			{
				// 全てのシリアルポート名のリストから仮想シリアルポート名のリストを除く
				HashSet<string> result = AllSerialPortNames;
				// AllSerialPortNames builds a new set on each call, so ExceptWith changes only
				// this copy.
				result.ExceptWith(VirtualSerialPortNames);
				return result;
			}
		}

		/// <summary> パケットを送信 </summary>
		public void Send(byte[] packet)
		{
			// 接続していないならここまで
			if (!serialPort.IsCreated)
			{
				// When no port is created, the packet is dropped without any trace.
				return;
			}
			// パケットを送信
			int bytesWritten = serialPort.WriteArray(packet);
			// エラー
			if (bytesWritten != packet.Length) Trace.WriteLine("ERROR: bytesWritten != data.Length");

		}
		/// <summary> 受信 </summary>
		private void Receive(int count)
		{
			// 何バイト受信したか取得、配列で持っておく
			lock (receiveBufferLock)
			{
				// Everything pending is read, as many bytes as InCount reports.
				receiveBuffer.AddRange(serialPort.ReadArray(serialPort.InCount));


				// The loop repeats until no complete packet is left, so one read can raise several
				// packets.
				while (true)
				{
					// 受信バッファ内にパケットがあるかチェック
					int startBytePosition = receiveBuffer.IndexOf(START_BYTES);
					int endBytePosition = receiveBuffer.IndexOf(END_BYTE);
					// The buffer {0x0d, 0x41, 0x05, 0x42, 0x0d} gives start 2 and end 0, so the
					// first 2 bytes are removed, and the next pass yields {0x05, 0x42, 0x0d}. With
					// no start byte found, start is -1 and the bytes are kept.
					if ((0 <= endBytePosition) && (endBytePosition < startBytePosition))
					{
						// スタートバイトより先にエンドバイトがあるので、バッファを掃除する
						receiveBuffer.RemoveRange(0, startBytePosition);
						continue;
					}
					else if ((0 <= startBytePosition) && (0 <= endBytePosition))
					{
						// パケットの受信完了
						byte[] packet = receiveBuffer.GetRange(startBytePosition, endBytePosition - startBytePosition + 1).ToArray();
						// Any bytes before the start byte are discarded along with the packet.
						receiveBuffer.RemoveRange(0, endBytePosition + 1);	// スタートバイトからエンドバイトまでをバッファから削除
						// Handlers run while the lock is held, so ClearBuffer on another thread
						// waits for them.
						if (PacketReceived != null) PacketReceived(packet);
						continue;
					}
					else break;
				}
			}
		}

		/// <summary> 受信バッファを削除する </summary>
		public void ClearBuffer()
		{
			lock (receiveBufferLock)
			{
				// The list is replaced, and Receive reads the field anew on each use.
				receiveBuffer = new List<byte>();
			}
		}
	}
}
