/*
 * Describes configuration records held on the device. Their addresses are not fixed in code; they
 * are looked up at run time in the address table shared through U_DeviceMessageInfo.
 * U_Device_VA_Object keeps one table index and resolves it on every read of VA, so SetVALut must
 * have run first or the address comes back as 0. ModbusConfig instead derives its index from the
 * channel number ch. Support checks call CheckInterfaceLevel, which compares the device interface
 * minor version and yields false until SetDeviceAPIVersion has been called.
 */
using DiagProtocol;


namespace WelvoRix.Messages
{
    /// <summary>
    /// Hardware model record whose address comes from the IDX_CAL_CFG_HW_MODEL table entry through
    /// the base class.
    /// </summary>
    public class U_HardwareVersion : U_Device_VA_Object
    {
        public U_HardwareVersion() : base(U_VA_LUT.LUT_Enum.IDX_CAL_CFG_HW_MODEL) { }

        [SerialisationField(0)]
        public int HardwareVersion { get; set; }
    }
    public class U_GNSSType: U_Device_VA_Object
    {
        public const int GNSS_TYPE_NONE = 0;
        public const int GNSS_TYPE_BG96 = 1;

        public U_GNSSType() : base(U_VA_LUT.LUT_Enum.CFG_IDX_CNT_V20)
        {
        }

        [SerialisationField(0)]
        public int GNSSType { get; set; }

        /// <summary>
        /// Returns true only once the device interface minor version is at least 32; with no
        /// version set it returns false.
        /// </summary>
        public static bool MsgSupported()
        {
            return U_DeviceMessageInfo.CheckInterfaceLevel(32);
        }
    }

    /// <summary>
    /// Base for records addressed by a single table entry. The index is fixed at construction but
    /// looked up again on each VA read, so replacing the table through SetVALut moves every such
    /// object to its new address.
    /// </summary>
    public class U_Device_VA_Object : VA_Object
    {
        private U_VA_LUT.LUT_Enum lutIdx;

        public bool eraseRequired;
        public override uint VA
        {
            get
            {
                return U_DeviceMessageInfo.Get_VA_Address(lutIdx);
            }
        }

        /// <summary>
        /// The erase flag defaults to false when a derived constructor passes only the table index.
        /// </summary>
        public U_Device_VA_Object(U_VA_LUT.LUT_Enum _lutIdx, bool _eraseRequired=false)
        {
            lutIdx = _lutIdx;
            eraseRequired = _eraseRequired;
        }
    }


    #region Modbus port

    public class ModbusPortConfig : U_Device_VA_Object
    {
        public static class ParityTypeEnum
        {
            public const int MODBUS_PARITY_NONE = 0;
            public const int MODBUS_PARITY_ODD = 1;
            public const int MODBUS_PARITY_EVEN = 2;
            public const int MODBUS_PARITY_NONE_1SB = 3;
        }


        /// <summary>
        /// Always bound to the IDX_SYS_CFG_MODBUS_PORT_1 table entry; no constructor here selects
        /// another port.
        /// </summary>
        public ModbusPortConfig() : base(U_VA_LUT.LUT_Enum.IDX_SYS_CFG_MODBUS_PORT_1)
        {
        }

        [SerialisationField(0)]
        public int BaudRate { get; set; }
        [SerialisationField(1)]
        public int Parity { get; set; }
        [SerialisationField(2)]
        public int SofTxQuietPeriod { get; set; }
        [SerialisationField(3)]
        public int EofTxQuietPeriod { get; set; }
        [SerialisationField(4)]
        public int SofRxQuietPeriod { get; set; }
    }

    #endregion Modbus port

    #region Modbus config

    public class ModbusConfig : VA_Object
    {
        public static class RegTypeEnum
        {
            public const int REG_TYPE_16_BIT_SIGNED = 0;
            public const int REG_TYPE_32_BIT_SIGNED = 1;
            public const int REG_TYPE_RESERVED = 2;
            public const int REG_TYPE_FLOAT = 3;
            public const int REG_TYPE_LSW = 4;
            public const int REG_TYPE_MSW = 5;
            public const int REG_TYPE_LAST = 5;
        }

        public static class RegEndianEncodingEnum
        {
            public const int ENC_BIG = 0;
            public const int ENC_LITTLE_BYTE_SWAPPED = 1;
            public const int ENC_LITTLE = 2;
            public const int ENC_BIG_BYTE_SWAPPED = 3;
        }

        public static class RegEncodingEnum
        {
            public const int ENC_0 = 0;
            public const int ENC_1 = 1;
            public const int ENC_2 = 2;
            public const int ENC_3 = 3;

            public const int ENC_LAST = ENC_3;
        }

        public static class RegSrcEnum
        {
            public const int REG_SRC_HOLDING = 0;
            public const int REG_SRC_INPUT = 1;
        }

        public static int BAUDRATE_SCALING_FACTOR = 100;
        /// <summary>
        /// Channel number used by VA: the tens digit picks one of six bus blocks and the units
        /// digit picks the entry within it. Set it before reading VA.
        /// </summary>
        public int ch;

        public override uint VA
        {
            get
            {
                // Example: ch 37 falls in the 30 to 39 range and yields the address at
                // CFG_IDX_MODBUS_4_BUS_ADD + 7. This depends on each bus block's ten entries being
                // consecutive enum values.
                if (ch >= 0 && ch < 10)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD + (ch % 10));
                }
                else if (ch >= 10 && ch < 20)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_2_BUS_ADD + (ch % 10));
                }
                else if (ch >= 20 && ch < 30)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_3_BUS_ADD + (ch % 10));
                }
                else if (ch >= 30 && ch < 40)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_4_BUS_ADD + (ch % 10));
                }
                else if (ch >= 40 && ch < 50)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_5_BUS_ADD + (ch % 10));
                }
                else if (ch >= 50 && ch < 60)
                {
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_6_BUS_ADD  + (ch % 10));
                }
                else
                {
                    // Any ch outside 0 to 59 falls back to the first bus block with ch % 10 as the
                    // offset, so ch 63 maps to the same address as ch 3.
                    return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_MODBUS_1_BUS_ADD + (ch % 10));
                }
            }
        }

        [SerialisationField(0)]
        public int BusAddress { get; set; }
        [SerialisationField(1)]
        public int RegNumber { get; set; }
        [SerialisationField(2)]
        public int ValueType { get; set; }
        [SerialisationField(3)]
        public int RegEnc { get; set; }
        [SerialisationField(4)]
        public int Timeout { get; set; }
        [SerialisationField(5)]
        public int RetryCount { get; set; }
        [SerialisationField(6)]
        public short RegSrc { get; set; }
        [SerialisationField(7)]
        public short BaudRateOverride { get; set; }
        [SerialisationField(8)]
        public short ParityOverride { get; set; }

        /// <summary>
        /// True once the device interface minor version is at least 19, and false while no version
        /// has been set.
        /// </summary>
        public static bool NewModbusConfig
        {
            get
            {
                return U_DeviceMessageInfo.CheckInterfaceLevel(19);
            }
        }

    }


    #endregion
}
