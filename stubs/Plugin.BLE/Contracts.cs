// Stand-in for the Plugin.BLE package (Bluetooth LE for MAUI), which is not served here: only the members that
// UT_PHY_BLE_MAUI and UHostComms call. Its adapter "discovers" the devices that advertise the service scanned for.
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public enum ScanMode
    {
        Passive,
        LowPower,
        Balanced,
        LowLatency
    }

    public interface IBluetoothLE
    {
        bool IsOn { get; }

        IAdapter Adapter { get; }

        Task<bool> TrySetStateAsync(bool on);
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        event EventHandler<DeviceErrorEventArgs> DeviceConnectionError;

        ScanMode ScanMode { get; set; }

        int ScanTimeout { get; set; }

        Task StartScanningForDevicesAsync(ScanFilterOptions scanFilterOptions);

        Task ConnectToDeviceAsync(IDevice device);

        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        int Rssi { get; }

        bool UpdateConnectionInterval(ConnectionInterval interval);

        Task<int> RequestMtuAsync(int requestValue);

        Task<IService> GetServiceAsync(Guid id);

        Task<bool> UpdateRssiAsync();
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        byte[] Value { get; }

        // 0 when written.
        Task<int> WriteAsync(byte[] data);

        Task StartUpdatesAsync();

        Task StopUpdatesAsync();
    }
}
