/*
 * Formats a station status block's battery voltage as text for the UI, giving an empty string when
 * R_BatteryPresent is zero.
 */
using WelvoRix.Messages;

namespace WelvoRix.UI_Bindings
{
    class BattVString_Binding : BindingUIProperty
    {
        public BattVString_Binding(U_StationStatus cfg) : base(cfg) { }
        public override string PropertyString
        {
            get
            {
                U_StationStatus cfg = (U_StationStatus)bindingSource;
                if (cfg.R_BatteryPresent == 0)
                {
                    return "";
                }
                else
                {
                    // R_BatteryVoltage is divided by 1000 and shown to two decimals in the current
                    // culture, so 12340 gives "12.34V".
                    return $"{cfg.R_BatteryVoltage / 1000.0:F2}V";
                }
            }
        }
    }
}
