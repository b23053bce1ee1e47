/*
 * Reads one entry of the device data log. Each record lives at VA_Base plus its index times the
 * record size. IsValid tells an empty slot from a real entry, and IsCorrupted checks the stored
 * checksum. Callers set VA_Base and recordOffset before the read so that VA points at the intended
 * slot. LogRecordTypeEnum lists the codes that the Type field can hold.
 */
using DiagProtocol;


namespace WelvoRix.Messages
{
    public class U_DataLogRecord : VA_Object
    {
        public static class LogRecordTypeEnum
        {
            public const int LOG_TYPE_MEASURE_INTEGER          = 0;
            public const int LOG_TYPE_SAMPLE_INTEGER           = 1;
            public const int LOG_START                         = 2;
            public const int LOG_ALIVE                         = 3;
            public const int LOG_RTC_CHANGE                    = 4;
            public const int LOG_STATUS                        = 5;
            public const int LOG_WAKEUP                        = 6;
            public const int LOG_TYPE_CONFIG_CHANGE            = 7;
            public const int LOG_TYPE_TELEM_START              = 8;
            public const int LOG_TYPE_TELEM_ERROR              = 9;
            public const int LOG_TYPE_TELEM_SIGNAL_STR         = 10;
            public const int LOG_TYPE_TELEM_SESSION_START      = 11;
            public const int LOG_TYPE_TELEM_END                = 12;
            public const int LOG_TYPE_TELEM_DATA_RX            = 13;
            public const int LOG_TYPE_TELEM_DATA_TX            = 14;
            public const int LOG_TYPE_TELEM_SESSION_END        = 15;
            public const int LOG_TYPE_TELEM_FORCE              = 16;
            public const int LOG_TYPE_MEASURE_ALARM_ENTER_INTEGER  = 17;
            public const int LOG_TYPE_MEASURE_ALARM_EXIT_INTEGER   = 18;
            public const int LOG_TYPE_CHARGER_STARTED          = 19;
            public const int LOG_TYPE_CHARGER_STOPPED          = 20;
            public const int LOG_TYPE_FLT_ON                   = 21;
            public const int LOG_TYPE_FLT_OFF                  = 22;
            public const int LOG_TYPE_TELEM_TIMEOUT            = 23;
            public const int LOG_TYPE_MEASURE_FORCE            = 24;
            public const int LOG_TYPE_RELAY_ON                 = 25;
            public const int LOG_TYPE_RELAY_OFF                = 26;
            public const int LOG_TYPE_MEASURE_FLOAT = 27;
            public const int LOG_TYPE_SAMPLE_FLOAT = 28;
            public const int LOG_TYPE_MEASURE_ALARM_ENTER_FLOAT  = 29;
            public const int LOG_TYPE_MEASURE_ALARM_EXIT_FLOAT   = 30;
            public const int LOG_TYPE_TELEM_CELL_CONNECTED = 31;
            public const int LOG_TYPE_TELEM_CELL_ATTACHED = 32;
            public const int LOG_TYPE_TELEM_GATEWAY_CONNECTING = 33;
            public const int LOG_TYPE_TELEM_GATEWAY_CONNECTED = 34;
            public const int LOG_TYPE_TELEM_GATEWAY_AUTHENTICATING = 35;
            public const int LOG_TYPE_TELEM_GATEWAY_AUTHENTICATED = 36;
            public const int LOG_TYPE_TELEM_SESSION_PROCESSING = 37;
            public const int LOG_TYPE_TELEM_SIM_CARD_DETECTED = 38;
            public const int LOG_TYPE_FLOG = 39;
            public const int LOG_TYPE_SAMPLE_ERROR = 40;
            public const int LOG_TYPE_TELEM_CELL_RSSI = 41;
            public const int LOG_TYPE_TELEM_CELL_RSRP = 42;
            public const int LOG_TYPE_TELEM_CELL_SINR = 43;
            public const int LOG_TYPE_TELEM_CELL_RSRQ = 44;
            public const int LOG_TYPE_TELEM_WDOG = 45;
            public const int LOG_TYPE_TELEM_USAGE = 46;
            public const int LOG_TYPE_TELEM_GATEWAY_AUTH_FAILED = 47;
            public const int LOG_TYPE_SHIPPING_MODE = 48;
            public const int LOG_TYPE_DEBUG_FLOAT = 49;
            public const int LOG_TYPE_TAMPER = 50;
            public const int LOG_TYPE_EVENT = 51;
            public const int LOG_TYPE_DEBUG_INT = 52;
            public const int LOG_TYPE_FIRMWARE_VERSION = 53;
            public const int LOG_TYPE_LOG_IN = 54;
            public const int LOG_TYPE_LOG_OUT = 55;
            public const int LOG_TYPE_HARDWARE_VERSION = 56;
            public const int LOG_TYPE_STATION_CMD = 57;
            public const int LOG_OTHER = 58;
        }

        /// <summary>
        /// Start address of the log region; recordOffset counts records from here.
        /// </summary>
        public uint VA_Base;
        public override uint VA
        {
            get
            {
                // Example: with a BlockSize of 16, recordOffset 3 gives VA_Base + 48. The uint
                // arithmetic wraps silently on overflow.
                return VA_Base + recordOffset * BlockSize;
            }
        }
        /// <summary>
        /// Index of the record within the log, not a byte offset; VA scales it by BlockSize.
        /// </summary>
        public uint recordOffset { get; set; }
        [SerialisationField(0)]
        public byte Type { get; set; }
        [SerialisationField(1)]
        public byte Channel { get; set; }
        [SerialisationField(2)]
        public short Value2 { get; set; }
        [SerialisationField(3)]
        public int Value1 { get; set; }
        [SerialisationField(4)]
        public uint UnixTimeStamp { get; set; }
        [SerialisationField(5)]
        public ushort Pad { get; set; }
        [SerialisationField(6)]
        public ushort Checksum { get; set; }

        public bool IsValid
        {
            get
            {
                // A record whose Type and Channel are both 255 and whose Value1 is -1 (all bits
                // set) counts as an empty slot. Any other combination counts as valid, whatever
                // its checksum.
                return !(Type == 255 && Channel == 255 && Value1 == -1);
            }
        }

        public bool IsCorrupted
        {
            get
            {
                // The checksum covers the first 14 bytes of Block. Packed in field order, Type,
                // Channel, Value2, Value1, UnixTimeStamp and Pad take 1+1+2+4+4+2 = 14 bytes,
                // which leaves Checksum last.
                var block = Block;
                ushort cs = 0;

                // first 14 bytes.
                for (var i = 0; i < 14; i++) {
                    // The sum wraps modulo 65536 because the compound assignment narrows the
                    // result back to ushort.
                    cs += block[i];
                }
                // Invert

                cs = (ushort)~cs;

                // The stored checksum must equal the ones' complement of the byte sum. Example:
                // bytes summing to 0x0100 need a Checksum of 0xFEFF, and any other stored value
                // reports corruption.
                return !(cs == Checksum);
            }
        }
    }
}
