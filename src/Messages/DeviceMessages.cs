/*
 * Describes device records such as the boot command block, clock, station info, modem and fault
 * status, station commands and SDI-12 channel settings. It also holds the static
 * U_DeviceMessageInfo, which keeps the address table and interface version shared by every message
 * class. Most records here return a literal VA. SDI12Config, like ModbusConfig, derives its
 * address from ch through Get_VA_Address. SetVALut and SetDeviceAPIVersion must run before table
 * lookups or version checks give real answers; until then addresses resolve to 0 and every
 * CheckInterfaceLevel call returns false.
 */
using DiagProtocol;
using System.Reflection;

namespace WelvoRix.Messages
{
    public class U_DeviceVersionBlock : VersionBlock
    {
        public enum DEVICE_APP_TYPE {
            APP_UNKNOWN,
            APP_LOADER,
            APP_LOGGER
        }

        /// <summary>
        /// Classifies the running image by substring tests on ApplicationName, which are ordinal
        /// and case-sensitive. The logger marker is tested first, so a name containing both markers
        /// is reported as a logger; a name with neither gives APP_UNKNOWN.
        /// </summary>
        public DEVICE_APP_TYPE Type
        {
            get
            {
                if (ApplicationName.Contains("OBREREN_LOGGER")) {
                    return DEVICE_APP_TYPE.APP_LOGGER;
                }
                else if (ApplicationName.Contains("LOADER")) {
                    return DEVICE_APP_TYPE.APP_LOADER;
                }
                else {
                    return DEVICE_APP_TYPE.APP_UNKNOWN;
                }
            }
        }
    }

    #region Download command

    public class U_DownloadCmd : VA_Object
    {
        public enum BootCmd
        {
            BOOT_CMD_NULL                              = 0,
            BOOT_CMD_CLEAR_APPL_CACHE                  = 1,
            BOOT_CMD_RESET_MICRO                       = 2,
            BOOT_CMD_JUMP_TO_LOADER                    = 3,
            BOOT_CMD_JUMP_TO_APPLICATION               = 4
        }


        public enum BootCmdRes {
            EOK                                         = 0x00,
            INVALID_APPLICATION_CHECKSUM                = 0x01,
            FLASH_FAULT_ERASE_FAILED                    = 0x02,
            INVALID_COMMAND                             = 0x04
        }

        /// <summary>
        /// A literal address that does not use the shared table, so it resolves even before
        /// SetVALut has been called.
        /// </summary>
        public override uint VA
        {
            get
            {
                return 0x4010_7000;
            }
        }

        [SerialisationField(0)]
        public uint No_Autorun { get; set; }
        /// <summary>
        /// Carries a BootCmd value as a raw uint; cast to or from the enum when writing or reading
        /// it.
        /// </summary>
        [SerialisationField(1)]
        public uint BootloadCmd { get; set; }
        [SerialisationField(2)]
        public uint Done { get; set; }
        /// <summary>
        /// Carries a BootCmdRes value in raw uint form.
        /// </summary>
        [SerialisationField(3)]
        public uint Error_Result { get; set; }
        [SerialisationField(4)]
        public uint Last_Cmd_Completed { get; set; }
    }

    #endregion

    #region SerialNumber

    public class U_SerialNumber : VA_Object
    {
        public override uint VA
        {
            get
            {
                return 0x4002_0000;
            }
        }
        [SerialisationField(0)]
        public uint SerialNumber { get; set; }
    }

    #endregion

    #region Clock Message

    public class U_SetClock : VA_Object
    {
        public override uint VA
        {
            get
            {
                return 0x4010_3000;
            }
        }

        [SerialisationField(0)]
        public byte Year { get; set; }
        [SerialisationField(1)]
        public byte Month { get; set; }
        [SerialisationField(2)]
        public byte Day { get; set; }
        [SerialisationField(3)]
        public byte DayOfWeek { get; set; }
        [SerialisationField(4)]
        public byte Hour { get; set; }
        [SerialisationField(5)]
        public byte Minute { get; set; }
        [SerialisationField(6)]
        public byte Second { get; set; }

        /// <summary>
        /// Write-only. It fills the seven byte fields from a DateTime and has no getter to rebuild
        /// one.
        /// </summary>
        public DateTime DateTime
        {
            set
            {
                // The year is stored as an offset from 2000 in one byte, so only years 2000 to
                // 2255 fit; any other year wraps in the unchecked cast.
                Year = (byte)(value.Year - 2000);
                Month = (byte)value.Month;
                Day = (byte)value.Day;
                // DateTime numbers Sunday as 0. Here Sunday becomes 7, so the stored week runs
                // from Monday 1 to Sunday 7.
                if (value.DayOfWeek == 0) {
                    DayOfWeek = 7;
                } else
                {
                    DayOfWeek = (byte)value.DayOfWeek;
                }
                Hour = (byte)value.Hour;
                Minute = (byte)value.Minute;
                Second = (byte)value.Second;
            }
        }
    }

    #endregion

    #region Station info

    public class U_StationInfo : VA_Object
    {
        public const uint STATION_INFO_MAGIC = 0xDEADBEEF;

        public override uint VA
        {
            get
            {
                return 0x4010_6800;
            }
        }

        [SerialisationField(0)]
        public int Magic { get; set; } // Should be 0xDEADBEEF
        [SerialisationField(1)]
        public int Model { get; set; }
        [SerialisationField(2)]
        public int MeasurementChCnt { get; set; }
        [SerialisationField(3)]
        public int _4_20_ChCnt { get; set; }
        [SerialisationField(4)]
        public int OutputChCnt { get; set; }
        [SerialisationField(5)]
        public int OnboardBaro { get; set; }
        [SerialisationField(6)]
        public int HardwareVer { get; set; }
        [SerialisationField(7)]
        public int OnboardAccel { get; set; }
        [SerialisationField(8)]
        public int ModbusChCnt { get; set; }
        [SerialisationField(9)]
        public int SDI12ChCnt { get; set; }
        [SerialisationField(10)]
        public int VWSlocalChCnt {  get; set; }

        public const int MODEL_SWITCH = 0;
        public const int MODEL_VWT_QUAD_CH = 1;
        public const int MODEL_MAGFLOWMETER = 2;
        public const int MODEL_VWT_SINGLE_CH = 3;
        public const int MODEL_TILT_METER = 4;
        public const int MODEL_VWT_DUAL_LOCAL_CH = 5;
        public const int MODEL_VWT_QUAD_LOCAL_CH = 6;
        public const int MODEL_VWT_OCTA_LOCAL_CH = 7;
        public const int MODEL_EMT = 8;
        /// <summary>
        /// Reports outputs only when OutputChCnt is positive, and never for MODEL_TILT_METER
        /// whatever its count.
        /// </summary>
        private bool OutputSupported
        {
            get
            {
                if (Model == MODEL_TILT_METER)
                {
                    return false;
                }
                return OutputChCnt > 0;
            }
        }
    }

    #endregion

    #region Modem identification

    public class U_Modem_ID : VA_Object
    {
        public override uint VA
        {
            get
            {
                return 0x4010_1000;
            }
        }

        [FieldSize(32)]
        [SerialisationField(0)]
        public string? Manufacturer { get; set; }

        [FieldSize(32)]
        [SerialisationField(1)]
        public string? Model_id { get; set; }

        [FieldSize(32)]
        [SerialisationField(2)]
        public string? Revision { get; set; }

        [FieldSize(32)]
        [SerialisationField(3)]
        public string? IMEI { get; set; }

        /// <summary>
        /// Modem kind, to be compared against the MODEM_ constants at the end of this class.
        /// </summary>
        [SerialisationField(4)]
        public int Type { get; set; }

        [FieldSize(32)]
        [SerialisationField(5)]
        public string? ICCID { get; set; }

        /// <summary>
        /// Groups the ICCID into characters 6 to 9, 10 to 13 and 14 to 17 plus its final character,
        /// separated by spaces. A null ICCID, or one shorter than 15 characters, gives an empty
        /// string.
        /// </summary>
        public string ICCID_Formatted
        {
            get
            {
                var res = "";

                if (ICCID != null)
                {
                    if (ICCID.Length < 15) {
                        return "";
                    }

                    // Example: "01234567890123456789" (20 characters) yields "6789 0123 4567 9",
                    // dropping characters 0 to 5 and 18.
                    res += ICCID.Substring(6, 4);
                    res += " ";
                    res += ICCID.Substring(10, 4);
                    res += " ";
                    res += ICCID.Substring(14, 4);
                    res += " ";
                    res += ICCID.Substring(ICCID.Length - 1, 1);
                }

                return res;
            }

        }
        public const int MODEM_NONE     = 0;
        public const int MODEM_IRIDIUM  = 1;
        public const int MODEM_CELLULAR = 2;
        public const int MODEM_MYRIOTA  = 3;
    }

    #endregion

    #region Modem status

    public class U_ModemStatus : VA_Object
    {
        public override uint VA
        {
            get
            {
                return 0x4010_4000;
            }
        }

        [SerialisationField(0)]
        public int          Signal_strength { get; set; }
        /// <summary>
        /// Holds one of the MODEM_STATUS_ constants below.
        /// </summary>
        [SerialisationField(1)]
        public int          ModemStatus { get; set; }
        /// <summary>
        /// Holds one of the MODEM_TELEMETRY_ constants, where -1 means no result.
        /// </summary>
        [SerialisationField(2)]
        public int          LastTelemResult { get; set; }
        [SerialisationField(3)]
        public int          BytesTx { get; set; }
        [SerialisationField(4)]
        public int          BytesRx { get; set; }
        [SerialisationField(5)]
        public int          SessionTime { get; set; }

        public const int MODEM_STATUS_POWERED_DOWN      = 0;
        public const int MODEM_STATUS_POWERING_UP       = 1;
        public const int MODEM_STATUS_POWERED_UP        = 2;
        public const int MODEM_STATUS_NETWORK_CONNECTED = 3;
        public const int MODEM_STATUS_TX_ING            = 4;
        public const int MODEM_STATUS_RX_ING            = 5;

        public const int MODEM_TELEMETRY_NO_RES                 = -1;
        public const int MODEM_TELEMETRY_RES_RUNNING            = 0;
        public const int MODEM_TELEMETRY_RES_CONNECTION_FAILURE = 1;
        public const int MODEM_TELEMETRY_RES_TX_OK_RX_OK        = 2;
        public const int MODEM_TELEMETRY_RES_TX_OK_RX_FAIL      = 3;
        public const int MODEM_TELEMETRY_RES_TX_FAIL_RX_OK      = 4;
        public const int MODEM_TELEMETRY_RES_TX_FAIL_RX_FAIL    = 5;
        public const int MODEM_TELEMETRY_RES_UNKNOWN            = 6;
    }

    #endregion

    #region Fault status

    public class U_FaultStatus : VA_Object
    {
        /// <summary>
        /// Each fault constant occupies its own bit, from bit 0 to bit 23, so several faults can be
        /// set in Current at once.
        /// </summary>
        public const uint FLT_RTC_INIT                  = 1 << 0;
        public const uint FLT_RTC                       = 1 << 1;
        public const uint FLT_IRIDIUM_INIT              = 1 << 2;
        public const uint FLT_UNITTEST_FAIL             = 1 << 3;
        public const uint FLT_SOFTWARE_VERSION          = 1 << 4;
        public const uint FLT_BATTERY_CONFLICT          = 1 << 5;
        public const uint FLT_CHARGER_FLT               = 1 << 6;
        public const uint FLT_FLASH_INIT                = 1 << 7;
        public const uint FLT_FLASH_PROTECTION          = 1 << 8;
        public const uint FLT_HARDWARE_VER              = 1 << 9;
        public const uint FLT_BLE_CFG                   = 1 << 10;
        public const uint FLT_LOG_INIT                  = 1 << 11;
        public const uint FLT_BAROMETER_INIT            = 1 << 12;
        public const uint FLT_EEPROM_INIT               = 1 << 13;
        public const uint FLT_KX132                     = 1 << 14;
        public const uint FLT_RS485                     = 1 << 15;
        public const uint FLT_PRODUCTION                = 1 << 16;
        public const uint FLT_HARDWARE_VER_NOT_SET      = 1 << 17;
        public const uint FLT_TAMPER                    = 1 << 18;
        public const uint FLT_HARDWARE_AUTH             = 1 << 19;
        public const uint FLT_TELEMETRY_FAILURE         = 1 << 20;
        public const uint FLT_BAD_CFG                   = 1 << 21;
        public const uint FLT_OVERRIDE_ACTIVE           = 1 << 22;
        public const uint FLT_SIM_FAIL                  = 1 << 23;

        public override uint VA {
            get
            {
                return 0x4010_0000;
            }
        }

        /// <summary>
        /// Fault bitmask read from the device; test a flag with (Current &amp; FLT_x) != 0.
        /// Example: 0x00200001 has FLT_RTC_INIT (bit 0) and FLT_BAD_CFG (bit 21) set.
        /// </summary>
        [SerialisationField(0)]
        public uint Current { get; set; }

    }


    #endregion

    #region Station commands
    

    /// <summary>
    /// Command record at a literal address. Cmd carries a CmdEnum code, and Data is an int array
    /// whose length is fixed by the constructor used.
    /// </summary>
    public class StationCmd : VA_Object
    {
        /// <summary>
        /// The codes are not contiguous: no constant here has the value 17 or 18.
        /// </summary>
        public static class CmdEnum
        {
            public const int CMD_NONE                   = 0;
            public const int CMD_SAMPLE                 = 1;
            public const int CMD_FORCE_TX               = 2;
            public const int CMD_SYNC_TO_SATELLITE      = 3;
            public const int CMD_READ_ADC_RAW           = 4;
            public const int CMD_FORCE_MEASUREMENT      = 5;
            public const int CMD_DEL_USER_CFG           = 6;
            public const int CMD_DEL_ALL_CFG            = 7;
            public const int CMD_ENTER_SHIPPING_MODE    = 8;
            public const int CMD_EXIT_SHIPPING_MODE     = 9;
            public const int CMD_BLE_LOOPBACK_ON        = 10;
            public const int CMD_BLE_LOOPBACK_OFF       = 11;
            public const int CMD_LED_TEST               = 12;
            public const int CMD_RELAY_ON               = 13;
            public const int CMD_RELAY_OFF              = 14;
            public const int CMD_CHARGER_FORCE_ON       = 15;
            public const int CMD_CHARGER_AUTO           = 16;
            public const int CMD_SDI_DISCOVER           = 19;
            public const int CMD_LOG_SEARCH             = 20;
            public const int CMD_MODBUS_REG_READ        = 21;
            public const int CMD_MODBUS_REG_WRITE       = 22;
            public const int CMD_TEST_TELEM_TX          = 23;
            public const int CMD_LOG_CLEAR              = 24;
            public const int CMD_TEST_FLASH             = 25;
            public const int CMD_PWR_RAIL_CTRL          = 26;
            public const int CMD_FORCE_WATCHDOG         = 27;
            public const int CMD_FORCE_BLE_SHUTDOWN     = 28;
            public const int CMD_TEST_LOOP              = 29;
            public const int CMD_TEST_HEADER            = 30;
            public const int CMD_SET_PASSTHROUGH_MODE   = 31;
            public const int CMD_SDI_XFER               = 32;
            public const int CMD_RST_IPI_CFG            = 33;
            public const int CMD_CELLULAR_MODE          = 34;
            public const int CMD_SENSOR_UPGRADE         = 35;
            public const int CMD_GET_SENSOR_TYPE        = 36;
            public const int CMD_ACCEL_WAKEUP           = 37;
            public const int CMD_ACCEL_SHUTDOWN         = 38;
            public const int CMD_ERASE_CFG              = 39;
            public const int CMD_LOG_SPEED_TEST         = 40;
            public const int CMD_LOG_POPULATE           = 41;
            public const int CMD_RESET_TAMPER           = 42;
            public const int CMD_LOG_RECORD             = 43;
            public const int CMD_IO_CTRL                = 44;
            public const int CMD_RESET_PULSE_CNT        = 45;
            public const int CMD_SET_EVENT_READ_PTR     = 46;
            public const int CMD_RESET_CONFIG_PARAM     = 47;
            public const int CMD_CHARGER_FORCE_OFF      = 48;
        }

        public override uint VA
        {
            get
            {
                return 0x4010_5000;
            }
        }
        
        [SerialisationField(0)]
        public int Cmd { get; set; }
        [SerialisationField(1)]
        public int Res { get; set; }

        private const int DEFAULT_DATA_SZ = 8;
        /// <summary>
        /// Length Data was allocated with; it is set only by the constructors.
        /// </summary>
        private uint DATA_SZ;
        [SerialisationField(2)]
        public int[] Data { get; set; }

        public static class ModbusReq {
            public const int REQ_READ_HOLDING = 0;
            public const int REQ_READ_INPUT = 1;
            public const int REQ_ARBITRARY_REQ = 2;
            public const int REQ_WRITE_SINGLE = 3;
            public const int REQ_WRITE_MULTI = 4;
        }

        public static class IO_CTRL_CMD {
            public const int IO_CTRL_RELEASE            = 0;
            public const int IO_CTRL_SET                = 1;
            public const int IO_CTRL_GET                = 2;
            public const int IO_CTRL_OUTPUT_SET         = 3;
            public const int IO_CTRL_OUTPUT_GET_ALL     = 4;
            public const int IO_CTRL_INPUT_GET_ALL      = 5;
        }

        public const int CELL_MODE_LOG_NORMAL           = 0;
        public const int CELL_MODE_LOG_SIGNAL_STRENGTH  = 1;

        /// <summary>
        /// The default constructor gives eight Data words.
        /// </summary>
        public StationCmd()
        {
            DATA_SZ = DEFAULT_DATA_SZ;
            Data = new int[DATA_SZ];
        }

        /// <summary>
        /// Sizes Data for commands that need a different number of words; a size of 0 gives an
        /// empty array.
        /// </summary>
        public StationCmd(uint dataSize)
        {
            DATA_SZ = dataSize;
            Data = new int[DATA_SZ];
        }

        /// <summary>
        /// Only CMD_SDI_XFER (minor 2) and CMD_RST_IPI_CFG (minor 4) depend on the interface
        /// version. Every other code, including ones not in CmdEnum, is reported as supported.
        /// </summary>
        public static bool StationCmd_Supported(int cmd)
        {
            switch (cmd)
            {
                
                case CmdEnum.CMD_SDI_XFER:
                    return U_DeviceMessageInfo.CheckInterfaceLevel(2);
                case CmdEnum.CMD_RST_IPI_CFG:
                    return U_DeviceMessageInfo.CheckInterfaceLevel(4);
            }
            return true;
        }
    }

    #endregion

    #region SDI12 Config
    /// <summary>
    /// SDI-12 channel settings. ch chooses the table entry the same way as in ModbusConfig, and
    /// MeasurementCommand is bounded by the interface level.
    /// </summary>
    public class SDI12Config : VA_Object
    {
        private const int MEASUREMENT_COMMAND_MIN = 0;
        private const int MEASUREMENT_COMMAND_MAX_1 = 9;
        private const int MEASUREMENT_COMMAND_MAX_2 = 39;
        private const int MEASUREMENT_COMMAND_MAX_3 = 40;

        public int ch;

        public override uint VA
        {
            get
            {
                // ch 0 to 59 splits into six blocks of ten. Example: ch 23 gives the entry at
                // CFG_IDX_SDI12_3_SDI_ADDRESS + 3.
                if (ch >= 0 && ch < 10)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_1_SDI_ADDRESS + (ch % 10));
                }

                else if (ch >= 10 && ch < 20)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_2_SDI_ADDRESS + (ch % 10));
                }

                else if (ch >= 20 && ch < 30)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_3_SDI_ADDRESS + (ch % 10));
                }

                else if (ch >= 30 && ch < 40)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_4_SDI_ADDRESS + ch % 10);
                }

                else if (ch >= 40 && ch < 50)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_5_SDI_ADDRESS + ch % 10);
                }

                else if (ch >= 50 && ch < 60)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_SDI12_6_SDI_ADDRESS + ch % 10 );
                }

                else
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD + (ch % 10));
                }

            }
        }

        [SerialisationField(0)]
        public int Addr { get; set; }

        [SerialisationField(1)]
        public int MeasurementIdx { get; set; }

        [SerialisationField(2)]
        public int MeasurementCommand { get; set; }

        /// <summary>
        /// Maps the interface minor version to a level: 25 or above gives 3, 2 to 24 gives 2, and
        /// below 2 or no version set gives 1. The higher threshold must be tested first, because a
        /// version of 25 also passes the check for 2.
        /// </summary>
        public static int GetIFVersion()
        {
            if (U_DeviceMessageInfo.CheckInterfaceLevel(25))
            {
                return 3;
            }

            if (U_DeviceMessageInfo.CheckInterfaceLevel(2))
            {
                return 2;
            }

            return 1;
        }

        /// <summary>
        /// Upper bound for MeasurementCommand at each level: 9, 39 or 40. The fallback after the
        /// switch returns the level 1 bound.
        /// </summary>
        private static int MEASUREMENT_COMMAND_MAX()
        {
            switch (GetIFVersion())
            {
                case 1:
                    return MEASUREMENT_COMMAND_MAX_1;
                case 2:
                    return MEASUREMENT_COMMAND_MAX_2;
                case 3:
                    return MEASUREMENT_COMMAND_MAX_3;
            }
            return MEASUREMENT_COMMAND_MAX_1;
        }

        /// <summary>
        /// Clamps the value in place instead of rejecting it. Example: at level 1 a command of 15
        /// becomes 9, and at any level -2 becomes 0.
        /// </summary>
        public void ValidateMeasurementCommand()
        {
            MeasurementCommand = Math.Clamp(MeasurementCommand, MEASUREMENT_COMMAND_MIN, MEASUREMENT_COMMAND_MAX());
        }
    }

    #endregion

    /// <summary>
    /// Process-wide state read by every message class: the address table and the device interface
    /// version. Setting them for one device changes the answers for all message objects.
    /// </summary>
    public static class U_DeviceMessageInfo
    {
        /// <summary>
        /// Null until SetVALut runs, and indexed by the integer value of U_VA_LUT.LUT_Enum.
        /// </summary>
        private static uint[]? LUT_Table;
        private static U_SemVer? apiVersion;

        /// <summary>
        /// Returns true when the name matches no public property, or when the property carries no
        /// InterfaceVerAttribute. Otherwise the first such attribute decides by comparing minor
        /// versions only, and a missing device version gives false.
        /// </summary>
        public static bool PropertySupport(I_Serialable theObj, string propName)
        {
            PropertyInfo? pi = theObj.GetType().GetProperty(propName);

            if (pi != null)
            {
                var attr = Attribute.GetCustomAttributes(pi);

                foreach (Attribute a in attr)
                {
                    if (a is InterfaceVerAttribute ver)
                    {
                        if (apiVersion != null)
                        {
                            // Example: a device at minor 20 passes an attribute of minor 19 and
                            // fails one of minor 25; major versions are never compared.
                            if (apiVersion.Minor >= ver.Version.Minor)
                            {
                                return true;
                            }
                        }

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares only the minor part of the version. Before SetDeviceAPIVersion every check
        /// returns false, so features gated on a version stay off.
        /// </summary>
        public static bool CheckInterfaceLevel(int requiredMinor)
        {
            if (apiVersion == null) {
                return false;
            }
            else
            {
                return (apiVersion.Minor >= requiredMinor);
            }
        }

        /// <summary>
        /// Returns 0 before any table is set, and an index past the end of the table throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static uint Get_VA_Address(U_VA_LUT.LUT_Enum i)
        {
            if (LUT_Table == null)
            {
                return 0;
            }

            return LUT_Table[(int)i];
        }

        /// <summary>
        /// Keeps the caller's array reference rather than a copy, so later edits to that array
        /// change the addresses returned.
        /// </summary>
        public static void SetVALut(uint[] lut)
        {
            LUT_Table = lut;
        }

        /// <summary>
        /// Stores a new U_SemVer built from the argument, replacing any earlier version for all
        /// message classes.
        /// </summary>
        public static void SetDeviceAPIVersion(U_SemVer version)
        {
            apiVersion = new U_SemVer(version);
        }
    }
}
