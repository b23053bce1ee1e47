/*
 * Holds a timezone configuration record that its base constructor binds to the
 * IDX_SYS_CFG_TIMEZONE entry: a description string with FieldSize 64 and three int settings,
 * indices 0 to 3. MsgSupported reports whether CheckInterfaceLevel passes for level 6.
 */
using DiagProtocol;

namespace WelvoRix.Messages
{
    public class U_TimezoneConfig : U_Device_VA_Object
    {
        public U_TimezoneConfig()
            : base(U_VA_LUT.LUT_Enum.IDX_SYS_CFG_TIMEZONE, false)
        {
        }

        public static bool MsgSupported()
        {
            return U_DeviceMessageInfo.CheckInterfaceLevel(6);
        }

        [FieldSize(64)]
        [SerialisationField(0)]
        public string TimezoneDesc { get; set; }

        [SerialisationField(1)]
        public int UseUTC { get; set; }

        [SerialisationField(2)]
        public int NetworkSyncMode { get; set; }

        [SerialisationField(3)]
        public int MaxDrift { get; set; }
    }
}
