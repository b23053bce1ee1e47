/*
 * Polls the device once a second for modem status, turns it into label text, a colour and the
 * force-transmission button's state, and pushes these to the page on the main thread. Each poll
 * runs under the shared comms lock, and a failed or disconnected read leaves the page as it was.
 * Pressing the force button sends a force-transmit command, resets the session-time tracking and
 * starts a scroll sequence. That sequence moves 1 to 2 when the modem reports powered up, then 2
 * to 3 when it reports powered down, and at 3 the next tick scrolls to the result labels and
 * returns to 0.
 */
using WelvoRix.Messages;
using WelvoRix.UI_Bindings;


namespace WelvoRix;

public partial class TelemetryPage : ContentPage
{
    private ModelString_Binding  modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);
    private TelemetryStartTime_Binding startTime_Binding;
    private IDispatcherTimer timer;

    /// <summary>
    /// Last session time the device reported; estimatedSessionTime counts up by one per tick while
    /// that report stays the same.
    /// </summary>
    int lastReportedSessionTime = 0;
    int estimatedSessionTime = 0;
    /// <summary>
    /// MinValue means the force button has not been pressed since the page was created.
    /// </summary>
    DateTime sessionStartTime = DateTime.MinValue;
    
    /// <summary>
    /// Scroll sequence: 0 idle, 1 command sent, 2 modem seen powered up, 3 modem seen powered down
    /// again, which triggers a scroll.
    /// </summary>
    int forceScrollState = 0;
    
    public TelemetryPage()
    {
        InitializeComponent();
        startTime_Binding = new TelemetryStartTime_Binding(U_DeviceProxy.telemetryCfg);

        Telemetry_Interval_Picker.BindingContext = U_DeviceProxy.telemetryCfg;
        Telemetry_StartTime_TP.BindingContext = startTime_Binding;
        Model_Title_LB.BindingContext = modelString;


        // Without a current Application no timer is created, so the page never polls.
        if (Microsoft.Maui.Controls.Application.Current != null)
        {
            timer = Microsoft.Maui.Controls.Application.Current.Dispatcher.CreateTimer();

            timer.Interval = TimeSpan.FromSeconds(1.0);
            timer.Tick += (s, e) => Timer_Tick();
            timer.Start();
        }
    }

    private async void Timer_Tick()
    {
        string forceButtonText = "";

        string modemTypeText = "";
        string modemStatusText = "";
        string modemResultText_1 = "";
        string modemResultText_2 = "";


        Microsoft.Maui.Graphics.Color modemTypeColor;
        bool forceButtonEnabled;



        // The lock is taken before the connection check, and the finally block releases it on
        // every path, including early failure.
        await UHostComms.CommsLock("TELEM_FORCE");
        try
        {
            bool ret = UHostComms.ConnectedAndSynced();

            if (ret)
            {
                // A failed read skips every UI update for this tick.
                ret = await UHostComms.ReadMessage(U_DeviceProxy.modemStatus, false); 
            }

            if (ret)
            {
                // Example: reports of 120, 120, 120 give estimates 120, 121, 122; a new report of
                // 125 resets the estimate to 125.
                if (lastReportedSessionTime == U_DeviceProxy.modemStatus.SessionTime)
                {
                    estimatedSessionTime++;
                }
                else
                {
                    lastReportedSessionTime = U_DeviceProxy.modemStatus.SessionTime;
                    estimatedSessionTime = lastReportedSessionTime;
                }

                switch (U_DeviceProxy.modem_ID.Type)
                {
                    case U_Modem_ID.MODEM_NONE:
                        modemTypeText = "No modem installed";
                        // Red marks only the no-modem case; every known or unknown type is shown
                        // light green.
                        modemTypeColor = Colors.Red;
                        break;

                    case U_Modem_ID.MODEM_CELLULAR:
                        modemTypeText = "LTE Modem installed";
                        modemTypeColor = Colors.LightGreen;
                        break;

                    case U_Modem_ID.MODEM_IRIDIUM:
                        modemTypeText = "Iridium Modem installed";
                        modemTypeColor = Colors.LightGreen;
                        break;

                    default:
                        modemTypeText = $"Modem Type {U_DeviceProxy.modem_ID.Type} installed";
                        modemTypeColor = Colors.LightGreen;
                        break;
                }

                switch (U_DeviceProxy.modemStatus.ModemStatus)
                {
                    // Unlisted status values fall into the powered-down branch, so they also
                    // advance the scroll sequence from 2 to 3.
                    default:
                    case U_ModemStatus.MODEM_STATUS_POWERED_DOWN:
                        if (forceScrollState == 2)
                        {
                            forceScrollState = 3;
                        }
                        modemStatusText = "Modem Powered Down";
                        break;

                    case U_ModemStatus.MODEM_STATUS_POWERING_UP:   modemStatusText = "Modem Powered Down"; break;

                    // Only this status advances the sequence from 1 to 2, so a power-down counts
                    // only after a power-up has been seen since the press.
                    case U_ModemStatus.MODEM_STATUS_POWERED_UP:   
                        if (forceScrollState == 1)
                        {
                            forceScrollState = 2;
                        }
                        modemStatusText = "Modem Powered Up"; 
                        break;  

                    case U_ModemStatus.MODEM_STATUS_NETWORK_CONNECTED: modemStatusText = "Modem Connected To Network"; break;
                    case U_ModemStatus.MODEM_STATUS_TX_ING:  modemStatusText = "Modem Transmitting"; break;
                    case U_ModemStatus.MODEM_STATUS_RX_ING:   modemStatusText = "Modem Receiving"; break;
                }

                // For 5 seconds after a press the button stays disabled whatever status is read.
                if (sessionStartTime != DateTime.MinValue && (DateTime.Now - sessionStartTime).TotalSeconds  <= 5.0) //No longer than 5 seconds to allow whenever to digest the output from UHost to infer that we are transmitting
                {
                 //Basically we know we are transmitting, but we just haven't imported the correct SessionTime
                 
                 forceButtonText = $"Transmission Running";
                 forceButtonEnabled = false;
                    
                }
                else if (U_DeviceProxy.modemStatus.ModemStatus >= U_ModemStatus.MODEM_STATUS_POWERED_DOWN && U_DeviceProxy.modemStatus.ModemStatus <= U_ModemStatus.MODEM_STATUS_POWERING_UP)
                {
                   forceButtonText = $"Force Transmission";
                   forceButtonEnabled = true;
                }
                else
                {
                
                   // 2*60*60 = 7200 seconds. Example: 125 gives "02:05"; outside 0..7200 the time
                   // is left out.
                   if (estimatedSessionTime >= 0 && estimatedSessionTime <= (2*60*60) ) // must be under 2 hours - if not, there is a problem
                   {
                      forceButtonText = $"Transmission Running {(estimatedSessionTime / 60):D2}:{(estimatedSessionTime % 60):D2}";
                   }
                   else
                   {
                      forceButtonText = $"Transmission Running";
                   }
                   forceButtonEnabled = false;

                }

                switch (U_DeviceProxy.modemStatus.LastTelemResult)
                {
                    case U_ModemStatus.MODEM_TELEMETRY_NO_RES: 
                    default:
                    case U_ModemStatus.MODEM_TELEMETRY_RES_RUNNING:
                        modemResultText_1 = "";
                        modemResultText_2 = "";
                        break;

                    case U_ModemStatus.MODEM_TELEMETRY_RES_TX_FAIL_RX_OK:
                    case U_ModemStatus.MODEM_TELEMETRY_RES_TX_FAIL_RX_FAIL:
                        modemResultText_1 = "Transmit Failed.";
                        modemResultText_2 = "";
                        break;

                    case U_ModemStatus.MODEM_TELEMETRY_RES_CONNECTION_FAILURE: 
                        modemResultText_1 = "Connection Failed.";
                        modemResultText_2 = "";
                        break;

                    case U_ModemStatus.MODEM_TELEMETRY_RES_TX_OK_RX_FAIL: 
                        modemResultText_1 = $"{U_DeviceProxy.modemStatus.BytesTx} bytes transmitted.";
                        modemResultText_2 = "Receive Failed."; 
                        break;

                    case U_ModemStatus.MODEM_TELEMETRY_RES_TX_OK_RX_OK:  
                        modemResultText_1 = $"{U_DeviceProxy.modemStatus.BytesTx} bytes transmitted.";
                        modemResultText_2 = $"{U_DeviceProxy.modemStatus.BytesRx} bytes received." ;
                        break;

                    // Only the first result line is set here; the second keeps the empty value it
                    // was given at the start.
                    case U_ModemStatus.MODEM_TELEMETRY_RES_UNKNOWN: 
                        modemResultText_1 = "Unknown Error Occurred."; 
                        break;
                }

                // The values are captured as locals and applied on the main thread.
                // forceScrollState is read and reset inside the callback, so the scroll happens
                // when the callback runs.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ForceTelemModemResult_LB_1.Text = modemResultText_1;
                    ForceTelemModemResult_LB_2.Text = modemResultText_2;
                    ForceTelemModemStatus_LB.Text = modemStatusText;
                    ForceTelemModemType_LB.Text = modemTypeText;
                    ForceTelemModemType_LB.BackgroundColor = modemTypeColor;
                    ForceTelem_BN.Text = forceButtonText;
                    ForceTelem_BN.IsEnabled = forceButtonEnabled;
                    if(forceScrollState == 3){ 
                      // The scroll is started but not awaited, and the state is reset to 0
                      // straight away.
                      scrollView.ScrollToAsync(ForceTelemModemResult_LB_2, ScrollToPosition.End, true);
                      forceScrollState = 0;
                    }
                });
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs after any exception, which the empty catch swallows, so the tick simply
            // produces no update.
            UHostComms.CommsUnlock();
        }
    }

    /// <summary>
    /// Does nothing when not connected and synced; this handler does not take the comms lock
    /// itself.
    /// </summary>
    private async void ForceTX_Pressed(object? sender, EventArgs e)
    {
        if (UHostComms.ConnectedAndSynced())
        {
           await U_DeviceProxy.ExecuteCommand(StationCmd.CmdEnum.CMD_FORCE_TX, 0, 0, 0, 0, 3);
           // Zeroing both counters makes the first nonzero session time reported after the press
           // replace the estimate.
           lastReportedSessionTime = 0;
           estimatedSessionTime = 0;
           // Starts the scroll sequence that Timer_Tick advances.
           forceScrollState = 1;
           sessionStartTime = DateTime.Now;
           
           // Scrolls at once so the result area is in view while the transmission runs; Timer_Tick
           // scrolls again when the sequence reaches 3.
           await scrollView.ScrollToAsync(ForceTelemModemResult_LB_2, ScrollToPosition.End, true);

        }
    }
}
