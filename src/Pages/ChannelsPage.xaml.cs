/*
 * Builds and maintains a vertical list of channel frames for the connected device, with one row
 * for each measurement channel whose configured Type is nonzero and an add-channel button below
 * them. The list is rebuilt from shared U_DeviceProxy state when the page is constructed and
 * whenever the proxy reports a connect, disconnect, channel added or channel removed event. Type
 * changes are instead passed to the matching frame. Frames are given this page, and SampleStart
 * and SampleStop hide and restore the other channels and buttons around sampling. Read-all walks
 * the frames in order, awaiting each read before the next one starts.
 */
using WelvoRix.UI_Bindings;
using WelvoRix.Controls;
using WelvoRix.Misc;

namespace WelvoRix;

public partial class ChannelsPage : ContentPage
{
    /// <summary>
    /// Created in UpdateChannelsList only when the OBREREN_Button style resource is found.
    /// </summary>
    private Button addButton;
    ModelString_Binding modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);

    /// <summary>
    /// Frames in display order: the frame at index k sits in grid row k.
    /// </summary>
    List<ChannelSelectFrame> channelFrameList = new List<ChannelSelectFrame>();

    public ChannelsPage()
    {
        InitializeComponent();
        Model_Title_LB.BindingContext = modelString;
        UpdateChannelsList();

        U_DeviceProxy.ProxyEventHandler += U_DeviceProxy_ProxyEventHandler;
    }

    public void SampleStart(int ch)
    {
        ReadAll_BN.IsVisible = false;
        // Hides every frame except the one for channel ch, leaving only the sampling channel and
        // no read-all or add button.
        foreach(var item in channelFrameList)
        {
            if(item.ch != ch)
                item.Hide();
        }
        addButton.IsVisible = false;
    }

    public void SampleStop()
    {
        ReadAll_BN.IsVisible = true;
        foreach (var item in channelFrameList)
        {
            // Reset is applied to every frame, including the frames SampleStart hid.
            item.Reset();
        }
        addButton.IsVisible = true;
    }

    void UpdateChannelsList()
    {
        bool configExists = false;

        Grid grid = new Grid
        {
            RowDefinitions = {
                new RowDefinition { Height = new GridLength(70) }
            },
            ColumnDefinitions = {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            },
            VerticalOptions = LayoutOptions.Start
        };

        // The row defined in the initializer is discarded, so rows exist only for created frames.
        grid.RowDefinitions.Clear();
        channelFrameList.Clear();
        for (int i = 0; i < U_DeviceProxy.stationInfo.MeasurementChCnt; i++)
        {
            // Slots with Type 0 get no frame. For example, with four channels typed [3,0,9,0],
            // channels 0 and 2 take rows 0 and 1.
            if (U_DeviceProxy.channelCfg[i].Type != 0)
            {
                configExists = true;
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                ChannelSelectFrame frame = new ChannelSelectFrame(i, this);
                channelFrameList.Add(frame);
                grid.Add(frame, 0, channelFrameList.Count - 1);
            }
        }

        // Gray text when no channel is configured.
        if (configExists)
            ReadAll_BN.TextColor = Colors.Black;
        else
            ReadAll_BN.TextColor = Colors.LightGray;

        // This extra auto row, at index channelFrameList.Count, holds the add button.
        grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });


        if (Application.Current.Resources.TryGetValue("OBREREN_Button", out var obj))
        {
            if (obj is Style style)
            {
                addButton = new Button
                {
                    Style = style,
                    Text = "+ Add Channel",
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(20, 0, 0, 5),
                    Padding = new Thickness(10, 0),
                    WidthRequest = 200,
                    CornerRadius = 10
                };
                addButton.Clicked += AddButton_Clicked;
                grid.Add(addButton, 0, channelFrameList.Count);

            }
        }

        ChannelScrollView.Content = grid;
    }

    private void AddButton_Clicked(object sender, EventArgs e)
    {
        // Fills the first slot with Type 0 with default settings, or does nothing if every slot is
        // used.
        for(int i=0; i< U_DeviceProxy.stationInfo.MeasurementChCnt; i++)
        {
            if (U_DeviceProxy.channelCfg[i].Type == 0)
            {
                // Modify Channel Config
                U_DeviceProxy.channelCfg[i].Type = 9;
                // Labels are 1-based, so slot 2 becomes "Ch 3".
                U_DeviceProxy.channelCfg[i].Label = $"Ch {i+1}";
                // A start time of 0, converted from the local timezone to the device's timezone.
                U_DeviceProxy.channelCfg[i].StartTime = TimeUtils.FromTimeHMS(TimeUtils.LocalTimezoneToDevice(TimeUtils.ToTimeHMS(0)));
                // Sets an interval of 3600, clears the other timing and scaling fields, and sets
                // the gain to 1.
                U_DeviceProxy.channelCfg[i].MeasurementInterval = 3600;
                U_DeviceProxy.channelCfg[i].AveragingTime = 0;
                U_DeviceProxy.channelCfg[i].SamplingInterval = 0;
                U_DeviceProxy.channelCfg[i].Gain = 1.0f;
                U_DeviceProxy.channelCfg[i].Offset = 0.0f;
                U_DeviceProxy.channelCfg[i].TelemetryValue = 0;
                U_DeviceProxy.channelCfg[i].LoggingValue = 0;
                U_DeviceProxy.channelCfg[i].WarmupPeriod = 0;
                U_DeviceProxy.ChannelAdded(i);
                break;
            }
        }
    }

    private async void ReadAll_BN_Clicked(object sender, EventArgs e)
    {
        // Stays hidden while the reads are awaited, so a second run cannot start in the middle of
        // this one.
        ReadAll_BN.IsVisible = false;
        for (int i = 0; i < channelFrameList.Count; i++)
        {
            channelFrameList[i].Clear();
        }

        for (int i=0; i<channelFrameList.Count; i++)
        {
            // Each frame is scrolled into view without animation before its read, and the reads
            // run one at a time.
            await ChannelScrollView.ScrollToAsync(channelFrameList[i], ScrollToPosition.Start, false);
            await channelFrameList[i].ReadChannel();
        }
        for (int i = 0; i < channelFrameList.Count; i++)
        {
            channelFrameList[i].Reset();
        }
        ReadAll_BN.IsVisible = true;
    }

    private void U_DeviceProxy_ProxyEventHandler(object? sender, U_DeviceProxy.UDeviceProxy_EventArgs e)
    {
        switch (e.EventType)
        {
            case U_DeviceProxy.UDeviceProxy_EventArgs.ProxyEventType.e_Connected:
            case U_DeviceProxy.UDeviceProxy_EventArgs.ProxyEventType.e_Disconnected:
            case U_DeviceProxy.UDeviceProxy_EventArgs.ProxyEventType.e_ChannelAdded:
            case U_DeviceProxy.UDeviceProxy_EventArgs.ProxyEventType.e_ChannelRemoved:
                // A full rebuild replaces every frame and the add button, then gLayout is asked to
                // re-arrange.
                UpdateChannelsList();
                ((IView)gLayout).InvalidateArrange();
                break;
            case U_DeviceProxy.UDeviceProxy_EventArgs.ProxyEventType.e_ChannelTypeChanged:
                // Only frames whose ch matches e.ChannelId are notified; other event types are
                // ignored by this switch.
                foreach(var item in channelFrameList)
                {
                    if(item.ch == e.ChannelId)
                    {
                        item.ChannelTypeChanged();
                    }
                }
                break;
        }
    }
}
