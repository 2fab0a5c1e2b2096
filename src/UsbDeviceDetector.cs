/*
 * Keeps the set of connected USB devices that match one vendor and product id. The set is filled
 * on first use and then rebuilt whenever the watcher reports a change for that id pair. Each
 * rebuild scans the devices again under a lock, compares the new set with the old one, swaps it
 * in, and raises events after the lock is released. Readers only get copies of the set.
 */
using System;
using System.Collections.Generic;
using IA.Common.UsbCommunication;

namespace UsbTranslator
{
  public static class UsbDeviceDetector
  {
    private const int USB_DEVICE_VENDOR_ID = 0xEEA;
    private const int USB_DEVICE_PRODUCT_ID = 0x1013;
    private static readonly object syncRoot = new object();
    private static readonly UsbCommunication usbCommunication = new UsbCommunication(USB_DEVICE_PRODUCT_ID);
    private static HashSet<UsbDeviceBase> availableUsbDevices;
    public static event Action AvailableUsbDevicesChanged;
    public static event Action<UsbDeviceBase> UsbDeviceAppeared;
    public static event Action<UsbDeviceBase> UsbDeviceDisappeared;

    /// <summary>
    /// Runs on first access to the class. The set is filled before watching starts, so the first
    /// reported change already has a set to compare against.
    /// </summary>
    static UsbDeviceDetector()
    {
      // collect the ports that are already open
      UsbDeviceDetector.availableUsbDevices = GetCurrentlyAvailableUsbDevices();

      // start observing the port changes
      UsbDeviceWatcher.UsbDeviceChanged += UsbDeviceChanged;
      UsbDeviceWatcher.StartWatching();
    }

    public static void Dispose()
    {
      // stop observing the port changes
      UsbDeviceWatcher.StopWatching();
    }

    /// <summary>
    /// Raises the USB device changed event 
    /// </summary>
    public static void ForceUsbDeviceChanged()
    {
      // Emptying the set first makes every connected device count as new. For example, with two
      // devices connected, the next scan reports both as appeared and none as disappeared.
      lock (syncRoot) availableUsbDevices.Clear();
      UsbDeviceChanged(UsbDeviceDetector.USB_DEVICE_VENDOR_ID, UsbDeviceDetector.USB_DEVICE_PRODUCT_ID, null);
    }

    public static HashSet<UsbDeviceBase> AvailableUsbDevices
    {
      get
      {
        HashSet<UsbDeviceBase> result;
        // A copy is made under the lock so callers can go through it while a change swaps the
        // field.
        lock (syncRoot)
          result = new HashSet<UsbDeviceBase>(availableUsbDevices);
        return result;
      }
    }

    private static HashSet<UsbDeviceBase> GetCurrentlyAvailableUsbDevices()
    {
      HashSet<UsbDeviceBase> result = new HashSet<UsbDeviceBase>();
      long[] devices = usbCommunication.FindDevices();
      foreach (long device in devices)
        result.Add(new UsbDeviceBase(USB_DEVICE_VENDOR_ID, USB_DEVICE_PRODUCT_ID, device.ToString()));
      return result;
    }

    private static void UsbDeviceChanged(UInt16 vendorId, UInt16 productId, string descriptor)
    {
      // only care for our devices
      if (vendorId != USB_DEVICE_VENDOR_ID || productId != USB_DEVICE_PRODUCT_ID)
        return;

      HashSet<UsbDeviceBase> appeared;
      HashSet<UsbDeviceBase> disappeared;
      HashSet<UsbDeviceBase> currentDevices;
      lock (syncRoot)
      {
        currentDevices = GetCurrentlyAvailableUsbDevices();

        // get the new devices
        appeared = new HashSet<UsbDeviceBase>(currentDevices);
        // For example, old {A,B} and current {B,C} give appeared {C} and disappeared {A}.
        appeared.ExceptWith(availableUsbDevices);

        // get the removed devices
        disappeared = new HashSet<UsbDeviceBase>(availableUsbDevices);
        disappeared.ExceptWith(currentDevices);

        availableUsbDevices = currentDevices;
      }

      // broadcast the differences
      if (AvailableUsbDevicesChanged != null)
        if (0 < appeared.Count || 0 < disappeared.Count)
          AvailableUsbDevicesChanged();

      // Handlers run outside the lock, so a slow handler doesn't hold up readers of
      // AvailableUsbDevices.
      foreach (var usbDevice in appeared)
        if (UsbDeviceAppeared != null)
          UsbDeviceAppeared(usbDevice);

      foreach (var usbDevice in disappeared)
        if (UsbDeviceDisappeared != null)
          UsbDeviceDisappeared(usbDevice);
    }
  }
}
