/*
 * Gives a read-only display string for a device serial number, formatted by passing the raw
 * SerialNumber to SerialNumberEncoding and calling ToString.
 */
using WelvoRix.Messages;
using WelvoRix.Misc;

namespace WelvoRix.UI_Bindings {
    class SerialNumberString_Binding : BindingUIProperty {
        public SerialNumberString_Binding(U_SerialNumber serial) : base(serial) {
        }

        public override string PropertyString {
            get {
                var serial = (U_SerialNumber)bindingSource;
                return new SerialNumberEncoding(serial.SerialNumber).ToString();
            }
        }
    }
}
