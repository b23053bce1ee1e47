/*
 * Lets the user download device log records, either for a chosen date and time range or the whole
 * log, shows progress while the download runs, and writes the collected records to a CSV file that
 * is handed to the platform share sheet. Either download button starts a download through
 * U_Datalog, and pressing it again cancels. Progress and completion arrive through U_Datalog's
 * static event, which the constructor subscribes to and which is ignored unless downloadRunning is
 * set. DownloadStart must run before the U_Datalog call and DownloadStarted after it, because the
 * event handler writes to the actionButton that DownloadStart stores.
 */
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace WelvoRix;

public partial class DeviceLogDownloadPage : ContentPage
{
    /// <summary>
    /// Assigned in the constructor as the BindingContext of the model title label.
    /// </summary>
    UI_Bindings.ModelString_Binding modelString = new(U_DeviceProxy.stationInfo);

    /// <summary>
    /// Set by DownloadStart and cleared by cancel or completion; while true, the event handler
    /// updates the UI and either download button acts as cancel.
    /// </summary>
    bool downloadRunning;

    /// <summary>
    /// Starts at DateTime.MinValue, so the first progress event always passes the one-second
    /// throttle.
    /// </summary>
    DateTime lastUIUpdate;
    DateTime downloadStartTime;

    Button actionButton;

    public DeviceLogDownloadPage()
    {
        InitializeComponent();
        Model_Title_LB.BindingContext = modelString;

        // The default range is the last 24 hours; time pickers take the time of day as a TimeSpan
        // since midnight, so 14:30 now gives from yesterday 14:30 to today 14:30.
        DateTime now = DateTime.Now;
        DateTime dayBefore = now.AddDays(-1);
        From_DP.Date = dayBefore.Date;
        From_TP.Time = dayBefore - dayBefore.Date;
        To_DP.Date = now.Date;
        To_TP.Time = now - now.Date;

        U_Datalog.DataLogEventHandler += U_Datalog_DataLogEventHandler;
    }

    void U_Datalog_DataLogEventHandler(object sender, U_Datalog.U_Datalog_EventArgs e)
    {
        // Only update UI if we are running the progress. Otherwise, let the processing go without it
        if (!downloadRunning)
        {
            return;
        }

        // A null argument yields a null EventType, matches no case and is ignored.
        switch (e?.EventType)
        {
            case U_Datalog.U_Datalog_EventArgs.DataLogEventType.e_Update:
                // Once per second, update the UI
                if ((DateTime.Now - lastUIUpdate).TotalSeconds >= 1d)
                {
                    // The handler may run off the UI thread, so control updates are posted to the
                    // main thread.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        download_PB.Progress = e.Progress;
                        TimeSpan timeRunning = DateTime.Now - downloadStartTime;
                        // Elapsed time appears only after 10 seconds; 75 seconds shows "Cancel -
                        // 01:15", and 1h 2m 3s shows "Cancel - 01:02:03".
                        if (timeRunning.TotalSeconds > 10d)
                        {
                            if (timeRunning.Hours > 0)
                            {
                                actionButton.Text = $"Cancel - {timeRunning.Hours:D2}:{timeRunning.Minutes:D2}:{timeRunning.Seconds:D2}";
                            }
                            else
                            {
                                actionButton.Text = $"Cancel - {timeRunning.Minutes:D2}:{timeRunning.Seconds:D2}";
                            }
                        }
                    });
                    // Set on the event's thread right after posting, so later events within the
                    // second are dropped.
                    lastUIUpdate = DateTime.Now;
                }
                break;
            case U_Datalog.U_Datalog_EventArgs.DataLogEventType.e_Complete:
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DownloadComplete();
                });
                break;
        }
    }

    async void Share_BN_Clicked(object sender, EventArgs e)
    {
        // Create the file in the app data folder
        DateTime now = DateTime.Now;
        // The timestamp is local time in yyyyMMddHHmmss order, making names unique per second.
        string targetFileName = $"IMEI_{U_DeviceProxy.modem_ID.IMEI}_{now.ToString("yyyy")}{now.ToString("MM")}{now.ToString("dd")}{now.ToString("HH")}{now.ToString("mm")}{now.ToString("ss")}.csv";
        string target_file = Path.Combine(FileSystem.Current.AppDataDirectory, targetFileName);
        using (Stream output_stream = File.OpenWrite(target_file))
        {
            using (StreamWriter stream_writer = new StreamWriter(output_stream))
            {
                await stream_writer.WriteLineAsync("#,Timestamp,Type,Channel,Reading,Other");

                foreach (Misc.U_DisplayableDataLogRecord drecord in U_Datalog.eventList)
                {
                    // One row per record in U_Datalog.eventList order, with values written
                    // unquoted.
                    await stream_writer.WriteLineAsync($"{drecord.RecordOffset},{drecord.TimeStamp},{drecord.Type},{drecord.Channel},{drecord.Value1},{drecord.Value2}");
                }
            }
        }

        // Share the file
        var shareFile = new ShareFileRequest
        {
            Title = targetFileName,
            File = new ShareFile(target_file)
        };
        // Runs after both using blocks end, so the file is flushed and closed before it is shared.
        await Share.RequestAsync(shareFile);
    }


    /// <summary>
    /// Runs once U_Datalog has accepted the request: the button becomes a live Cancel and the
    /// elapsed clock starts.
    /// </summary>
    private void DownloadStarted(Button button)
    {
        actionButton = button;

        // Fully started
        Activity_IND.IsRunning = false;
        actionButton.Text = "Cancel";
        actionButton.IsEnabled = true;
        downloadStartTime = DateTime.Now;
    }

    /// <summary>
    /// Hides the other download button so only the active one can cancel, and disables the active
    /// one until DownloadStarted.
    /// </summary>
    private void DownloadStart(Button button)
    {
        actionButton = button;

        // GO was pressed. Clear screen in preparation for download, and wait
        Activity_IND.IsRunning = true;
        download_PB.Progress = 0;
        download_PB.IsVisible = true;
        Share_BN.IsVisible = false;
        From_DP.IsEnabled = false;
        From_TP.IsEnabled = false;
        To_DP.IsEnabled = false;
        To_TP.IsEnabled = false;
        if (actionButton == CompleteDownload_BN)
        {
            Download_BN.IsVisible = false;
        }
        else
        {
            CompleteDownload_BN.IsVisible = false;
        }
        actionButton.IsEnabled = false;
        actionButton.Text = "Wait";

        downloadRunning = true;
    }

    private void DownloadCancel()
    {
        // Differs from DownloadComplete only by resetting U_Datalog and keeping Share hidden.
        U_Datalog.Reset();

        download_PB.IsVisible = false;
        downloadRunning = false;
        Share_BN.IsVisible = false;
        From_DP.IsEnabled = true;
        From_TP.IsEnabled = true;
        To_DP.IsEnabled = true;
        To_TP.IsEnabled = true;
        CompleteDownload_BN.Text = "Download All Records";
        Download_BN.Text = "Download Selected Records";
        CompleteDownload_BN.IsVisible = true;
        Download_BN.IsVisible = true;
        downloadRunning = false;
    }

    private void DownloadComplete()
    {
        download_PB.IsVisible = false;
        downloadRunning = false;
        Share_BN.IsVisible = true;
        From_DP.IsEnabled = true;
        From_TP.IsEnabled = true;
        To_DP.IsEnabled = true;
        To_TP.IsEnabled = true;
        CompleteDownload_BN.Text = "Download All Records";
        Download_BN.Text = "Download Selected Records";
        CompleteDownload_BN.IsVisible = true;
        Download_BN.IsVisible = true;
        downloadRunning = false;
    }

    async void Button_Pressed(object sender, EventArgs e)
    {
        if (downloadRunning)
        {
            DownloadCancel();
            return;
        }

        // Pressed Go. Start accepting events and stats updates
        DateTime start = new DateTime(From_DP.Date.Year, From_DP.Date.Month, From_DP.Date.Day, From_TP.Time.Hours, From_TP.Time.Minutes, From_TP.Time.Seconds);
        DateTime end = new DateTime(To_DP.Date.Year, To_DP.Date.Month, To_DP.Date.Day, To_TP.Time.Hours, To_TP.Time.Minutes, To_TP.Time.Seconds);

        // Buffer by a minute on each end
        start = start.AddMinutes(-1);
        // Each end is widened by one minute, so 10:00 to 11:00 requests 09:59 to 11:01.
        end = end.AddMinutes(1);

        DownloadStart(Download_BN);

        // Reversed picks are swapped so the earlier time is always passed first.
        if (end > start)
        {
            // Awaited, so the button stays disabled and reads "Wait" until the range request
            // returns.
            await U_Datalog.StartReadFromLogFromTo(start, end);
        }
        else
        {
            await U_Datalog.StartReadFromLogFromTo(end, start);
        }

        DownloadStarted(Download_BN);
    }

    /// <summary>
    /// Same cancel-or-start toggle as Button_Pressed, but reads from the end of the log with no
    /// date range.
    /// </summary>
    void CompleteLogDownload_Pressed(object sender, EventArgs e)
    {
        if (downloadRunning)
        {
            DownloadCancel();
            return;
        }

        // Pressed Go. Start accepting events and stats updates
        DownloadStart(CompleteDownload_BN);

        U_Datalog.StartSetupReadFromLast(500000);

        DownloadStarted(CompleteDownload_BN);
    }
}
