/*
 * Shows the zero-based SDI-12 MeasurementIdx as a one-based number in the UI and converts back on
 * write.
 */
using WelvoRix.Messages;
namespace WelvoRix.UI_Bindings {
    class SDI12_MeasurementIdxInt_Binding : BindingUIProperty {
        public SDI12_MeasurementIdxInt_Binding(SDI12Config cfg) : base(cfg) {
        }

        public override int PropertyInt32 {
            get {
                // If the source is not an SDI12Config, reads give 1 and writes are ignored.
                int result = 1;
                var cfg = bindingSource as SDI12Config;
                if (cfg != null) {
                    // For example, MeasurementIdx 0 shows as 1, and entering 3 stores 2.
                    result = cfg.MeasurementIdx + 1;
                }
                return result;
            }
            set {
                var cfg = bindingSource as SDI12Config;
                if (cfg != null) {
                    cfg.MeasurementIdx = value - 1;
                }
            }
        }
    }
}
