using WelvoRix.Messages;
using WelvoRix.Misc;

namespace WelvoRix.UI_Bindings {
    class SerialNumberString_Binding : BindingUIProperty {
        public SerialNumberString_Binding(U_SerialNumber serial) : base(serial) {
        }

        public override string PropertyString {
            get {
                var _this = (U_SerialNumber)bindingSource;
                var enc = new SerialNumberEncoding(_this.SerialNumber);
                return enc.ToString();
            }
        }
    }
}
