/*
 * Supplies the station model text for display, built by U_StringTable.U_StationInfo_Model, or an
 * empty string while UHostComms reports no connection to the app.
 */
using static WelvoRix.Messages.ModbusConfig;
using WelvoRix.Messages;

namespace WelvoRix.UI_Bindings {
    class ModelString_Binding : BindingUIProperty {
        public ModelString_Binding(U_StationInfo cfg) : base(cfg) {
        }

        public override string PropertyString {
            get {
                var stationInfo = (U_StationInfo)bindingSource;
                if (UHostComms.ConnectedToApp() == false) {
                    return "";
                }
                return U_StringTable.U_StationInfo_Model(stationInfo);
            }
        }
    }
}
