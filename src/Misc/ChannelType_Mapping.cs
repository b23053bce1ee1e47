/*
 * Builds the list of channel types that the type picker offers and produces each entry's display
 * text. Items built from a channel's configuration can also carry its SDI-12 settings, which add
 * the measurement command to the text.
 */
using WelvoRix.Messages;

namespace WelvoRix.Misc
{
    // Channel types as the channel pages show and pick them.
    public static class ChannelType_Mapping
    {
        public class Channel_VTypeMapDefnItem
        {
            /// <summary>
            /// Only the config constructor sets this; the type-only constructor leaves it null, so
            /// items from GenerateTypeList never show a command.
            /// </summary>
            private SDI12Config? sdi12Cfg;

            // The channel type: 1 Modbus, 2 SDI-12, ... (U_StringTable.ChTypeEnumToStr).
            public int SensorVType { get; }

            public Channel_VTypeMapDefnItem(Channel_Cfg cfg, SDI12Config? sdi)
            {
                SensorVType = cfg.Type;
                sdi12Cfg = sdi;
            }

            internal Channel_VTypeMapDefnItem(int type)
            {
                SensorVType = type;
            }

            public override string ToString()
            {
                string typeStr = U_StringTable.Channel_Type(SensorVType);
                var commands = U_StringTable.SDI12_MeasurementCmdStr;
                // The command is appended only for type 2 with a non-null SDI-12 config and an
                // index inside the command list; for example, type 2 with command 0 shows the type
                // name followed by the first command string.
                if (SensorVType == 2 && sdi12Cfg != null && sdi12Cfg.MeasurementCommand >= 0 && sdi12Cfg.MeasurementCommand < commands.Count)
                {
                    typeStr += $" {commands[sdi12Cfg.MeasurementCommand]}";
                }
                return typeStr;
            }
        }

        public static List<Channel_VTypeMapDefnItem> GenerateTypeList()
        {
            // Type 0 is left out of the picker list, and the remaining types keep the order of
            // ChTypeEnumToStr's keys.
            return U_StringTable.ChTypeEnumToStr.Keys.Where(type => type != 0).Select(type => new Channel_VTypeMapDefnItem(type)).ToList();
        }
    }
}
