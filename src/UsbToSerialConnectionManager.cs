using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UsbTranslator
{
	/// <summary> USBデバイスとシリアルポートの接続を管理するクラス </summary>
	public static class UsbToSerialConnectionManager
	{
		/// <summary> ロック用のオブジェクト </summary>
		private static readonly object syncRoot = new object();
		/// <summary> 接続されているUSBデバイスのリスト </summary>
		private static HashSet<UsbDeviceBase> allUsbDevices = new HashSet<UsbDeviceBase>();
		/// <summary> 接続されているシリアルポートのリスト </summary>
		private static HashSet<string> allSerialPorts = SerialPortDetector.GetAvailableSerialPortNames(16);
		/// <summary> 仲介中の接続のリスト </summary>
		private static HashSet<UsbToSerialConnection> usbToSerialConnections = new HashSet<UsbToSerialConnection>();

		/// <summary> 可能な接続先リストの変更イベント </summary>
		public static event Action<HashSet<string>, HashSet<string>> AvailableNamesChanged;

		/// <summary> USBデバイスの追加イベント </summary>
		public static event Action<string, string, string, HashSet<string>, HashSet<string>> UsbDeviceAppeared;
		/// <summary> USBデバイスの削除イベント </summary>
		public static event Action<string> UsbDeviceDisappeared;

		/// <summary> 静的コンストラクタ </summary>
		static UsbToSerialConnectionManager()
		{
			// Detector events are hooked once, on first use of this class; Dispose is the only
			// place they are unhooked.
			UsbDeviceDetector.UsbDeviceAppeared += UsbDeviceAppearedHandler;
			UsbDeviceDetector.UsbDeviceDisappeared += UsbDeviceDisappearedHandler;
		}
		/// <summary> 終了 </summary>
		public static void Dispose()
		{
			// USBデバイス接続確認を終了
			UsbDeviceDetector.UsbDeviceAppeared -= UsbDeviceAppearedHandler;
			UsbDeviceDetector.UsbDeviceDisappeared -= UsbDeviceDisappearedHandler;
			UsbDeviceDetector.Dispose();
			// シリアルポート接続確認を終了
			lock (syncRoot)
			{
				// Each connection is removed before it is disconnected, so the loop always shrinks
				// the set and ends once it is empty.
				UsbToSerialConnection connection = usbToSerialConnections.FirstOrDefault();
				while (connection != null)
				{
					usbToSerialConnections.Remove(connection);
					connection.Disconnect();
					connection = usbToSerialConnections.FirstOrDefault();
				}
			}
		}

		/// <summary> 接続 </summary>
		public static bool Connect(string usbDeviceName, string serialPortName, string baudRate)
		{
			bool result;
			UsbDeviceBase usbDevice;
			UsbToSerialConnection connection;

			lock (syncRoot)
			{
				// 通知用のコレクションから接続しようとしているものを削除しておく
				usbDevice = allUsbDevices.FirstOrDefault(device => usbDeviceName == device.ToString());
				// A device that has left the pool, e.g. just unplugged, cannot be connected.
				if (null == usbDevice) return false;
				// The device and port are taken out of the pools for the notification below, so
				// listeners do not see them as free while the link is being made; both are put
				// back afterwards whatever the result.
				allUsbDevices.Remove(usbDevice);
				allSerialPorts.Remove(serialPortName);
				// 通知
				if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
				// 接続
				connection = new UsbToSerialConnection();
				// int.Parse throws on a non-numeric rate while the lock is held; the device and
				// port would then stay out of the pools.
				result = connection.Connect(usbDevice, serialPortName, int.Parse(baudRate));
				if (result)
				{
					// Only a successful link is kept and listened to; a failed one is dropped here
					// and is never added to the set.
					connection.ConnectionLost += ConnectionLostHandler;
					usbToSerialConnections.Add(connection);
				}
				// 通知用のコレクションに戻しておく
				allUsbDevices.Add(usbDevice);
				allSerialPorts.Add(serialPortName);
			}

			// A successful link needs no second notification, because the names it uses already
			// count as bound.
			if (result) return true;
			else
			{
				// 通知
				if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
				return false;
			}
		}
		/// <summary> 切り替え </summary>
		public static bool Switch(string usbDeviceName, string serialPortName)
		{
			bool result;
			UsbToSerialConnection connection;
			UsbDeviceBase usbDevice;

			lock (syncRoot)
			{
				// Connections are looked up by serial port name, so at most one link per port is
				// expected.
				connection = usbToSerialConnections.FirstOrDefault(c => serialPortName == c.SerialPortName);
				usbDevice = allUsbDevices.FirstOrDefault(device => usbDeviceName == device.ToString());
				// A link already lost, or a device that has left the pool, makes the switch fail.
				result = null != connection && null != usbDevice && connection.Switch(usbDevice);
				// A failed switch tears the link down and drops it from the set.
				if (!result && null != connection)
				{
					connection.Disconnect();
					usbToSerialConnections.Remove(connection);
					connection.ConnectionLost -= ConnectionLostHandler;
				}
			}

			// Listeners are told either way, as a failure frees the link's names.
			if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
			return result;
		}
		/// <summary> 切断 </summary>
		public static void Disconnect(string usbDeviceName, string serialPortName)
		{
			lock (syncRoot)
			{
				// 接続を切る
				UsbToSerialConnection connection = usbToSerialConnections.FirstOrDefault(c => serialPortName == c.SerialPortName);
				// A link already lost has been torn down and removed by ConnectionLostHandler.
				if (null == connection) return;
				// The connection is stopped before it is unhooked and removed, so a ConnectionLost
				// raised while stopping still reaches the handler.
				connection.Disconnect();
				connection.ConnectionLost -= ConnectionLostHandler;
				usbToSerialConnections.Remove(connection);
			}
			// 通知
			if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
		}

		/// <summary> ※デバッグ用 </summary>
		public static void ForceUsbDeviceAppeared()
		{
			UsbDeviceDetector.ForceUsbDeviceChanged();
		}

		/// <summary> ボーレートの設定 </summary>
		public static bool SetBaudRate(string usbDeviceName, string serialPortName, int baudRate)
		{
			lock (syncRoot)
			{
				UsbToSerialConnection connection = usbToSerialConnections.FirstOrDefault(c => serialPortName == c.SerialPortName);
				if (connection != null)
				{
					connection.BaudRate = baudRate;
					return true;
				}
				return false;
			}
		}

		/// <summary> 接続中か </summary>
		public static bool Connected
		{
			get
			{
				lock (syncRoot) return 0 < usbToSerialConnections.Count;
			}
		}
		/// <summary> USBデバイス数 </summary>
		public static int Count
		{
			get
			{
				lock (syncRoot) return allUsbDevices.Count;
			}
		}
		/// <summary> 繋がっていないUSBデバイスの名前リスト </summary>
		private static HashSet<string> UnboundUsbDeviceNames
		{
			get
			{
				HashSet<string> result;
				lock (syncRoot)
				{
					result = new HashSet<string>(allUsbDevices.Select(x => x.ToString()));
					foreach (UsbToSerialConnection connection in usbToSerialConnections)
					{
						// A device counts as bound only while its link reports Connected; a link
						// that has dropped leaves its names free again.
						if (connection.Connected) result.Remove(connection.UsbDevice.ToString());
					}
				}
				return result;
			}
		}
		/// <summary> 繋がっていないシリアルポートの名前リスト </summary>
		private static HashSet<string> UnboundSerialPortNames
		{
			get
			{
				HashSet<string> result;
				lock (syncRoot)
				{
					result = new HashSet<string>(allSerialPorts);
					foreach (UsbToSerialConnection connection in usbToSerialConnections)
					{
						if (connection.Connected) result.Remove(connection.SerialPortName);
					}
				}
				return result;
			}
		}

		/// <summary> デバイスの追加ハンドラ </summary>
		private static void UsbDeviceAppearedHandler(UsbDeviceBase usbDeviceBase)
		{
			// USBデバイスを追加
			lock (syncRoot) allUsbDevices.Add(usbDeviceBase);
			// 通知
			if (UsbDeviceAppeared != null) UsbDeviceAppeared(usbDeviceBase.ToString(), UnboundSerialPortNames.FirstOrDefault(), "9600", UnboundUsbDeviceNames, UnboundSerialPortNames);
			// Each of the two name lists is rebuilt under the lock on every read, so the two
			// arguments can reflect different moments.
			if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
		}
		/// <summary> デバイスの削除ハンドラ </summary>
		private static void UsbDeviceDisappearedHandler(UsbDeviceBase usbDeviceBase)
		{
			// USBデバイスを削除
			lock (syncRoot) allUsbDevices.Remove(usbDeviceBase);
			// 通知
			if (UsbDeviceDisappeared != null) UsbDeviceDisappeared(usbDeviceBase.ToString());
			if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
		}
		/// <summary> デバイスの切断ハンドラ </summary>
		private static void ConnectionLostHandler(UsbDeviceBase usbDeviceBase, string serialPortName)
		{
			lock (syncRoot)
			{
				// A lost link also removes the device from the pool, so it is not offered again
				// until the detector reports it anew.
				allUsbDevices.Remove(usbDeviceBase);
				UsbToSerialConnection connection = usbToSerialConnections.FirstOrDefault(c => serialPortName == c.SerialPortName);
				if (connection != null) connection.Disconnect();
				usbToSerialConnections.Remove(connection);
			}
			// 通知
			if (AvailableNamesChanged != null) AvailableNamesChanged(UnboundUsbDeviceNames, UnboundSerialPortNames);
		}
	}
}
