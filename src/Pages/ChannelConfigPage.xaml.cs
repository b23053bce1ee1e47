/*
 * Shows one channel's summary. Shell navigation sets ChannelID from the query, which fills the
 * title, label and type text from the shared device proxy data, and shows the quick setup frame
 * only for two station models. Tapping a frame plays a short press effect, then opens the matching
 * page with the same channel ID.
 */
using WelvoRix.Messages;
using WelvoRix.Misc;
using WelvoRix.UI_Bindings;
using MauiIcons.Core;
using System.Threading.Tasks;

namespace WelvoRix;

[QueryProperty(nameof(ChannelID), "ChannelID")]
public partial class ChannelConfigPage : ContentPage
{
	int channelID;
	public ChannelConfigPage()
	{
		InitializeComponent();
		MauiIcon icon = new MauiIcon();
		Model_Title_LB.BindingContext = modelString;
	}

    public int ChannelID
    {
        get => channelID;
        set
        {
            channelID = value;
            ChannelIDUpdated();
        }
    }

	ModelString_Binding modelString = new(U_DeviceProxy.stationInfo);

	void ChannelIDUpdated()
	{
		// channelID is zero-based but shown one-based, so 0 displays "Channel 1".
		Title_LB.Text = $"Channel {channelID + 1}";
		// channelID indexes channelCfg and SDI12Cfg directly, so it must be within both arrays.
		Channel_Label_LB.Text = $"{channelID + 1}. {U_DeviceProxy.channelCfg[channelID].Label}";
		Channel_Type_LB.Text = $"({new ChannelType_Mapping.Channel_VTypeMapDefnItem(U_DeviceProxy.channelCfg[channelID], U_DeviceProxy.SDI12Cfg[channelID])})";
		ChannelQuickSetup_FRM.IsVisible = U_DeviceProxy.stationInfo.Model == U_StationInfo.MODEL_SWITCH || U_DeviceProxy.stationInfo.Model == U_StationInfo.MODEL_EMT;
	}

	async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
	{
		if (sender is Frame f)
		{
			f.Scale = 0.95;
			f.BackgroundColor = Colors.LightGray;
			await Task.Delay(100);
			f.Scale = 1;
			f.BackgroundColor = Colors.White;

			if (f == ChannelCfg_FRM)
			{
				await Shell.Current.GoToAsync($"ChannelSettingPage?ChannelID={channelID}");
			}
			else if (f == ChannelQuickSetup_FRM)
			{
				await Shell.Current.GoToAsync($"ChannelQuickConfigPage?ChannelID={channelID}");
			}
		}
	}
}
