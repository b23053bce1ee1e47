namespace WelvoRix;

/// <summary>
/// Android's Bluetooth LE permissions: scan and connect from Android 12 (API 31), fine location before it.
/// </summary>
public class BluetoothPermissions : Permissions.BasePlatformPermission
{
    public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
        OperatingSystem.IsAndroidVersionAtLeast(31)
            ? new[] { (global::Android.Manifest.Permission.BluetoothScan, true), (global::Android.Manifest.Permission.BluetoothConnect, true) }
            : new[] { (global::Android.Manifest.Permission.AccessFineLocation, true) };
}
