using DiagProtocol;
using WelvoRix.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace WelvoRix
{
    /// <summary>
    /// The app's copy of every block of the connected device.  The pages bind to these objects for the app's lifetime and
    /// UHostComms keeps them in sync: blocks changed by the user are written, the others are re-read in turn.
    /// </summary>
    public static class U_DeviceProxy
    {
        /// <summary>
        /// The channel arrays have this many entries. A station reporting more channels has only
        /// the first 60 listed.
        /// </summary>
        public const int MAX_CHANNELS = 60;

        public static U_DeviceVersionBlock versionBlock = new U_DeviceVersionBlock();
        public static U_ApplicationIFCfg applicationIFCfg = new U_ApplicationIFCfg();
        public static U_VA_LUT lutTable = new U_VA_LUT();
        public static U_StationInfo stationInfo = new U_StationInfo();
        public static U_SerialNumber serialNumber = new U_SerialNumber();
        public static U_Modem_ID modem_ID = new U_Modem_ID();
        public static U_StationStatus stationStatus = new U_StationStatus();
        public static U_ModemStatus modemStatus = new U_ModemStatus();
        public static U_FaultStatus faultStatus = new U_FaultStatus();
        public static U_Telemetry_Cfg telemetryCfg = new U_Telemetry_Cfg();
        public static U_TimezoneConfig timezoneCfg = new U_TimezoneConfig();
        public static ModbusPortConfig modbusPortConfig = new ModbusPortConfig();
        /// <summary>
        /// Each array's index equals its entry's ch.
        /// </summary>
        public static Channel_Cfg[] channelCfg = Enumerable.Range(0, MAX_CHANNELS).Select(ch => new Channel_Cfg() { ch = ch }).ToArray();
        public static ModbusConfig[] modbusCfg = Enumerable.Range(0, MAX_CHANNELS).Select(ch => new ModbusConfig() { ch = ch }).ToArray();
        public static SDI12Config[] SDI12Cfg = Enumerable.Range(0, MAX_CHANNELS).Select(ch => new SDI12Config() { ch = ch }).ToArray();

        private static List<VA_Object> deviceObjectList = new List<VA_Object>();

        /// <summary>
        /// The blocks of the connected device that its look-up table gives an address.
        /// </summary>
        public static List<VA_Object> proxyObjectList
        {
            get
            {
                // VA 0 marks a block that the look-up table gives no address. A new list is built
                // on every read.
                return deviceObjectList.Where(msg => msg.VA != 0).ToList();
            }
        }

        /// <summary>
        /// Proxy events: a device connected, a channel added, removed or of another type.
        /// </summary>
        public static event EventHandler<UDeviceProxy_EventArgs> ProxyEventHandler;

        public class UDeviceProxy_EventArgs : EventArgs
        {
            public enum ProxyEventType
            {
                e_Connected,
                e_Disconnected,
                e_ChannelTypeChanged,
                e_ChannelAdded,
                e_ChannelRemoved
            };
            public ProxyEventType EventType { get; set; }
            public int ChannelId { get; set; }
        }

        /// <summary>
        /// Lists the blocks of the station just connected and marks them unread so that they are read from it.
        /// </summary>
        public static void NewDeviceAppConnection()
        {
            // This reads stationInfo's channel counts, so stationInfo must already hold the new
            // station's values.
            List<VA_Object> list = new List<VA_Object>() { stationInfo, serialNumber, modem_ID, stationStatus, modemStatus, faultStatus, telemetryCfg };
            if (U_TimezoneConfig.MsgSupported())
            {
                list.Add(timezoneCfg);
            }
            if (stationInfo.ModbusChCnt > 0)
            {
                list.Add(modbusPortConfig);
            }
            // With 64 measurement channels reported, only channels 0 to 59 are listed.
            for (int ch = 0; ch < Math.Min(stationInfo.MeasurementChCnt, MAX_CHANNELS); ch++)
            {
                list.Add(channelCfg[ch]);
                // If the station has any Modbus channel, the Modbus config is listed for every
                // measurement channel; SDI12 works the same way below.
                if (stationInfo.ModbusChCnt > 0)
                {
                    list.Add(modbusCfg[ch]);
                }
                if (stationInfo.SDI12ChCnt > 0)
                {
                    list.Add(SDI12Cfg[ch]);
                }
            }
            foreach (VA_Object msg in list)
            {
                msg.ClearRemoteSynced();
            }
            // The previous device's addresses no longer apply until this device's look-up table is read.
            U_DeviceMessageInfo.SetVALut(lutTable.lut);
            deviceObjectList = list;
            // Raised after deviceObjectList is replaced, so handlers see the new blocks through
            // proxyObjectList.
            RaiseEvent(UDeviceProxy_EventArgs.ProxyEventType.e_Connected, 0);
        }

        public static void ChannelTypeChanged(int ch)
        {
            RaiseEvent(UDeviceProxy_EventArgs.ProxyEventType.e_ChannelTypeChanged, ch);
        }

        public static void ChannelAdded(int ch)
        {
            RaiseEvent(UDeviceProxy_EventArgs.ProxyEventType.e_ChannelAdded, ch);
        }

        public static void ChannelRemoved(int ch)
        {
            RaiseEvent(UDeviceProxy_EventArgs.ProxyEventType.e_ChannelRemoved, ch);
        }

        private static void RaiseEvent(UDeviceProxy_EventArgs.ProxyEventType type, int ch)
        {
            // The events are static and have no sender, so null is passed.
            ProxyEventHandler?.Invoke(null, new UDeviceProxy_EventArgs() { EventType = type, ChannelId = ch });
        }

        /// <summary>
        /// Tells the station to run a command (StationCmd.CmdEnum).  Up to 'attempts' writes until one succeeds.
        /// </summary>
        /// <returns>True when the command was written.</returns>
        public static async Task<bool> ExecuteCommand(int cmd, int d0, int d1, int d2, int d3, int attempts)
        {
            StationCmd stationCmd = new StationCmd();
            stationCmd.Cmd = cmd;
            stationCmd.Data[0] = d0;
            stationCmd.Data[1] = d1;
            stationCmd.Data[2] = d2;
            stationCmd.Data[3] = d3;

            bool written = false;
            // The lock is held over all attempts, so no other traffic comes between them.
            await UHostComms.CommsLock("CMD");
            try
            {
                // This stops at the first successful write. Attempts of 0 or less write nothing
                // and return false.
                for (int i = 0; i < attempts && !written; i++)
                {
                    written = await UHostComms.WriteMessage(stationCmd);
                }
            }
            finally
            {
                UHostComms.CommsUnlock("CMD");
            }
            return written;
        }

        /// <summary>
        /// Sets the device clock, then resets the device.
        /// </summary>
        public static async Task<bool> SyncDevice(DateTime utc)
        {
            U_SetClock clock = new U_SetClock() { DateTime = utc };
            U_DownloadCmd reset = new U_DownloadCmd() { BootloadCmd = (uint)U_DownloadCmd.BootCmd.BOOT_CMD_RESET_MICRO };

            await UHostComms.CommsLock("SYNC");
            try
            {
                // && means the reset is written only after the clock write succeeded. A failure of
                // either returns false.
                return await UHostComms.WriteMessage(clock) && await UHostComms.WriteMessage(reset);
            }
            finally
            {
                UHostComms.CommsUnlock("SYNC");
            }
        }

        /// <summary>
        /// Brings configuration values the device's interface level does not allow back into range.
        /// </summary>
        public static void ValidateDeviceConfiguration()
        {
            // All MAX_CHANNELS entries are checked, including channels the station does not have.
            foreach (SDI12Config cfg in SDI12Cfg)
            {
                cfg.ValidateMeasurementCommand();
            }
        }
    }
}
