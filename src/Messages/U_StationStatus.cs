/*
 * Holds a station status report as twelve int properties, each tagged with a SerialisationField
 * index from 0 to 11, on a VA_Object subclass whose VA override returns one fixed constant.
 */
using DiagProtocol;

namespace WelvoRix.Messages
{

    public class U_StationStatus : VA_Object
    {
        public override uint VA => 0x40106000;

        /// <summary>
        /// Each property carries its own explicit index, so reordering the declarations does not
        /// change the indices; a new field would take the next free one, 12.
        /// </summary>
        [SerialisationField(0)]
        public int upTime { get; set; }

        [SerialisationField(1)]
        public int vRef { get; set; }

        [SerialisationField(2)]
        public int cpuTemperature { get; set; }

        [SerialisationField(3)]
        public int R_BatteryPresent { get; set; }

        [SerialisationField(4)]
        public int R_BatteryVoltage { get; set; }

        [SerialisationField(5)]
        public int NR_BatteryPresent { get; set; }

        [SerialisationField(6)]
        public int NR_BatteryVoltage { get; set; }

        [SerialisationField(7)]
        public int VS_Present { get; set; }

        [SerialisationField(8)]
        public int VS_Voltage { get; set; }

        [SerialisationField(9)]
        public int charging { get; set; }

        [SerialisationField(10)]
        public int reportedVoltage { get; set; }

        [SerialisationField(11)]
        public int wakeupMode { get; set; }

    }
}
