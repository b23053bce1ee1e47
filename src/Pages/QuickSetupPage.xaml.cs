/*
 * Builds a quick-setup screen for one channel. On its first load it reads the quick-config entries
 * and places one ChannelQuickConfigFrame per entry in a grid, between a spacer row and a Done
 * button. The frames call back into this page to hide or reset their siblings. The channel ID
 * arrives through Shell query navigation and is passed to every frame and to the follow-up
 * settings page.
 */
using WelvoRix.Controls;
using WelvoRix.Misc;
using WelvoRix.UI_Bindings;
using System.Collections.Generic;


namespace WelvoRix.Pages;

[QueryProperty(nameof(ChannelID), nameof(ChannelID))]

public partial class QuickSetupPage : ContentPage
{
    public int ChannelID
    {
        get => channelID;
        set => channelID = value;
    }

    private List<ChannelQuickConfigFrame> quickConfigFrameList = new List<ChannelQuickConfigFrame>();
    private int channelID;
    private bool firstCall = true;
    private ModelString_Binding modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);

    public QuickSetupPage()
    {
        InitializeComponent();
        Model_Title_LB.BindingContext = modelString;
    }

    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
        // Loaded may fire more than once for the same page, and this flag keeps the grid from
        // being filled twice with duplicate rows and frames.
        if (!firstCall)
        {
            return;
        }
        firstCall = false;

        // Load all config options
        await QuickConfig_DB.LoadDB();

        int rowCount = 0;

        // Add top spacer
        config_Grid.RowDefinitions.Add(new RowDefinition { Height = 10 });
        rowCount++;

        foreach (QuickConfig_DB.ConfigEntry entry in QuickConfig_DB.entryDB)
        {
            // Add individual config components
            config_Grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
            quickConfigFrameList.Add(new ChannelQuickConfigFrame(ChannelID, this, entry));
            // rowCount is already 1 after the spacer, so frame index rowCount - 1 lands in grid
            // row rowCount; for example, the first entry is frame 0 in row 1.
            config_Grid.Add(quickConfigFrameList[rowCount - 1], 0, rowCount);
            rowCount++;
        }

        // Add done button row
        config_Grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
        Button doneButton = new Button { Text = "Done" };
        doneButton.HeightRequest = 40;
        doneButton.WidthRequest = 200;
        if (Application.Current.Resources.TryGetValue("OBREREN_Button", out var style) && style is Style bttnStyle)
        {
            doneButton.Style = bttnStyle;
        }
        doneButton.Pressed += DoneButton_Pressed;

        config_Grid.Add(doneButton, 0, rowCount);
        rowCount++;
    }

    private async void DoneButton_Pressed(object sender, EventArgs e)
    {
        // Pops this page first, so the settings page replaces it instead of stacking above it.
        await Shell.Current.Navigation.PopAsync();
        await Shell.Current.GoToAsync($"ChannelSettingPage?ChannelID={channelID}");
    }

    public void  QuickConfigStart()
    {
        foreach(ChannelQuickConfigFrame frame in quickConfigFrameList)
        {
            frame.Hide();
        }
    }

    public void QuickConfigStop(ChannelQuickConfigFrame activeFrame)
    {
        foreach (ChannelQuickConfigFrame frame in quickConfigFrameList)
        {
            // The active frame keeps its state and every other frame is reset.
            if (frame != activeFrame)
            {
                frame.Reset();
            }
        }
    }
}
