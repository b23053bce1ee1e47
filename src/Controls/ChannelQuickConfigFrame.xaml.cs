/*
 * A content view for one quick-config preset on one device channel, with its name shown in a
 * label. When tapped, it asks the parent page to start, marks itself active, writes the preset
 * into that channel's shared configuration in U_DeviceProxy, and animates a progress bar. It then
 * shows a check image and passes itself to the parent's stop call. Hide, Reset and Active switch
 * between the dimmed, cleared and in-progress looks.
 */
using WelvoRix.Misc;
using static WelvoRix.Misc.QuickConfig_DB;
using WelvoRix.Pages;

namespace WelvoRix.Controls
{
    public partial class ChannelQuickConfigFrame : ContentView
    {
        /// <summary>
        /// Stays -1 until the constructor sets it; it indexes both channelCfg and modbusCfg.
        /// </summary>
        public int ch = -1;

        QuickSetupPage parent;
        private ConfigEntry entry;

        public ChannelQuickConfigFrame(int _ch, QuickSetupPage _parent, ConfigEntry _entry)
        {
            InitializeComponent();

            ch = _ch;
            parent = _parent;
            entry = _entry;

            QuickConfigName_LB.Text = entry.name;
        }

        public void Hide()
        {
            QuickConfigName_LB.TextColor = Colors.LightGray;
            config_PB.IsVisible = false;
        }

        public void Reset()
        {
            QuickConfigName_LB.TextColor = Colors.Black;
            config_PB.IsVisible = false;
            config_PB.Progress = 0;
            checkImage.IsVisible = false;
        }

        public void Active()
        {
            QuickConfigName_LB.TextColor = Colors.Black;
            config_PB.IsVisible = true;
        }

        public void ConfigureChannel()
        {
            U_DeviceProxy.channelCfg[ch].Type = entry.type;
            U_DeviceProxy.channelCfg[ch].Label = entry.label;
            // The preset's start time is turned into hours/minutes/seconds, shifted from the local
            // timezone to the device's, then turned back into the stored form.
            U_DeviceProxy.channelCfg[ch].StartTime = TimeUtils.FromTimeHMS(TimeUtils.LocalTimezoneToDevice(TimeUtils.ToTimeHMS(entry.startime)));
            U_DeviceProxy.channelCfg[ch].MeasurementInterval = entry.interval;
            U_DeviceProxy.channelCfg[ch].WarmupPeriod = entry.warmup;
            U_DeviceProxy.channelCfg[ch].Gain = entry.gain;
            U_DeviceProxy.channelCfg[ch].Offset = entry.offset;

            // Configure Modbus parameters
            if (U_DeviceProxy.channelCfg[ch].Type == (int)Model.CHN_TYPE.MODBUS)
            {
                U_DeviceProxy.modbusCfg[ch].BusAddress = entry.modbus_address;
                U_DeviceProxy.modbusCfg[ch].RegNumber = entry.modbus_register;
                U_DeviceProxy.modbusCfg[ch].RegEnc = entry.modbus_encoding;
                U_DeviceProxy.modbusCfg[ch].RegSrc = (short)entry.modbus_source;
                U_DeviceProxy.modbusCfg[ch].ValueType = entry.modbus_type;

                // On the newer config scheme, a differing baud becomes a per-channel override
                // divided by the scaling factor. Otherwise the shared port baud is overwritten for
                // every channel on that port. A matching baud sets the override to 0.
                if (entry.modbus_baud != U_DeviceProxy.modbusPortConfig.BaudRate)
                {
                    if (Messages.ModbusConfig.NewModbusConfig)
                        U_DeviceProxy.modbusCfg[ch].BaudRateOverride = (short)(entry.modbus_baud / Messages.ModbusConfig.BAUDRATE_SCALING_FACTOR);
                    else
                        U_DeviceProxy.modbusPortConfig.BaudRate = entry.modbus_baud;
                }
                else
                {
                    if (Messages.ModbusConfig.NewModbusConfig)
                        U_DeviceProxy.modbusCfg[ch].BaudRateOverride = 0;
                }

                if (entry.modbus_parity != U_DeviceProxy.modbusPortConfig.Parity)
                {
                    if (Messages.ModbusConfig.NewModbusConfig)
                        U_DeviceProxy.modbusCfg[ch].ParityOverride = (short)(entry.modbus_parity + 1);
                    else
                        U_DeviceProxy.modbusPortConfig.Parity = entry.modbus_parity;
                }
                else if (Messages.ModbusConfig.NewModbusConfig)
                    U_DeviceProxy.modbusCfg[ch].ParityOverride = 0;

                // Only Modbus channels get this notification.
                U_DeviceProxy.ChannelTypeChanged(ch);
            }
        }

        /// <summary>
        /// The channel is configured synchronously before the animation starts, so the progress bar
        /// is only visual.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            /* Set all other frames as old */
            parent.QuickConfigStart();

            /* Reset this frame */
            Active();

            /* Configure channel */
            ConfigureChannel();

            /* Animate PB */
            config_PB.IsVisible = true;
            // p takes the values 0, 0.25, 0.5, 0.75 and 1.0, which are exact in float. That is
            // five steps of 200 ms, about one second in all.
            for (float p = 0; p <= 1.0f; p += 0.25f)
            {
                config_PB.Progress = p;
                await Task.Delay(200);
            }

            /* Show check image */
            checkImage.IsVisible = true;

            /* Stop animation on other frames */
            parent.QuickConfigStop(this);
        }
    }
}
