// Stand-in for the Android Bluetooth permission prompt (src/Platforms/Android/BluetoothPermissions.cs in the app):
// there is no Android here, so the permission is granted.
using Microsoft.Maui.ApplicationModel;

namespace WelvoRix
{
    public class BluetoothPermissions : Permissions.BasePermission
    {
        public override Task<PermissionStatus> CheckStatusAsync()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public override void EnsureDeclared()
        {
        }

        public override bool ShouldShowRationale()
        {
            return false;
        }
    }
}
