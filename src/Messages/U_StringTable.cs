/*
 * Turns numeric codes found in device messages into display text, mostly through static lookup
 * tables, with a few helper methods that look a code up and fall back to an "Unknown" text when it
 * has no entry. Each List field next to a dictionary is a copy of its Values taken once at type
 * initialization, so later edits to the dictionary don't reach the list. The SDI-12 command list
 * property picks one of three fixed lists on every read, and GetFaultString decodes a fault
 * bitmask by checking known flags in turn and clearing each match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoRix.Messages
{

    public static class U_StringTable
    {
        /// <summary>
        /// Read only by U_StationInfo_Model. The keys are U_StationInfo model constants; if two of
        /// them ever shared a value, the initializer's Add would throw during type initialization
        /// and every member of U_StringTable would become unusable, not just this one.
        /// </summary>
        private static Dictionary<int, string> ModelStrMap = new Dictionary<int, string>
        {
            {U_StationInfo.MODEL_SWITCH, "OBREREN Switch" },
            {U_StationInfo.MODEL_VWT_QUAD_CH, "OBREREN Mark I VWT" },
            {U_StationInfo.MODEL_MAGFLOWMETER, "OBREREN MAGFLOW" },
            {U_StationInfo.MODEL_VWT_SINGLE_CH, "OBREREN SVWT" },
            {U_StationInfo.MODEL_TILT_METER, "OBREREN TMT" },
            {U_StationInfo.MODEL_VWT_DUAL_LOCAL_CH, "OBREREN DVWT" },
            {U_StationInfo.MODEL_VWT_QUAD_LOCAL_CH, "OBREREN QVWT" },
            {U_StationInfo.MODEL_VWT_OCTA_LOCAL_CH, "OBREREN OVWT" },
            {U_StationInfo.MODEL_EMT, "OBREREN EMT" },
        };

        /// <summary>
        /// Keys are display names and values are hardware codes, and several names share a code:
        /// "Switch V04.0", "V05.0" and "V06.0" all carry 1, so the reverse lookup in
        /// U_StationInfo_HardwareVersion can return only one of them. Names must stay unique; codes
        /// need not.
        /// </summary>
        public static Dictionary<string, int> hardwareVersionMap = new Dictionary<string, int>
        {
            { "Auto", 1000000 },
            { "Switch V03.0", 0 },
            { "Switch V04.0", 1 },
            { "Switch V05.0", 1 },
            { "Switch V06.0", 1 },
            { "Switch V08.0 (256kB)", 2 },
            { "Switch V08.0 (512kB)", 3 },
            { "Switch V10.0", 4 },
            { "Switch V11.0", 4 },
            { "Switch V11.2", 4 },
            { "VWT 4Ch V02.0", 5 },
            { "VWT 4Ch V03.3", 6 },
            { "TFM V01.0", 7 },
            { "SVWT V01.0", 8 },
            { "SVWT V02.0", 8 },
            { "SVWT V03.0", 8 },
            { "Switch V12.0", 9 },
            { "VWT 4Ch V03.4", 10 },
            { "Switch V12.1", 11 },
            { "Switch V13.0", 11 },
            { "VWT 4Ch V03.5", 12 },
            { "SVWT V05.0", 13 },
            { "Tilt V03.0", 14 },
            { "Switch V13.1", 15 },
            { "Tilt V03.3", 16 },
            { "Tilt V03.4", 16 },
            { "Tilt V03.5", 16 },
            { "Tilt V03.6", 16 },
            { "Tilt V03.7", 17 },
            { "Tilt V04.0", 18 },
            { "Switch Mk II V0.1", 19 },
            { "Tilt V04.1", 20 },
            { "Switch Mk II V1.0", 21 },
            { "Tilt V04.4", 22 },
            { "DVWT V01.0", 23 },
            { "DVWT V01.2", 24 },
            { "QVWT V01.0", 25 },
            { "EMT V01.1", 26 }
        };

        /// <summary>
        /// Keys run 0 to 36 with no gaps, but labels repeat, e.g. "4-20" for 3, 4 and 34 and "VW
        /// Frequency" for 27 and 32, so a label alone does not identify a code.
        /// </summary>
        public static Dictionary<int, string> ChTypeEnumToStr = new Dictionary<int, string>
        {
            {0, "None" },
            {1, "Modbus" },
            {2, "SDI-12" },
            {3, "4-20" },
            {4, "4-20" },
            {5, "Pulse" },
            {6, "Pulse" },
            {7, "Battery" },
            {8, "NR Battery" },
            {9, "Device Temp" },
            {10, "Device Vref" },
            {11, "Supply Voltage" },
            {12, "RST IPI" },
            {13, "Baro Pressure" },
            {14, "Baro Temp" },
            {15, "Roll" },
            {16, "Pitch" },
            {17, "Accel Temp" },
            {18, "Firmware Ver" },
            {19, "Cellular RSSI" },
            {20, "Cellular RSRP" },
            {21, "Cellular SINR" },
            {22, "Cellular RSRQ" },
            {23, "Uptime" },
            {24, "Inst Pulse" },
            {25, "Inst Pulse" },
            {26, "Station ID" },
            {27, "VW Frequency" },
            {28, "VW Temperature" },
            {29, "Lat" },
            {30, "Lon" },
            {31, "Alt" },
            {32, "VW Frequency" },
            {33, "VW Temperature" },
            {34, "4-20" },
            {35, "Pulse" },
            {36, "Inst Pulse" },
        };
        /// <summary>
        /// Holds all 37 labels including the repeats; because it is built from Values only once,
        /// entries added to ChTypeEnumToStr later do not appear in it.
        /// </summary>
        public static List<string> ChTypeStrList = ChTypeEnumToStr.Values.ToList();

        /// <summary>
        /// REG_TYPE_RESERVED uses the same text as REG_TYPE_16_BIT_SIGNED, so ModbusValueTypeList
        /// holds "16 Bit (INT16)" twice.
        /// </summary>
        public static Dictionary<int, string> ModbusValueTypeStr = new Dictionary<int, string>
        {
            {ModbusConfig.RegTypeEnum.REG_TYPE_16_BIT_SIGNED, "16 Bit (INT16)" },
            {ModbusConfig.RegTypeEnum.REG_TYPE_32_BIT_SIGNED, "32 Bit (INT32)" },
            {ModbusConfig.RegTypeEnum.REG_TYPE_RESERVED, "16 Bit (INT16)" },
            {ModbusConfig.RegTypeEnum.REG_TYPE_FLOAT, "Float  (Single)" },
            {ModbusConfig.RegTypeEnum.REG_TYPE_LSW, "Lower 16 Bits" },
            {ModbusConfig.RegTypeEnum.REG_TYPE_MSW, "Upper 16 Bits" }
        };
        public static List<string> ModbusValueTypeList = ModbusValueTypeStr.Values.ToList();

        public static Dictionary<int, string> ModbusValueEncodingStr = new Dictionary<int, string>
        {
            {ModbusConfig.RegEndianEncodingEnum.ENC_BIG, "Big" },
            {ModbusConfig.RegEndianEncodingEnum.ENC_LITTLE_BYTE_SWAPPED, "Little w/ Byte Swapped" },
            {ModbusConfig.RegEndianEncodingEnum.ENC_LITTLE, "Little" },
            {ModbusConfig.RegEndianEncodingEnum.ENC_BIG_BYTE_SWAPPED, "Big w/ Byte Swapped" },
        };
        public static List<string> ModbusValueValueEncodingList = ModbusValueEncodingStr.Values.ToList();

        /// <summary>
        /// A two-entry subset of ModbusValueEncodingStr, Big and Little w/ Byte Swapped, with the
        /// same codes and texts; its list is built separately from the full one.
        /// </summary>
        public static Dictionary<int, string> ModbusValueEncodingStrOld = new Dictionary<int, string>
        {
            {ModbusConfig.RegEndianEncodingEnum.ENC_BIG, "Big" },
            {ModbusConfig.RegEndianEncodingEnum.ENC_LITTLE_BYTE_SWAPPED, "Little w/ Byte Swapped" },
        };
        public static List<string> ModbusValueValueEncodingOldList = ModbusValueEncodingStrOld.Values.ToList();

        /// <summary>
        /// ContainsKey guards the indexer, so a model code with no entry returns "Unknown" instead
        /// of throwing; a null info still throws when Model is read.
        /// </summary>
        public static string U_StationInfo_Model(U_StationInfo info)
        {
            if (ModelStrMap.ContainsKey(info.Model))
            {
                return ModelStrMap[info.Model];
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Returns "Unknown" without reading HardwareVer when PropertySupport reports that the
        /// message lacks that property. Otherwise it searches hardwareVersionMap by value, and when
        /// a code is shared the name returned is whichever matching entry the dictionary enumerates
        /// first.
        /// </summary>
        public static string U_StationInfo_HardwareVersion(U_StationInfo info)
        {
            var retVal = "Unknown";

            if (U_DeviceMessageInfo.PropertySupport(info, "HardwareVer"))
            {
                try
                {
                    // First throws InvalidOperationException when no entry has this code, e.g. 27;
                    // the empty catch leaves retVal at its "Unknown" default.
                    retVal = hardwareVersionMap.First(x => x.Value == info.HardwareVer).Key;
                }
                catch (InvalidOperationException) { }
            }

            return retVal;
        }

        /// <summary>
        /// Needs at least 18 characters; a null or shorter value gives the empty result. It keeps
        /// characters 6-9, 10-13 and 14-17 plus the last character, joined by spaces, dropping the
        /// first six and anything from 18 up to the last. For the 20-character input
        /// ABCDEFGHIJKLMNOPQRST the result is "GHIJ KLMN OPQR T"; with exactly 18 characters the
        /// last one appears twice, ABCDEFGHIJKLMNOPQR giving "GHIJ KLMN OPQR R".
        /// </summary>
        public static string ICCID_Formatted(U_Modem_ID modemId)
        {
            var retVal = "";
            if (modemId.ICCID != null && modemId.ICCID.Length >= 18)
            {
                retVal = retVal + modemId.ICCID.Substring(6, 4);
                retVal = retVal + " ";
                retVal = retVal + modemId.ICCID.Substring(10, 4);
                retVal = retVal + " ";
                retVal = retVal + modemId.ICCID.Substring(14, 4);
                retVal = retVal + " ";
                retVal = retVal + modemId.ICCID.Substring(modemId.ICCID.Length - 1, 1);
            }
            return retVal;
        }

        /// <summary>
        /// A missing key makes the indexer throw KeyNotFoundException, which the catch-all turns
        /// into "Unknown", so 37 or -1 gives "Unknown".
        /// </summary>
        public static string Channel_Type(int type)
        {
            try
            {
                return ChTypeEnumToStr[type];
            }
            catch (Exception)
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Each list extends the one before: this one has aM and aM1 to aM9 (10 entries), the next
        /// adds the aC, aMC and aCC families (40), and the third adds aV (41).
        /// </summary>
        public static List<string> SDI12_MeasurementCmdStr_1 = new List<string> { "aM", "aM1", "aM2", "aM3", "aM4", "aM5", "aM6", "aM7", "aM8", "aM9" };
        public static List<string> SDI12_MeasurementCmdStr_2 = new List<string> { "aM", "aM1", "aM2", "aM3", "aM4", "aM5", "aM6", "aM7", "aM8", "aM9", "aC", "aC1", "aC2", "aC3", "aC4", "aC5", "aC6", "aC7", "aC8", "aC9", "aMC", "aMC1", "aMC2", "aMC3", "aMC4", "aMC5", "aMC6", "aMC7", "aMC8", "aMC9", "aCC", "aCC1", "aCC2", "aCC3", "aCC4", "aCC5", "aCC6", "aCC7", "aCC8", "aCC9" };
        public static List<string> SDI12_MeasurementCmdStr_3 = new List<string> { "aM", "aM1", "aM2", "aM3", "aM4", "aM5", "aM6", "aM7", "aM8", "aM9", "aC", "aC1", "aC2", "aC3", "aC4", "aC5", "aC6", "aC7", "aC8", "aC9", "aMC", "aMC1", "aMC2", "aMC3", "aMC4", "aMC5", "aMC6", "aMC7", "aMC8", "aMC9", "aCC", "aCC1", "aCC2", "aCC3", "aCC4", "aCC5", "aCC6", "aCC7", "aCC8", "aCC9", "aV" };
        /// <summary>
        /// Evaluated on every read, so the result follows the interface version SDI12Config reports
        /// at that moment. Versions 2 and 3 get their own lists; 1 and any other value, such as 0
        /// or 4, reach the default and get the 10-entry list. The static list itself is returned,
        /// so a caller that modifies it changes it for every later reader.
        /// </summary>
        public static List<string> SDI12_MeasurementCmdStr
        {
            get
            {
                switch (SDI12Config.GetIFVersion())
                {
                    case 1:
                    default:
                        return SDI12_MeasurementCmdStr_1;
                    case 2:
                        return SDI12_MeasurementCmdStr_2;
                    case 3:
                        return SDI12_MeasurementCmdStr_3;
                }
            }
        }

        /// <summary>
        /// Keys are interval lengths in seconds that match their labels, e.g. 900 is "15 minutes"
        /// and 86400 is "24 hours".
        /// </summary>
        public static Dictionary<int, string> Standard_IntervalList = new Dictionary<int, string>
        {
            {5, "5 seconds"},
            {10, "10 seconds"},
            {15, "15 seconds" },
            {20, "20 seconds" },
            {30, "30 seconds" },
            {60, "1 minute" },
            {120, "2 minutes" },
            {300, "5 minutes" },
            {600, "10 minutes" },
            {900, "15 minutes" },
            {1200, "20 minutes" },
            {1800, "30 minutes" },
            {3600, "1 hour" },
            {7200, "2 hours" },
            {10800, "3 hours" },
            {14400, "4 hours" },
            {21600, "6 hours" },
            {28800, "8 hours" },
            {43200, "12 hours" },
            {86400, "24 hours" },
        };

        /// <summary>
        /// Indexed by log record type code, 0 to 58 as the inline comments mark. Labels repeat
        /// (Start at 2 and 8, Reading at 0 and 27, Alarm Enter at 17 and 29), and indexing with 59
        /// or more throws ArgumentOutOfRangeException.
        /// </summary>
        public static List<string> LogRecordTypeStr = new List<string>
        {
            "Reading",                  //0
            "Sample",                   //1
            "Start",                    //2
            "Alive",                    //3
            "Clock Change",             //4
            "Status",                   //5
            "Wakeup",                   //6
            "Config Change",            //7
            "Start",                    //8
            "Error",                    //9
            "Signal Strength",          //10
            "Session Start",            //11
            "Complete",                 //12
            "Data Received",            //13
            "Data Transmitted",         //14
            "Session End",              //15
            "Forced",                   //16
            "Alarm Enter",              //17
            "Alarm Exit",               //18
            "Charger Started",          //19
            "Charger Stopped",          //20
            "Fault",                    //21
            "Fault Cleared",            //22
            "Timeout",                  //23
            "Force",                    //24
            "Relay On",                 //25
            "Relay Off",                //26
            "Reading",                  //27
            "Sample",                   //28
            "Alarm Enter",              //29
            "Alarm Exit",               //30
            "Mobile Connected",         //31
            "Mobile Attached",          //32
            "Gateway Connecting",       //33
            "Gateway Connected",        //34
            "Gateway Authenticating",   //35
            "Gateway Authenticated",    //36
            "Session Processing",       //37
            "SIM Card Detected",        //38
            "Log Block",                //39
            "Sample Error",             //40
            "Cell RSSI",                //41
            "Cell RSRP",                //42
            "Cell SINR",                //43
            "Cell RSRQ",                //44
            "Telemetry Wdog",           //45
            "Telemetry Usage",          //46
            "Gateway Auth Failed",      //47
            "Shipping Mode",            //48
            "Debug_F",                  //49
            "Tamper",                   //50
            "Event",                    //51
            "Debug_I",                  //52
            "Firmware Version",         //53
            "Log In",                   //54
            "Log Off",                  //55
            "Hardware Version",         //56
            "Station Command",          //57
            "Other",                    //58
        };

        public static List<string> ParityOptions = new List<string>
        {
            "None-2 SB",
            "Odd",
            "Even",
            "None-1 SB",
        };

        public static List<string> ModemTypeStr = new List<string>
        {
            "",
            "Iridium",
            "Cellular",
            "Myriota",
        };

        /// <summary>
        /// Turns error codes into text by two routes: codes inside the Modbus exception range are
        /// named from STD_MODBUS_ERR_CODE by their offset, and all other codes come from
        /// ErrorCodeToStr.
        /// </summary>
        public static class ErrorCode
        {
            /// <summary>
            /// Indexed by offset from ERR_MODBUS_EXCEPTION_START, with 12 entries for offsets 0 to
            /// 11; offset 9 has only the generic "Exception 09" text.
            /// </summary>
            private static string[] STD_MODBUS_ERR_CODE = new string[] { "", "Illegal Function", "Illegal Data Address", "Illegal Data Value", "Server Device Failure", "Acknowledge", "Server Device Busy", "Negative Ack", "Memory Parity Error", "Exception 09", "Gateway Path Unavailable", "Gateway Target Device Failed to Respond" };

            /// <summary>
            /// Several codes share a text, such as the two line-noise codes and the SDI-12 and VWS
            /// start failures, so the text alone doesn't identify the code. A duplicate key would
            /// throw during type initialization.
            /// </summary>
            private static Dictionary<int, string> ErrorCodeToStr = new Dictionary<int, string>
            {
                { U_ErrorCode.ERR_NO_CONNECTION, "No Connection"},
                { U_ErrorCode.ERR_SAMPLE_TIMEOUT, "Timeout"},
                { U_ErrorCode.ERR_NO_ERROR, "No Error"},
                { U_ErrorCode.ERR_SAMPLE_START, "Sampling Could Not Start"},
                { U_ErrorCode.ERR_HARDWARE_AUTH_FAIL, "Invalid Hardware"},
                { U_ErrorCode.ERR_MODBUS_UNKNOWN_ERROR, "Unknown Modbus Error"},
                { U_ErrorCode.ERR_MODBUS_BAD_RESP_LEN, "Bad Response Length"},
                { U_ErrorCode.ERR_MODBUS_BAD_RESP, "Bad Response"},
                { U_ErrorCode.ERR_MODBUS_CHKSUM, "Checksum Fail"},
                { U_ErrorCode.ERR_MODBUS_IDLE_LINE_NOISE, "Line Noise"},
                { U_ErrorCode.ERR_MODBUS_RX_LINE_NOISE, "Line Noise"},
                { U_ErrorCode.ERR_MODBUS_TX_TIMEOUT, "TX Timeout"},
                { U_ErrorCode.ERR_MODBUS_RX_TIMEOUT, "RX Timeout"},
                { U_ErrorCode.ERR_MODBUS_NOT_SUPPORTED, "Modbus Not Supported"},
                { U_ErrorCode.ERR_MODBUS_BAD_TX_LENGTH, "Bad TX Length"},
                { U_ErrorCode.ERR_MODBUS_PORT_LOCKED, "Port Locked"},
                { U_ErrorCode.ERR_SDI12_TOO_MANY_REQ, "Too Much Requests"},
                { U_ErrorCode.ERR_SDI12_START_FAIL, "Start Failure"},
                { U_ErrorCode.ERR_SDI12_VWT_CFG_FAIL, "VWT Config Failure"},
                { U_ErrorCode.ERR_RST_RX_TIMEOUT, "RST RX Timeout"},
                { U_ErrorCode.ERR_RST_RX_INVALID, "RST RX Invalid"},
                { U_ErrorCode.ERR_RST_IDX_INVALID, "RST Index Invalid"},
                { U_ErrorCode.ERR_ACCEL_NOT_PRESENT, "Accel Not Present"},
                { U_ErrorCode.ERR_BARO_NOT_PRESENT, "Baro Not Present"},
                { U_ErrorCode.ERR_VWS_START_FAIL, "Start Failure"},
            };

            public static string GetErrorStr(int code)
            {
                // The range test comes first, so a code inside the exception range is never looked
                // up in ErrorCodeToStr, even if it also has an entry there.
                if (code >= U_ErrorCode.ERR_MODBUS_EXCEPTION_START && code <= U_ErrorCode.ERR_MODBUS_EXCEPTION_END)
                {
                    var err = code - U_ErrorCode.ERR_MODBUS_EXCEPTION_START;
                    // Offsets past the table fall to the numeric form: offset 2 gives "Modbus
                    // Exception: Illegal Data Address (0x02)", while offset 20 gives "Modbus
                    // Exception: 20 (0x14)".
                    if (err >= 0 && err < STD_MODBUS_ERR_CODE.Length)
                    {
                        return $"Modbus Exception: {STD_MODBUS_ERR_CODE[err]} (0x{err:X2})";
                    }
                    else
                    {
                        return $"Modbus Exception: {err} (0x{err:X2})";
                    }
                }
                else
                {
                    // Codes outside the exception range with no entry show the decimal code, e.g.
                    // an unlisted 123 gives "Unknown Error (123)".
                    return ErrorCodeToStr.ContainsKey(code) ? ErrorCodeToStr[code] : $"Unknown Error ({code})";
                }
            }
        }

        /// <summary>
        /// Returns "" for 0; otherwise it returns the names of the set faults joined by "|",
        /// followed directly by the whole status in brackets as eight hex digits.
        /// </summary>
        public static string GetFaultString(UInt32 status)
        {
            UInt32 mask;
            string retStr;

            if (status == 0)
            {
                return "";
            }

            retStr = "";
            // mask is a working copy: each matched flag is cleared from it, so whatever is left
            // after all checks is reported once as "Unknown Fault", while status stays intact for
            // the hex suffix.
            mask = status;
            // The checks run in this fixed order, which sets the order of names in the output. If
            // two constants shared a bit, the first check to match would clear it, and the later
            // name would appear only when that constant still had other bits set.
            if ((mask & U_FaultStatus.FLT_RTC_INIT) != 0)
            {
                retStr += "No RTC";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_RTC_INIT;
            }

            if ((mask & U_FaultStatus.FLT_RTC) != 0)
            {
                retStr += "XTAL failure";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_RTC;
            }

            if ((mask & U_FaultStatus.FLT_IRIDIUM_INIT) != 0)
            {
                retStr += "Modem failure";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_IRIDIUM_INIT;
            }

            // The unit-test failure and software-version flags share one label, so either or both
            // being set gives a single "Software failure".
            if ((mask & (U_FaultStatus.FLT_UNITTEST_FAIL | U_FaultStatus.FLT_SOFTWARE_VERSION)) != 0)
            {
                retStr += "Software failure";
                retStr += "|";
                mask &= ~(U_FaultStatus.FLT_UNITTEST_FAIL | U_FaultStatus.FLT_SOFTWARE_VERSION);
            }

            if ((mask & U_FaultStatus.FLT_BATTERY_CONFLICT) != 0)
            {
                retStr += "Battery Conflict";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_BATTERY_CONFLICT;
            }

            if ((mask & U_FaultStatus.FLT_CHARGER_FLT) != 0)
            {
                retStr += "Charger Fault";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_CHARGER_FLT;
            }

            if ((mask & U_FaultStatus.FLT_FLASH_INIT) != 0)
            {
                retStr += "Flash Fault";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_FLASH_INIT;
            }

            if ((mask & U_FaultStatus.FLT_FLASH_PROTECTION) != 0)
            {
                retStr += "Flash Protection";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_FLASH_PROTECTION;
            }

            if ((mask & U_FaultStatus.FLT_HARDWARE_VER) != 0)
            {
                retStr += "Hardware Ver";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_HARDWARE_VER;
            }

            if ((mask & U_FaultStatus.FLT_BLE_CFG) != 0)
            {
                retStr += "BLE Config";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_BLE_CFG;
            }

            if ((mask & U_FaultStatus.FLT_LOG_INIT) != 0)
            {
                retStr += "Log Init";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_LOG_INIT;
            }

            if ((mask & U_FaultStatus.FLT_BAROMETER_INIT) != 0)
            {
                retStr += "Barometer Init";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_BAROMETER_INIT;
            }

            if ((mask & U_FaultStatus.FLT_EEPROM_INIT) != 0)
            {
                retStr += "EEPROM Init";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_EEPROM_INIT;
            }

            if ((mask & U_FaultStatus.FLT_KX132) != 0)
            {
                retStr += "Accel Init";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_KX132;
            }

            if ((mask & U_FaultStatus.FLT_RS485) != 0)
            {
                retStr += "RS485 Init";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_RS485;
            }

            if ((mask & U_FaultStatus.FLT_PRODUCTION) != 0)
            {
                retStr += "Production Fault";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_PRODUCTION;
            }

            if ((mask & U_FaultStatus.FLT_HARDWARE_VER_NOT_SET) != 0)
            {
                retStr += "HW Ver Not Set";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_HARDWARE_VER_NOT_SET;
            }

            if ((mask & U_FaultStatus.FLT_TAMPER) != 0)
            {
                retStr += "Tamper";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_TAMPER;
            }

            if ((mask & U_FaultStatus.FLT_HARDWARE_AUTH) != 0)
            {
                retStr += "Hardware Auth";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_HARDWARE_AUTH;
            }

            if ((mask & U_FaultStatus.FLT_TELEMETRY_FAILURE) != 0)
            {
                retStr += "Telemetry Failure";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_TELEMETRY_FAILURE;
            }

            if ((mask & U_FaultStatus.FLT_BAD_CFG) != 0)
            {
                retStr += "Bad Config";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_BAD_CFG;
            }

            if ((mask & U_FaultStatus.FLT_OVERRIDE_ACTIVE) != 0)
            {
                retStr += "Overridden";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_OVERRIDE_ACTIVE;
            }

            if ((mask & U_FaultStatus.FLT_SIM_FAIL) != 0)
            {
                retStr += "SIM Fail";
                retStr += "|";
                mask &= ~U_FaultStatus.FLT_SIM_FAIL;
            }

            // Bits that no check above recognized; several of them together still add only one
            // "Unknown Fault".
            if (mask != 0)
            {
                retStr += "Unknown Fault";
                retStr += "|";
            }

            // TrimEnd drops the separator after the last name; none of the labels contains "|", so
            // only separators are removed.
            retStr = retStr.TrimEnd(new char[] { '|' });
            // X8 pads to eight uppercase hex digits, so a status of 0x1A gives "(0000001A)",
            // appended with no space after the last name.
            retStr += $"({status:X8})";
            return retStr;
        }
    }
}
