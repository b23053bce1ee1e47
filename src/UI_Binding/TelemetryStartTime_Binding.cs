/*
 * Converts the telemetry TxStartTime to and from a TimeSpan for UI binding, going through
 * TimeUtils' hours-minutes-seconds form in both directions.
 */
using WelvoRix.Messages;
using WelvoRix.Misc;

namespace WelvoRix.UI_Bindings {
    class TelemetryStartTime_Binding : BindingUIProperty {
        public TelemetryStartTime_Binding(U_Telemetry_Cfg cfg) : base(cfg) {
        }

        public override TimeSpan PropertyTimespan {
            get {
                if (bindingSource is U_Telemetry_Cfg teleCfg) {
                    var hms = TimeUtils.ToTimeHMS(teleCfg.TxStartTime);
                    return new TimeSpan(hms.Hours, hms.Minutes, hms.Seconds);
                }
                // A source of another type reads as zero.
                return TimeSpan.Zero;
            }
            set {
                if (bindingSource is U_Telemetry_Cfg teleCfg) {
                    // Only the Hours, Minutes and Seconds components are kept: TimeSpan.Hours is 0
                    // to 23, so a value of 1 day 2 hours stores 2 hours, and milliseconds are
                    // dropped.
                    var hms = new TimeUtils.TimeHMS {
                        Hours = value.Hours,
                        Minutes = value.Minutes,
                        Seconds = value.Seconds
                    };

                    teleCfg.TxStartTime = TimeUtils.FromTimeHMS(hms);
                }
            }
        }
    }
}
