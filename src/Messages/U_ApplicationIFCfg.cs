using DiagProtocol;

namespace WelvoRix.Messages
{
    // Application interface configuration: the interface version of the logger application. Read from the block at
    // IF_VA_Addr when the version block says it has one (ApplicationIFCfgVer == 1), else taken from the firmware version.
    public class U_ApplicationIFCfg : VA_Object
    {
        public uint IF_VA_Addr;

        public U_SemVer FW_Version = new U_SemVer(0, 0, 0, null, null);

        public override uint VA
        {
            get
            {
                return IF_VA_Addr;
            }
        }

        [SerialisationField(0)]
        public int IF_Major { get; set; }

        [SerialisationField(1)]
        public int IF_Minor { get; set; }

        [SerialisationField(2)]
        public int IF_Patch { get; set; }

        public U_SemVer ApplicationInterfaceVersion
        {
            get
            {
                if (U_DeviceProxy.versionBlock.ApplicationIFCfgVer == 1)
                {
                    return new U_SemVer(IF_Major, IF_Minor, IF_Patch, null, null);
                }
                return FW_Version;
            }
        }
    }
}
