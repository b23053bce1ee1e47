/*
 * Exposes a channel's Modbus baud rate as an int for UI binding, combining the rate of the port
 * config passed in with a per-channel override. When ModbusConfig.NewModbusConfig is set, a
 * nonzero BaudRateOverride on the bound ModbusConfig replaces the port rate, and writes go to that
 * override. Otherwise the port rate is read and written directly.
 */
using WelvoRix.Messages;
using System.ComponentModel;

namespace WelvoRix.UI_Bindings {
    class ModbusBaudInt_Binding : BindingUIProperty {
        protected ModbusPortConfig portConfig;
        public ModbusBaudInt_Binding(ModbusConfig channelCfg, ModbusPortConfig _portConfig) : base(channelCfg) {
            portConfig = _portConfig;
            // Any change on the port config re-raises this binding's change notification, because
            // the value shown depends on the port rate.
            portConfig.PropertyChanged += (object o, PropertyChangedEventArgs i) => {
                NotifyPropertyChanged("");
            };
        }

        public override int PropertyInt32 {
            get {
                int value = portConfig.BaudRate;
                // An override of 0 means no override, so the port rate is shown.
                if (ModbusConfig.NewModbusConfig) {
                    if (bindingSource is ModbusConfig modbusCfg) {
                        if (modbusCfg.BaudRateOverride != 0) {
                            value = modbusCfg.BaudRateOverride * ModbusConfig.BAUDRATE_SCALING_FACTOR;
                        }
                    }
                }
                return value;
            }
            set {
                if (ModbusConfig.NewModbusConfig) {
                    if (bindingSource is ModbusConfig modbusCfg) {
                        // Choosing the port's own rate clears the override to 0 rather than
                        // storing a copy, so the channel keeps following the port rate.
                        if (value != portConfig.BaudRate) {
                            // Integer division drops any remainder, so a rate that is not a
                            // multiple of the scaling factor reads back rounded down.
                            modbusCfg.BaudRateOverride = (short)(value / ModbusConfig.BAUDRATE_SCALING_FACTOR);
                        }
                        else {
                            modbusCfg.BaudRateOverride = 0;
                        }
                    }
                }
                else {
                    // Without the new config, this changes the port config itself rather than a
                    // per-channel value.
                    portConfig.BaudRate = value;
                }
            }
        }
    }
}
