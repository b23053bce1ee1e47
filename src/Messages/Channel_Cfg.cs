/*
 * Describes one measurement channel's configuration block for serialisation: the
 * SerialisationField numbers set the field order, and ch selects which device address the block
 * lives at.
 */
using DiagProtocol;

namespace WelvoRix.Messages
{
    // Measurement channel configuration, one block per channel 'ch'.
    public class Channel_Cfg : VA_Object
    {
        /// <summary>
        /// Zero-based channel index; it must be set before VA is read, because it selects the
        /// block's address.
        /// </summary>
        public int ch;

        public override uint VA
        {
            get
            {
                // Each channel has its own lookup-table entry, offset from CFG_IDX_CH_CFG by ch;
                // for example, ch 1 uses the entry one past channel 0's.
                return U_DeviceMessageInfo.Get_VA_Address(U_VA_LUT.LUT_Enum.CFG_IDX_CH_CFG + ch);
            }
        }

        [SerialisationField(0)]
        public int Type { get; set; }

        /// <summary>
        /// FieldSize gives the label a fixed size of 32 in the serialised block.
        /// </summary>
        [FieldSize(32)]
        [SerialisationField(1)]
        public string Label { get; set; } = "";

        [SerialisationField(2)]
        public int StartTime { get; set; }

        [SerialisationField(3)]
        public int MeasurementInterval { get; set; }

        [SerialisationField(4)]
        public int SamplingInterval { get; set; }

        [SerialisationField(5)]
        public int AveragingTime { get; set; }

        [SerialisationField(6)]
        public int WarmupPeriod { get; set; }

        [SerialisationField(7)]
        public float Gain { get; set; }

        [SerialisationField(8)]
        public float Offset { get; set; }

        [SerialisationField(9)]
        public int Scale { get; set; }

        [SerialisationField(10)]
        public int TelemetryValue { get; set; }

        [SerialisationField(11)]
        public int LoggingValue { get; set; }
    }
}
