/*
 * Holds a telemetry configuration record of ten serialisable settings, indices 0 to 9, that its
 * base constructor binds to the IDX_SYS_CFG_TELEMETRY table entry. The TRANSPORT_SCHEME constants
 * run 0 to 3.
 */
using DiagProtocol;

namespace WelvoRix.Messages
{
    public class U_Telemetry_Cfg : U_Device_VA_Object
    {
        public const int TRANSPORT_SCHEME_AUTO = 0;
        public const int TRANSPORT_SCHEME_RAW = 1;
        public const int TRANSPORT_SCHEME_EMAIL = 2;
        public const int TRANSPORT_SCHEME_MQTT = 3;

        /// <summary>
        /// MIN and MAX are not referenced in this class; only DEFAULT is used, by the constructor.
        /// </summary>
        public const int INCOMING_CHECK_DC_MIN = 1;
        public const int INCOMING_CHECK_DC_MAX = 168;
        public const int INCOMING_CHECK_DC_DEFAULT = 1;

        /// <summary>
        /// Only IncomingCheckDutyCycle starts non-zero, at 1; the other ints start at 0 and
        /// Exact_Timestamps at false until they are set.
        /// </summary>
        public U_Telemetry_Cfg()
            : base(U_VA_LUT.LUT_Enum.IDX_SYS_CFG_TELEMETRY, false)
        {
            this.IncomingCheckDutyCycle = INCOMING_CHECK_DC_DEFAULT;
        }

        [SerialisationField(0)]
        public int TxStartTime { get; set; }

        [SerialisationField(1)]
        public int TxInterval { get; set; }

        [SerialisationField(2)]
        public int TxWindow { get; set; }

        [SerialisationField(3)]
        public int TxRetryPeriod { get; set; }

        [SerialisationField(4)]
        public int MinimumTransmitSignal { get; set; }

        [SerialisationField(5)]
        public int IncomingCheckDutyCycle { get; set; }

        [SerialisationField(6)]
        public int EncodingType { get; set; }

        [SerialisationField(7)]
        public int Use_IEEE_Float { get; set; }

        [SerialisationField(8)]
        public int TransportScheme { get; set; }

        [SerialisationField(9)]
        public bool Exact_Timestamps { get; set; }
    }
}
