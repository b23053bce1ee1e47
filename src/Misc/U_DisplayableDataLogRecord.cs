/*
 * Turns a raw data log record into display values: a local time from its Unix timestamp, a type
 * name, and Value1 formatted as either a float or an integer depending on the record type.
 */
using System.Globalization;
using WelvoRix.Messages;
using static WelvoRix.Messages.U_DataLogRecord;

namespace WelvoRix.Misc
{
    // A data log record as the log download shows and shares it.
    public class U_DisplayableDataLogRecord
    {
        /// <summary>
        /// Record types whose Value1 holds the bits of a float rather than an integer.
        /// </summary>
        private static readonly int[] FLOAT_TYPES = {
            LogRecordTypeEnum.LOG_TYPE_MEASURE_FLOAT,
            LogRecordTypeEnum.LOG_TYPE_SAMPLE_FLOAT,
            LogRecordTypeEnum.LOG_TYPE_MEASURE_ALARM_ENTER_FLOAT,
            LogRecordTypeEnum.LOG_TYPE_MEASURE_ALARM_EXIT_FLOAT,
            LogRecordTypeEnum.LOG_TYPE_DEBUG_FLOAT
        };

        public uint RecordOffset { get; }
        public DateTime TimeStamp { get; }
        public string Type { get; }
        public int Channel { get; }
        public string Value1 { get; }
        public int Value2 { get; }

        public U_DisplayableDataLogRecord(U_DataLogRecord record)
        {
            RecordOffset = record.recordOffset;
            TimeStamp = DateTimeOffset.FromUnixTimeSeconds(record.UnixTimeStamp).LocalDateTime;
            // Codes above LOG_OTHER are clamped to it, so any higher type code shows LOG_OTHER's
            // name.
            Type = U_StringTable.LogRecordTypeStr[Math.Min((int)record.Type, LogRecordTypeEnum.LOG_OTHER)];
            Channel = record.Channel;
            if (FLOAT_TYPES.Contains(record.Type))
            {
                // Reinterprets the 32 bits as an IEEE float rather than converting the number; for
                // example, bits 0x3F800000 read as 1. The invariant culture keeps a dot as the
                // decimal separator whatever the phone's locale.
                Value1 = BitConverter.Int32BitsToSingle(record.Value1).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                Value1 = record.Value1.ToString(CultureInfo.InvariantCulture);
            }
            Value2 = record.Value2;
        }
    }
}
