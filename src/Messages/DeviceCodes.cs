/*
 * Integer codes exchanged with the device. U_ErrorCode holds result codes: negative for conditions
 * the host detects itself, such as no connection or a sample timeout, zero for success, and
 * positive codes grouped in blocks per subsystem from 1000 upward. U_HardwareVer maps named
 * hardware revisions to revision numbers; several names share one number, and the _LATEST names
 * alias existing entries.
 */
namespace WelvoRix.Messages
{
    public static class U_ErrorCode
    {
        /// <summary>
        /// SampleCommand returns these two negative codes itself, while error codes reported by the
        /// device are passed through unchanged from the reply.
        /// </summary>
        public const int ERR_NO_CONNECTION = -2;
        public const int ERR_SAMPLE_TIMEOUT = -1;
        public const int ERR_NO_ERROR = (0);
        public const int ERR_UNKNOWN_ERROR = (1);
        public const int ERR_SAMPLE_START = (2);
        public const int ERR_HARDWARE_AUTH_FAIL = (3);

        /// <summary>
        /// Bounds of a block of 256 codes, 1000 to 1255 inclusive; the named Modbus errors sit
        /// above it, from 1300.
        /// </summary>
        public const int ERR_MODBUS_EXCEPTION_START = (1000);
        public const int ERR_MODBUS_EXCEPTION_END = (1255);
        public const int ERR_MODBUS_UNKNOWN_ERROR = (1300);
        public const int ERR_MODBUS_BAD_RESP_LEN = (1301);
        public const int ERR_MODBUS_BAD_RESP = (1302);
        public const int ERR_MODBUS_CHKSUM = (1303);
        public const int ERR_MODBUS_IDLE_LINE_NOISE = (1304);
        public const int ERR_MODBUS_RX_LINE_NOISE = (1305);
        public const int ERR_MODBUS_TX_TIMEOUT = (1306);
        public const int ERR_MODBUS_RX_TIMEOUT = (1307);
        public const int ERR_MODBUS_NOT_SUPPORTED = (1308); // Not enabled in build
        public const int ERR_MODBUS_BAD_TX_LENGTH = (1309); // TX message > 256 bytes.
        public const int ERR_MODBUS_PORT_LOCKED = (1310); // Requested communications port is already in use.

        public const int ERR_SDI12_TOO_MANY_REQ = (1400);
        public const int ERR_SDI12_START_FAIL = (1401);
        public const int ERR_SDI12_VWT_CFG_FAIL = (1402);

        public const int ERR_RST_RX_TIMEOUT = (1500);
        public const int ERR_RST_RX_INVALID = (1501);
        public const int ERR_RST_IDX_INVALID = (1502);
        
        public const int ERR_ACCEL_NOT_PRESENT = (1600);
        public const int ERR_BARO_NOT_PRESENT = (1700);
        public const int ERR_VWS_START_FAIL = (1800);
    } // End  Class
    public static class U_HardwareVer
    {
        public const int HW_REV_SWITCH_V03 = (0);
        
        /// <summary>
        /// V04, V05, V06 and the single-channel VWT manufacturing config all share 1, so this
        /// number alone can't tell them apart.
        /// </summary>
        public const int HW_REV_SWITCH_V04 = (1);
        public const int HW_REV_SWITCH_V05 = (1);
        public const int HW_REV_SWITCH_V06 = (1);
        public const int HW_REV_VWT_SINGLE_CH_V02_MANUF_CFG = (1);

        
        /// <summary>
        /// The same number is used here across device kinds, a switch and a magflowmeter both at 2,
        /// so the value alone doesn't identify the board kind.
        /// </summary>
        public const int HW_REV_SWITCH_V08_256KB = (2);
        public const int HW_REV_MAGFLOWMETER_V01_MANUF_CFG = (2);

        public const int HW_REV_SWITCH_V08_512KB = (3);
        public const int HW_REV_SWITCH_V10 = (4);
        public const int HW_REV_SWITCH_V11 = (4);
        public const int HW_REV_SWITCH_V11_2 = (4);
        
        public const int HW_REV_VWT_4_CH_V02 = (5);

        public const int HW_REV_VWT_4_CH_V03 = (6);
        public const int HW_REV_MAGFLOWMETER_V01 = (7);

        /// <summary>
        /// Same value as HW_REV_MAGFLOWMETER_V01, so the latest magflowmeter is still revision 7.
        /// </summary>
        public const int HW_REV_MAGFLOWMETER_LATEST = (7);

        public const int HW_REV_VWT_SINGLE_CH_V01 = (8);
        public const int HW_REV_VWT_SINGLE_CH_V02 = (8);
        
        public const int HW_REV_SWITCH_V12 = (9);

        
        public const int HW_REV_VWT_4_CH_V03_4 = (10);

        public const int HW_REV_SWITCH_V12_1 = (11);

        public const int HW_REV_VWT_V03_5 = (12);
        public const int HW_REV_VWT_LATEST = (12); // For backward compatibility

        public const int HW_REV_VWT_SINGLE_CH_V5 = (13);
        
        /// <summary>
        /// Tilt-meter entries use HW_TYPE_ names but continue the same numbering sequence as the
        /// HW_REV_ entries.
        /// </summary>
        public const int HW_TYPE_TILT_METER_V3 = (14);

        public const int HW_REV_SWITCH_V13_1 = (15);
        public const int HW_TYPE_TILT_METER_V3_3 = (16);
        public const int HW_TYPE_TILT_METER_V3_7 = (17);
        
        public const int HW_TYPE_TILT_METER_V4_0    = (18);
        
        public const int HW_REV_SWITCH_MK_II_V0_1    = (19);
       
        public const int HW_TYPE_TILT_METER_V4_1    = (20);

        public const int HW_REV_SWITCH_MK_II_V1_0    = (21);

        public const int HW_TYPE_TILT_METER_V4_4    = (22);

        public const int HW_REV_VWS_DUAL_LOCAL_V1_0 = (23);
        public const int HW_REV_VWS_DUAL_LOCAL_V1_2 = (24);
        public const int HW_REV_VWS_QUAD_LOCAL_V1_0 = (25);
        public const int HW_REV_EMT_V1_1 = (26);
        /// <summary>
        /// Equals the highest revision number listed, that of HW_REV_EMT_V1_1.
        /// </summary>
        public const int HW_REV_LAST = (26);

        // Historical hardware revs above.
        // Latest hardware revs (have to be after the manufacturing cfg revs
        public const int HW_REV_VWT_SINGLE_CH_LATEST = (HW_REV_VWT_SINGLE_CH_V5);

        // Latest hardware rev for switch logger,   
        public const int HW_REV_SWITCH_LATEST = (HW_REV_SWITCH_MK_II_V1_0);

        // Latest hardware rev for tilt meter logger,   
        public const int HW_TYPE_TILT_METER_LATEST = (HW_TYPE_TILT_METER_V4_4);

        /// <summary>
        /// Both point at the newest dual and quad entries, 24 and 25, rather than having numbers of
        /// their own.
        /// </summary>
        public const int HW_REV_VWT_DUAL_CH_LATEST = (HW_REV_VWS_DUAL_LOCAL_V1_2);
        public const int HW_REV_VWT_QUAD_CH_LATEST = (HW_REV_VWS_QUAD_LOCAL_V1_0);


        // The constant used to determine whether the special hardware Id can be used.
        // Examples:
        // hardwareRev = 1000000 - Generic tilt-meter without external storage
        // hardwareRev = 1000001 - Generic tilt-meter with external storage
        // hardwareId  = 1000001234ABCDEF - Tilt-meter with external storage and ASIC ID 1234ABCDEF...
        public const int HW_REV_MANUF_USE_HARDWARE_ID = (1000000);
    }
} // End Namespace
