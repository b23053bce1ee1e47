/*
 * Turns a modem's numeric Type into display text from ModemTypeStr, falling back to entry 0 for
 * any out-of-range index.
 */
using WelvoRix.Messages;

namespace WelvoRix.UI_Bindings {
    class ModemTypeString_Binding : BindingUIProperty {
        public ModemTypeString_Binding(U_Modem_ID cfg) : base(cfg) {
        }

        public override string PropertyString {
            get {
                int typeIdx = ((U_Modem_ID)bindingSource).Type;

                // For example, a Type of -1 or one equal to the table's Count both show entry 0.
                if (typeIdx < 0 || typeIdx >= U_StringTable.ModemTypeStr.Count) {
                    return U_StringTable.ModemTypeStr[0];
                }
                return U_StringTable.ModemTypeStr[typeIdx];
            }
        }
    }
}
