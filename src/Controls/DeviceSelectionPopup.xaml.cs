/*
 * Popup that lists Bluetooth devices in a picker and exposes the chosen index.
 */
using CommunityToolkit.Maui.Views;
using Plugin.BLE.Abstractions.Contracts;

namespace WelvoRix.Controls;

public partial class DeviceSelectionPopup : Popup
{
    /// <summary>
    /// Index into the constructor's device list, updated by the picker's change handler.
    /// </summary>
    public int SelectedIndex = 0;

    public DeviceSelectionPopup(List<IDevice> devices)
    {
        InitializeComponent();

        // Each label is the ID's last 12 characters, uppercased, plus RSSI.
        foreach(var device in devices)
            devicePicker.Items.Add($"{device.Id.ToString()[^12..].ToUpper()} ({device.Rssi}dBm)");

        devicePicker.SelectedIndex = 0;
    }

    private void devicePicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        SelectedIndex = devicePicker.SelectedIndex;
    }
}
