/*
 * A .NET MAUI page for editing one channel's configuration, where the channel is chosen by the
 * "ChannelID" Shell query parameter. Setting ChannelID binds every editor to that index in
 * U_DeviceProxy's channelCfg, modbusCfg and SDI12Cfg, with some going through binding adapters,
 * and then shows only the property rows that fit the selected channel type. Change handlers tell
 * U_DeviceProxy about the edit and refresh the header labels and row heights. Delete clears the
 * channel's type and returns to the channel list, while Done pops one or two pages.
 */
using Microsoft.Maui.Layouts;
using WelvoRix.Controls;
using WelvoRix.Messages;
using WelvoRix.Misc;
using WelvoRix.UI_Bindings;
using System.Runtime.CompilerServices;

namespace WelvoRix
{
    [QueryProperty(nameof(ChannelID), "ChannelID")]
    public partial class ChannelPage : ContentPage
    {
        /// <summary>
        /// Zero-based index into the U_DeviceProxy configuration collections; every visible number
        /// adds 1 to it.
        /// </summary>
        int channelID;

        public int ChannelID
        {
            get
            {
                return channelID;
            }
            // Each assignment rebinds the whole page, so the value must be a valid index into
            // channelCfg, modbusCfg and SDI12Cfg, which ChannelIDUpdated indexes directly.
            set
            {
                channelID = value;
                ChannelIDUpdated();
            }
        }

        /// <summary>
        /// Rebuilt on every ChannelID change and shared by the type picker's ItemsSource and its
        /// ChannelTypeString_Binding.
        /// </summary>
        List<ChannelType_Mapping.Channel_VTypeMapDefnItem> channelTypeList;

        ModelString_Binding modelString = new ModelString_Binding(U_DeviceProxy.stationInfo);
        /// <summary>
        /// Replaced with a new adapter for each channel, unlike modelString, which is created once
        /// per page.
        /// </summary>
        ChannelStartTime_Binding startTime_Binding;

        public ChannelPage()
        {
            InitializeComponent();

            // The encoding list depends on ModbusConfig.NewModbusConfig and is chosen only here,
            // not again when the channel changes.
            Channel_Modbus_Value_Encoding_PK.ItemsSource = ModbusConfig.NewModbusConfig ? U_StringTable.ModbusValueValueEncodingList : U_StringTable.ModbusValueValueEncodingOldList;
        }

        void ChannelIDUpdated()
        {
            Title_LB.Text = $"Channel {channelID + 1}";

            channelTypeList = ChannelType_Mapping.GenerateTypeList();
            ChannelLabelUpdate();
            startTime_Binding = new ChannelStartTime_Binding(U_DeviceProxy.channelCfg[channelID]);

            Model_Title_LB.BindingContext = modelString;
            Channel_Interval_Picker.BindingContext = U_DeviceProxy.channelCfg[channelID];
            Channel_StartTime_TP.BindingContext = startTime_Binding;
            Channel_Label_TB.BindingContext = U_DeviceProxy.channelCfg[channelID];
            Channel_Warmup_TB.BindingContext = U_DeviceProxy.channelCfg[channelID];
            Channel_Gain_TB.BindingContext = U_DeviceProxy.channelCfg[channelID];
            Channel_Offset_TB.BindingContext = U_DeviceProxy.channelCfg[channelID];

            // The Modbus and SDI12 editors bind to the same channel index as channelCfg, so the
            // three collections are indexed in parallel.
            Channel_Modbus_Bus_Address_TB.BindingContext = U_DeviceProxy.modbusCfg[channelID];
            Channel_Modbus_Register_Number_Frame.BindingContext = U_DeviceProxy.modbusCfg[channelID];
            Channel_Modbus_Register_Type_PK.BindingContext = U_DeviceProxy.modbusCfg[channelID];
            Channel_Modbus_Value_Type_PK.BindingContext = U_DeviceProxy.modbusCfg[channelID];
            Channel_Modbus_Value_Encoding_PK.BindingContext = new ModbusEncodingString_Binding(U_DeviceProxy.modbusCfg[channelID]);
            Channel_Modbus_Timeout_TB.BindingContext = U_DeviceProxy.modbusCfg[channelID];
            Channel_Modbus_Baudrate_TB.BindingContext = new ModbusBaudInt_Binding(U_DeviceProxy.modbusCfg[channelID], U_DeviceProxy.modbusPortConfig);
            Channel_Modbus_Parity_PK.BindingContext = new ModbusParityInt_Binding(U_DeviceProxy.modbusCfg[channelID], U_DeviceProxy.modbusPortConfig);

            Channel_SDI12_Address_TB.BindingContext = U_DeviceProxy.SDI12Cfg[channelID];
            Channel_SDI12_Measurement_TB.BindingContext = new SDI12_MeasurementIdxInt_Binding(U_DeviceProxy.SDI12Cfg[channelID]);
            Channel_SDI12_Command_PK.BindingContext = U_DeviceProxy.SDI12Cfg[channelID];

            OnPropertyChanged(nameof(ChannelID));
            Channel_Label_TB.BindingContext = U_DeviceProxy.channelCfg[channelID];

            // ItemsSource is assigned before the BindingContext so the picker already holds the
            // items when the binding sets its selection.
            Channel_Type_PK.ItemsSource = channelTypeList;
            Channel_Type_PK.BindingContext = new ChannelTypeString_Binding(U_DeviceProxy.channelCfg[channelID], U_DeviceProxy.SDI12Cfg[channelID], channelTypeList);

            Title = $"Channel {channelID + 1:D2}";
            // Runs last, once the type picker is bound, so SelectedItem reflects the channel's
            // stored type.
            ChannelTypeUpdate();
        }

        void Channel_Type_PK_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // The proxy is notified before the row visibility and header labels are refreshed.
            U_DeviceProxy.ChannelTypeChanged(channelID);
            ChannelTypeUpdate();
            ChannelLabelUpdate();
        }

        void Channel_Label_TB_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            // A label edit also goes through ChannelTypeChanged, and only the header labels are
            // refreshed afterwards.
            U_DeviceProxy.ChannelTypeChanged(channelID);
            ChannelLabelUpdate();
        }

        void Modbus_Value_Type_PK_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            // A fresh adapter makes the encoding picker read its value again after the value type
            // changes.
            Channel_Modbus_Value_Encoding_PK.BindingContext = new ModbusEncodingString_Binding(U_DeviceProxy.modbusCfg[channelID]);
        }

        void ChannelTypeUpdate()
        {
            // Both groups start hidden, so when no type is selected or the SensorVType is neither
            // 1 nor 2, no Modbus or SDI12 rows show.
            var SDI12_Size = new GridLength(0, GridUnitType.Absolute);
            var Modbus_Size = new GridLength(0, GridUnitType.Absolute);

            var channelChecking = Channel_Type_PK.SelectedItem as ChannelType_Mapping.Channel_VTypeMapDefnItem;
            if (channelChecking != null)
            {
                // For example, a SensorVType of 1 gives the eight Modbus rows a height of 70 and
                // leaves the three SDI12 rows at 0.
                if (channelChecking.SensorVType == 1)
                {
                    Modbus_Size = new GridLength(70, GridUnitType.Absolute);
                    SDI12_Size = new GridLength(0, GridUnitType.Absolute);
                }
                else if (channelChecking.SensorVType == 2) //SDI12
                {
                    Modbus_Size = new GridLength(0, GridUnitType.Absolute);
                    SDI12_Size = new GridLength(70, GridUnitType.Absolute);
                }
            }

            // Rows are found through each frame's grid row, so the row indexes are not hard-coded
            // here.
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Bus_Address_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Register_Number_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Register_Type_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Value_Type_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Value_Encoding_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Timeout_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Baudrate_Frame)].Height = Modbus_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_Modbus_Parity_Frame)].Height = Modbus_Size;

            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_SDI12_Address_Frame)].Height = SDI12_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_SDI12_Measurement_Frame)].Height = SDI12_Size;
            Property_Grid.RowDefinitions[Property_Grid.GetRow(Channel_SDI12_Command_Frame)].Height = SDI12_Size;
        }

        void ChannelLabelUpdate()
        {
            // For example, channelID 0 with the label "Flow" shows "1. Flow".
            Channel_Label_LB.Text = $"{channelID + 1}. {U_DeviceProxy.channelCfg[channelID].Label}";

            // The type text is taken from a Channel_VTypeMapDefnItem built from the current
            // channel and SDI12 config, shown in parentheses.
            Channel_Type_LB.Text = $"({new ChannelType_Mapping.Channel_VTypeMapDefnItem(U_DeviceProxy.channelCfg[channelID], U_DeviceProxy.SDI12Cfg[channelID])})";
        }

        async void Button_Pressed(System.Object sender, System.EventArgs e)
        {
            // Nothing changes unless the user confirms.
            bool answer = await DisplayAlert("", "Are you sure you want to delete channel?", "Yes", "No");

            if(answer)
            {
                // The type is reset to 0 before ChannelRemoved is called, and then an absolute
                // route returns to the channel list.
                U_DeviceProxy.channelCfg[channelID].Type = 0;
                U_DeviceProxy.ChannelRemoved(channelID);

                await Shell.Current.GoToAsync($"//Configuration/Channels");
            }
        }

        async void DoneButton_Pressed(System.Object sender, System.EventArgs e)
        {
            await Shell.Current.Navigation.PopAsync();
            // After the first pop, a ChannelConfigPage left on top is popped as well, so Done
            // skips past it.
            if (Shell.Current.CurrentPage is ChannelConfigPage)
                await Shell.Current.Navigation.PopAsync();
        }
    }
}
