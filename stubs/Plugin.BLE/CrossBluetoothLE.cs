// Stand-in for the Plugin.BLE package (Bluetooth LE for MAUI), which is not served here: the phone's Bluetooth
// radio and its adapter. Devices (the logger stand-in) advertise a service through Advertise; a scan for that
// service discovers them; StopAdvertising on a connected device is a lost link.
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    public class BluetoothLE : IBluetoothLE
    {
        public bool IsOn { get; private set; } = true;

        public IAdapter Adapter { get; } = new Adapter();

        public Task<bool> TrySetStateAsync(bool on)
        {
            IsOn = on;
            return Task.FromResult(true);
        }
    }

    public class Adapter : IAdapter
    {
        private readonly List<(IDevice device, Guid service)> advertising = new List<(IDevice, Guid)>();
        private readonly HashSet<IDevice> connectedDevices = new HashSet<IDevice>();

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionError;

        public ScanMode ScanMode { get; set; }

        public int ScanTimeout { get; set; }

        public void Advertise(IDevice device, Guid service)
        {
            lock (advertising)
            {
                advertising.Add((device, service));
            }
        }

        public void StopAdvertising(IDevice device)
        {
            bool wasConnected;
            lock (advertising)
            {
                advertising.RemoveAll(a => a.device == device);
                wasConnected = connectedDevices.Remove(device);
            }
            if (wasConnected)
            {
                DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs() { Device = device, ErrorMessage = "Link lost" });
            }
        }

        /// <summary>
        /// Reports each matching advertising device at once and returns, ignoring ScanTimeout and
        /// ScanMode, where Plugin.BLE keeps scanning until the timeout or a stop.
        /// </summary>
        public Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions)
        {
            List<IDevice> found;
            lock (advertising)
            {
                found = advertising.Where(a => scanFilterOptions.ServiceUuids.Contains(a.service)).Select(a => a.device).Distinct().ToList();
            }
            foreach (IDevice device in found)
            {
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs() { Device = device });
            }
            return Task.CompletedTask;
        }

        public Task ConnectToDeviceAsync(IDevice device)
        {
            lock (advertising)
            {
                if (!advertising.Any(a => a.device == device))
                {
                    DeviceConnectionError?.Invoke(this, new DeviceErrorEventArgs() { Device = device, ErrorMessage = "Not in range" });
                    throw new DeviceConnectionException("Device not in range");
                }
                connectedDevices.Add(device);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raises no event, where Plugin.BLE raises DeviceDisconnected.
        /// </summary>
        public Task DisconnectDeviceAsync(IDevice device)
        {
            lock (advertising)
            {
                connectedDevices.Remove(device);
            }
            return Task.CompletedTask;
        }
    }
}
