/*
 * Drives the Bluetooth pairing screen. Constructing the page registers it with UHostComms, resets
 * the UI to the unconnected state and starts a 100 ms timer that enables the pair button only
 * while Bluetooth is on and accessible. On first load the page checks or requests Bluetooth
 * permission, subscribes to comms events and starts UHostComms.ProcessConnection on a background
 * task. A pair click calls EnableProcessing, and comms events are then passed to the main thread
 * to update the label, progress bar and button. connectionState decides whether a click pairs or
 * navigates to DeviceInfo.
 */
using WelvoRix.Messages;

namespace WelvoRix;

public partial class ConnectionPage : ContentPage
{
    IDispatcherTimer? timer;
    /// <summary>
    /// Set to 0 by ConnectionLost, to 1 while sync progress is below 100, and to 2 once it reaches
    /// 100; Connected leaves it unchanged.
    /// </summary>
    int connectionState;
    bool commsStarted;

    public ConnectionPage()
    {
        InitializeComponent();
        UHostComms.parentPage = this;
        ConnectionLost();

        // Dispatcher timers tick on the UI thread, so Timer_Tick can set button properties
        // directly; with no current application no timer is created and the button is not polled.
        timer = Application.Current?.Dispatcher.CreateTimer();

        if (timer != null)
        {
            timer.Interval = TimeSpan.FromSeconds(0.1);
            timer.Tick += (s, e) => Timer_Tick();
            timer.Start();
        }
    }

    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
        // Perform Bluetooth initialisation here
        bool blePermission = await UHostComms.CheckBluetoothAccess();

        // Permission is requested only when access is missing, and Bluetooth is turned on only if
        // that request succeeds and the radio is off.
        if (!blePermission)
        {
            if (await UHostComms.CheckAndRequestBluetoothPermission())
            {
                if (!UHostComms.BLE_Is_On()) await UHostComms.TurnOnBle();
            }
        }

        // Loaded again when the page is shown again: the handler and the comms loop are already there
        if (commsStarted) return;
        commsStarted = true;

        UHostComms.CommsEventHandler += UHostComms_CommsEventHandler;

        // On start Disable BLE usage, will be enabled when the pair button is pressed
        _ = Task.Run(() => UHostComms.ProcessConnection());
    }

    private async void Timer_Tick()
    {
        bool state = await UHostComms.CheckBluetoothOnAndAccessible();
        Pair_BN.IsEnabled = state;
        if (state) Pair_BN.TextColor = Colors.Black;
        else Pair_BN.TextColor = Colors.Gray;
    }

    private void ConnectionPairStart()
    {
        connection_LBL.Text = "Searching for OBREREN devices...";
        Pair_BN.Text = "Wait";
        Pair_BN.IsEnabled = false;

        UHostComms.EnableProcessing();
    }

    private void Connected()
    {
        connection_LBL.Text = "Connected";
        BLE_Progress_CPB.Progress = 0;
        Pair_BN.IsEnabled = false;
    }

    private void ConnectionLost()
    {
        BLE_Progress_CPB.Progress = 0;
        Pair_BN.IsEnabled = true;
        Pair_BN.Text = "Pair Device";
        Pair_BN.ImageSource = "bluetooth_not_connected.png";
        connection_LBL.Text = "";
        connectionState = 0;
    }

    private void UpdateProgress(int progress)
    {
        // Any value below 100 counts as syncing: 40 sets the bar to 40 and the state to 1. A value
        // of 100 or more pins the bar at 100, shows the station model in the title and sets the
        // state to 2.
        if (progress < 100)
        {
            connectionState = 1;
            Pair_BN.Text = "Wait";
            connection_LBL.Text = "Syncing...";
            BLE_Progress_CPB.Progress = progress;
            return;
        }

        BLE_Progress_CPB.Progress = 100;
        Pair_BN.Text = "OK";
        connection_LBL.Text = "OBREREN Device Connected";
        Title_LBL.Text = U_StringTable.U_StationInfo_Model(U_DeviceProxy.stationInfo);
        Pair_BN.ImageSource = "bluetooth_connected.png";
        connectionState = 2;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {

        // State 1 matches neither branch, so clicks during a sync do nothing.
        if (connectionState == 0)
        {
            // Handle pair click
            ConnectionPairStart();
        }

        // Button connectionstate on connect - change page to Device Info page
        else if (connectionState == 2)
        {
            await Shell.Current.GoToAsync("//DeviceInfo"); // show info page
        }
    }

    //Comms events are received on subthread, must put them back on the UI thread 
    async void UHostComms_CommsEventHandler(object? sender, UHostComms.UHostComms_EventArgs e)
    {

        switch (e.EventType)
        {
            case UHostComms.UHostComms_EventArgs.CommsEventType.e_Connected:
                // Connected only resets the bar and disables the button; the page reaches state 2
                // through e_ReadProgress with progress 100.
                MainThread.BeginInvokeOnMainThread(() => Connected());
                break;

            case UHostComms.UHostComms_EventArgs.CommsEventType.e_ReadProgress:
                MainThread.BeginInvokeOnMainThread(() => UpdateProgress(e.Progress));
                break;

            case UHostComms.UHostComms_EventArgs.CommsEventType.e_Disconnected:
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    ConnectionLost();
                    await Shell.Current.GoToAsync("//Connection"); // Connection lost_ Goto connection page
                });
                break;
        }
    }
}
