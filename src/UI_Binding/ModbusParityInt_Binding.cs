/*
 * Exposes a channel's Modbus parity as an int for UI binding, combining the parity of the port
 * config passed in with a per-channel override. With ModbusConfig.NewModbusConfig set, a nonzero
 * ParityOverride on the bound ModbusConfig takes precedence and writes go there. Otherwise the
 * port parity is read and written directly.
 */
using WelvoRix.Messages;
using System.ComponentModel;

namespace WelvoRix.UI_Bindings {
    class ModbusParityInt_Binding : BindingUIProperty {
        protected ModbusPortConfig portConfig;
        public ModbusParityInt_Binding(ModbusConfig channelCfg, ModbusPortConfig _portConfig) : base(channelCfg) {
            portConfig = _portConfig;
            // Port config changes re-raise this binding's notification, since the shown parity
            // depends on them.
            portConfig.PropertyChanged += (object o, PropertyChangedEventArgs i) => {
                NotifyPropertyChanged("");
            };
        }

        public override int PropertyInt32 {
            get {
                int value = portConfig.Parity;
                if (ModbusConfig.NewModbusConfig) {
                    if (bindingSource is ModbusConfig modbusCfg) {
                        // The override is stored offset by one so 0 can mean no override: parity 0
                        // is stored as 1 and read back as 1 - 1 = 0.
                        if (modbusCfg.ParityOverride != 0) {
                            value = modbusCfg.ParityOverride - 1;
                        }
                    }
                }
                return value;
            }
            set {
                if (ModbusConfig.NewModbusConfig) {
                    if (bindingSource is ModbusConfig modbusCfg) {
                        // Choosing the port's own parity clears the override to 0.
                        if (value != portConfig.Parity) {
                            modbusCfg.ParityOverride = (short)(value + 1);
                        }
                        else {
                            modbusCfg.ParityOverride = 0;
                        }
                    }
                }
                else {
                    portConfig.Parity = value;
                }
            }
        }
    }
}
