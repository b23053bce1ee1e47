/*
 * Describes the look-up table block at the fixed VA 0x4010_8000, with one uint for each LUT_Enum
 * entry, serialised as a single array field.
 */
using DiagProtocol;

namespace WelvoRix.Messages
{
    // Virtual address look-up table: the VA of each configuration block, indexed by LUT_Enum.
    public class U_VA_LUT : VA_Object
    {
        public enum LUT_Enum
        {
            IDX_CAL_CFG_HW_MODEL,
            IDX_SYS_CFG_MODBUS_PORT_1,
            IDX_SYS_CFG_TELEMETRY,
            IDX_SYS_CFG_TIMEZONE,
            CFG_IDX_CNT_V20,
            /// <summary>
            /// Channel config entries take 60 consecutive indices, so channel ch is at
            /// CFG_IDX_CH_CFG + ch, and CFG_IDX_CH_CFG is 5.
            /// </summary>
            CFG_IDX_CH_CFG,                                                 // + channel, 60 channels
            CFG_IDX_MODBUS_1_BUS_ADD = CFG_IDX_CH_CFG + 60,                 // + (ch % 10) for each block
            CFG_IDX_MODBUS_2_BUS_ADD = CFG_IDX_MODBUS_1_BUS_ADD + 10,
            CFG_IDX_MODBUS_3_BUS_ADD = CFG_IDX_MODBUS_2_BUS_ADD + 10,
            CFG_IDX_MODBUS_4_BUS_ADD = CFG_IDX_MODBUS_3_BUS_ADD + 10,
            CFG_IDX_MODBUS_5_BUS_ADD = CFG_IDX_MODBUS_4_BUS_ADD + 10,
            CFG_IDX_MODBUS_6_BUS_ADD = CFG_IDX_MODBUS_5_BUS_ADD + 10,
            CFG_IDX_SDI12_1_SDI_ADDRESS = CFG_IDX_MODBUS_6_BUS_ADD + 10,
            CFG_IDX_SDI12_2_SDI_ADDRESS = CFG_IDX_SDI12_1_SDI_ADDRESS + 10,
            CFG_IDX_SDI12_3_SDI_ADDRESS = CFG_IDX_SDI12_2_SDI_ADDRESS + 10,
            CFG_IDX_SDI12_4_SDI_ADDRESS = CFG_IDX_SDI12_3_SDI_ADDRESS + 10,
            CFG_IDX_SDI12_5_SDI_ADDRESS = CFG_IDX_SDI12_4_SDI_ADDRESS + 10,
            CFG_IDX_SDI12_6_SDI_ADDRESS = CFG_IDX_SDI12_5_SDI_ADDRESS + 10,
            /// <summary>
            /// LUT_SIZE is 185: 5 leading entries, 60 channel entries and twelve blocks of 10.
            /// </summary>
            LUT_SIZE = CFG_IDX_SDI12_6_SDI_ADDRESS + 10
        }

        public override uint VA
        {
            get
            {
                return 0x4010_8000;
            }
        }

        [SerialisationField(0)]
        public uint[] lut { get; set; } = new uint[(int)LUT_Enum.LUT_SIZE];

        public bool lutInitialised;
    }
}
