// Stand-in for the Plugin.BLE package (Bluetooth LE for MAUI), which is not served here: only the members that
// UT_PHY_BLE_MAUI and UHostComms call.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE.Abstractions
{
    public enum ConnectionInterval
    {
        Normal,
        High,
        Low
    }

    public class ScanFilterOptions
    {
        public Guid[] ServiceUuids { get; set; }
    }

    public static class Trace
    {
        public static Action<string, object[]> TraceImplementation { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class DeviceErrorEventArgs : DeviceEventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public ICharacteristic Characteristic { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        public DeviceConnectionException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    // Plugin.BLE's extension methods; none is called.
    public static class AdapterExtension
    {
    }
}
