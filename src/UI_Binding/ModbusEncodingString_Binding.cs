/*
 * Maps a channel's raw register encoding (RegEnc) to and from a display string, using
 * RAW_TO_ENDIAN_ENC, keyed on value type, config mode and raw encoding, to get an index into
 * ModbusValueEncodingStr. The getter is a direct table lookup. The setter first finds the index of
 * the chosen text, then searches for a table entry with the same value type and mode that yields
 * that index, and writes its raw encoding. Several raw encodings can share one index, so the round
 * trip is not one-to-one.
 */
using WelvoRix.Messages;
using static WelvoRix.Messages.ModbusConfig;

namespace WelvoRix.UI_Bindings {
    class ModbusEncodingString_Binding : BindingUIProperty {
        public ModbusEncodingString_Binding(ModbusConfig cfg) : base(cfg) {
        }

        public override string PropertyString {
            get {
                var modbusCfg = (ModbusConfig)bindingSource;
                var stringIdx = 0;
                try {
                    // A combination missing from the table, such as a value type with no entries,
                    // falls back to string index 0.
                    stringIdx = RAW_TO_ENDIAN_ENC[(modbusCfg.ValueType, NewModbusConfig, modbusCfg.RegEnc)];
                }
                catch (Exception) {
                }
                return U_StringTable.ModbusValueEncodingStr[stringIdx];
            }
            set {
                var modbusCfg = (ModbusConfig)bindingSource;
                int stringIdx = 0;
                // Stays 1 when no table entry matches, for example with ValueType 0 and old
                // config, where both entries give index 0 and so a choice of index 1 finds
                // nothing.
                int regEnc = 1;
                foreach (var kp in U_StringTable.ModbusValueEncodingStr) {
                    // A null or unmatched value leaves stringIdx at 0.
                    if (value?.Equals(kp.Value) == true) {
                        stringIdx = kp.Key;
                        break;
                    }
                }
                // Among entries that share the index, the first one reached in enumeration wins,
                // e.g. ValueType 0 in new config maps both 0 and 1 to index 0.
                foreach (var kp in RAW_TO_ENDIAN_ENC) {
                    if (kp.Key.ValueType == modbusCfg.ValueType && kp.Key.UseNewModbusCfg == NewModbusConfig && kp.Value == stringIdx) {
                        regEnc = kp.Key.RegisterValueEncoding;
                        break;
                    }
                }
                modbusCfg.RegEnc = regEnc;
            }
        }


        // Each key is a combination of the following values:
        // int ValueType - the value type of the channel
        // bool UseNewModbusCfg - send the new modbus configuration if true, send the old modbus configuration if false
        // int RegisterValueEncoding - the register encoding for new modbus configuration, 0 or 1 for old modbus configuration
        // The value is the index of the string to display
        static Dictionary<(int ValueType, bool UseNewModbusCfg, int RegisterValueEncoding), int> RAW_TO_ENDIAN_ENC
            = new Dictionary<(int, bool, int), int>() {
                { (0, false, 0), 0 },
                { (0, false, 1), 0 },
                { (0, true, 0), 0 },
                { (0, true, 1), 0 },
                { (0, true, 2), 2 },
                { (0, true, 3), 2 },

                { (1, false, 0), 1 },
                { (1, false, 1), 0 },
                { (1, true, 0), 1 },
                { (1, true, 1), 0 },
                { (1, true, 2), 2 },
                { (1, true, 3), 3 },

                { (3, false, 0), 0 },
                { (3, false, 1), 1 },

                { (3, true, 0), 0 },
                { (3, true, 1), 1 },
                { (3, true, 2), 2 },
                { (3, true, 3), 3 },

                { (5, false, 0), 1 },
                { (5, false, 1), 0 },
                { (5, true, 0), 1 },
                { (5, true, 1), 0 },
                { (5, true, 2), 2 },
                { (5, true, 3), 3 },

                { (4, false, 0), 1 },
                { (4, false, 1), 0 },
                { (4, true, 0), 1 },
                { (4, true, 1), 0 },
                { (4, true, 2), 2 },
                { (4, true, 3), 3 },
        };
    }
}
