/*
 * Shows one channel as a tile on a channels page, with its label and type, and lets the user read
 * a sample or open the channel's configuration page. ReadChannel greys out the tile and tells the
 * parent page that sampling has started. It then starts a sample and polls its progress every 250
 * ms until the sampler reports it is done. Finally it shows the value or an error string, restores
 * the controls and tells the parent page that sampling has stopped. Hide, Show and Reset switch
 * the buttons into or out of a waiting state.
 */
using WelvoRix.Commands;
using WelvoRix.Misc;
using WelvoRix.Messages;

namespace WelvoRix.Controls;

public partial class ChannelSelectFrame : ContentView
{
    /// <summary>
    /// Zero-based channel index, used to index the device proxy config arrays and passed to the
    /// sampler and to the navigation routes.
    /// </summary>
    public int ch;
    ChannelsPage parent;

    public ChannelSelectFrame(int _ch, ChannelsPage _parent)
	{
		InitializeComponent();
        ch = _ch;
        parent = _parent;
        ChannelTypeChanged();
	}

    public void Hide()
    {
        Read_BN.BackgroundColor = Colors.LightGray;
        Read_BN.Text = "Wait";
        Config_BN.IsVisible = false;
    }

    public void Show()
    {
        if (App.Current.Resources.TryGetValue("Primary", out object color))
            if (color is Color c)
                Read_BN.BackgroundColor = c;

        Config_BN.IsVisible = true;
    }

    public void Clear()
    {
        ChannelValue_LB.Text = "";
    }

    public void Reset()
    {
        Show();
        Read_BN.Text = "Read";
    }
    

    public async Task ReadChannel()
    {
        // Saved before the button is greyed out, so the colour it had, possibly the "Primary"
        // resource set by Show, comes back after the read.
        Color buttonColor = Read_BN.BackgroundColor;

        ChannelValue_LB.Text = "";
        sample_PB.IsVisible = true;
        sample_PB.Progress = 0.0;
        Channel_FRM.BackgroundColor = Color.Parse("#F0F0F0");
        ChannelName_LB.Background = Color.Parse("#F0F0F0");
        ChannelValue_LB.IsVisible = false;
        Read_BN.IsEnabled = false;
        Read_BN.BackgroundColor = Colors.LightGray;
        Read_BN.Text = "Reading";
        Config_BN.IsVisible = false;

        parent.SampleStart(ch);

        int status = await SampleCommand.TakeSampleStart(ch);
        float sampleValue = 0f;
        // Polling runs only if the start call succeeded; otherwise the start status is shown as
        // the error.
        if (status == U_ErrorCode.ERR_NO_ERROR)
        {
            while (true)
            {
                await Task.Delay(250);
                (bool isCompleted, int progress) = await SampleCommand.TakeSampleProcess();

                if (isCompleted)
                {
                    status = SampleCommand.TakeSampleGetResult(ref sampleValue);
                    break;
                }

                // The sampler reports progress as a percentage, so 40 becomes 0.40 on the progress
                // bar.
                sample_PB.Progress = progress/100.0;
            }
        }

        if (status == U_ErrorCode.ERR_NO_ERROR)
        {
            // Shows three decimals, so 12.5 is displayed as "12.500".
            ChannelValue_LB.Text = sampleValue.ToString("F3");
        }
        else
        {
            ChannelValue_LB.Text = U_StringTable.ErrorCode.GetErrorStr(status);
        }
                    
        sample_PB.IsVisible = false;
        Channel_FRM.BackgroundColor = Colors.White;
        ChannelName_LB.Background = Colors.White;
        ChannelValue_LB.IsVisible = true;
        Read_BN.IsEnabled = true;
        Read_BN.Text = "Read";
        Read_BN.BackgroundColor = buttonColor;
        Config_BN.IsVisible = true;
        parent.SampleStop();
    }

    public void ChannelTypeChanged()
    {
        // The one-based number is padded to two digits, so ch 0 shows as "01.", followed by the
        // label and a type text built from the channel and SDI-12 config.
        ChannelName_LB.Text = $"{ch+1:d2}. {U_DeviceProxy.channelCfg[ch].Label} ({new ChannelType_Mapping.Channel_VTypeMapDefnItem(U_DeviceProxy.channelCfg[ch], U_DeviceProxy.SDI12Cfg[ch])})";
    }

    private async void ConfigButton_Clicked(object sender, TappedEventArgs e)
    {
        // Switch and EMT models open ChannelConfigPage and every other model opens
        // ChannelSettingPage; both get the zero-based channel index.
        if(U_DeviceProxy.stationInfo.Model == U_StationInfo.MODEL_SWITCH || U_DeviceProxy.stationInfo.Model == U_StationInfo.MODEL_EMT)
        {
            await Shell.Current.GoToAsync($"ChannelConfigPage?ChannelID={ch}");
        }
        else
        {
            await Shell.Current.GoToAsync($"ChannelSettingPage?ChannelID={ch}");
        }
    }

    private async void ReadButton_Clicked(object sender, EventArgs e)
    {
        await ReadChannel();
    }
}
