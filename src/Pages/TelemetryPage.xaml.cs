using WelvoRix.UI_Bindings;


namespace WelvoRix;

public partial class TelemetryPage : ContentPage
{
    private ModelString_Binding  modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);
    private TelemetryStartTime_Binding startTime_Binding;
    private IDispatcherTimer timer;

    int lastReportedSessionTime = 0;
    int estimatedSessionTime = 0;
    DateTime sessionStartTime = DateTime.MinValue;
    
    int forceScrollState = 0;
    
    public TelemetryPage()
    {
        InitializeComponent();
        startTime_Binding = new TelemetryStartTime_Binding(U_DeviceProxy.telemetryCfg);

        Telemetry_Interval_Picker.BindingContext = U_DeviceProxy.telemetryCfg;
        Telemetry_StartTime_TP.BindingContext = startTime_Binding;
        Model_Title_LB.BindingContext = modelString;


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



        await UHostComms.CommsLock("TELEM_FORCE");
        try
        {
            bool ret = UHostComms.ConnectedAndSynced();

            if (ret)
            {
                ret = await UHostComms.ReadMessage(U_DeviceProxy.modemStatus, false); 
            }

            if (ret)
            {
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
                    case 0:
                        modemTypeText = "No modem installed";
                        modemTypeColor = Colors.Red;
                        break;

                    case 2:
                        modemTypeText = "LTE Modem installed";
                        modemTypeColor = Colors.LightGreen;
                        break;

                    case 1:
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
                    default:
                    case 0:
                        if (forceScrollState == 2)
                        {
                            forceScrollState = 3;
                        }
                        modemStatusText = "Modem Powered Down";
                        break;

                    case 1:   modemStatusText = "Modem Powered Down"; break;

                    case 2:   
                        if (forceScrollState == 1)
                        {
                            forceScrollState = 2;
                        }
                        modemStatusText = "Modem Powered Up"; 
                        break;  

                    case 3: modemStatusText = "Modem Connected To Network"; break;
                    case 4:  modemStatusText = "Modem Transmitting"; break;
                    case 5:   modemStatusText = "Modem Receiving"; break;
                }

                if (sessionStartTime != DateTime.MinValue && (DateTime.Now - sessionStartTime).TotalSeconds  <= 5.0) //No longer than 5 seconds to allow whenever to digest the output from UHost to infer that we are transmitting
                {
                 //Basically we know we are transmitting, but we just haven't imported the correct SessionTime
                 
                 forceButtonText = $"Transmission Running";
                 forceButtonEnabled = false;
                    
                }
                else if (U_DeviceProxy.modemStatus.ModemStatus >= 0 && U_DeviceProxy.modemStatus.ModemStatus <= 1)
                {
                   forceButtonText = $"Force Transmission";
                   forceButtonEnabled = true;
                }
                else
                {
                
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
                    case -1: 
                    default:
                    case 0:
                        modemResultText_1 = "";
                        modemResultText_2 = "";
                        break;

                    case 4:
                    case 5:
                        modemResultText_1 = "Transmit Failed.";
                        modemResultText_2 = "";
                        break;

                    case 1: 
                        modemResultText_1 = "Connection Failed.";
                        modemResultText_2 = "";
                        break;

                    case 3: 
                        modemResultText_1 = $"{U_DeviceProxy.modemStatus.BytesTx} bytes transmitted.";
                        modemResultText_2 = "Receive Failed."; 
                        break;

                    case 2:  
                        modemResultText_1 = $"{U_DeviceProxy.modemStatus.BytesTx} bytes transmitted.";
                        modemResultText_2 = $"{U_DeviceProxy.modemStatus.BytesRx} bytes received." ;
                        break;

                    case 6: 
                        modemResultText_1 = "Unknown Error Occurred."; 
                        break;
                }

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
            UHostComms.CommsUnlock();
        }
    }

    private async void ForceTX_Pressed(object? sender, EventArgs e)
    {
        if (UHostComms.ConnectedAndSynced())
        {
           await U_DeviceProxy.ExecuteCommand(2, 0, 0, 0, 0, 3);
           lastReportedSessionTime = 0;
           estimatedSessionTime = 0;
           forceScrollState = 1;
           sessionStartTime = DateTime.Now;
           
           await scrollView.ScrollToAsync(ForceTelemModemResult_LB_2, ScrollToPosition.End, true);

        }
    }
}
