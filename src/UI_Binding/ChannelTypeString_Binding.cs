/*
 * Maps a channel's stored type code to its position in the picker's type list, and maps a picked
 * position back to a type code.
 */
using WelvoRix.Messages;
using WelvoRix.Misc;

namespace WelvoRix.UI_Bindings {
    // The channel type picker: the index of the channel's type in the picker's list.
    class ChannelTypeString_Binding : BindingUIProperty {
        private List<ChannelType_Mapping.Channel_VTypeMapDefnItem> typeList;

        public ChannelTypeString_Binding(Channel_Cfg cfg, SDI12Config sdi12Cfg, List<ChannelType_Mapping.Channel_VTypeMapDefnItem> _typeList) : base(cfg) {
            typeList = _typeList;
        }

        public override int PropertyInt32 {
            get {
                var cfg = (Channel_Cfg)bindingSource;
                // Returns -1 when no list item has the channel's type, which leaves the picker
                // with no selection.
                return typeList.FindIndex(item => item.SensorVType == cfg.Type);
            }
            set {
                // Out-of-range indexes, such as -1 when the picker is cleared, are ignored and
                // leave Type unchanged.
                if (value >= 0 && value < typeList.Count) {
                    ((Channel_Cfg)bindingSource).Type = typeList[value].SensorVType;
                }
            }
        }
    }
}
