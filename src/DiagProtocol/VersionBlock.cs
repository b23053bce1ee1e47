/*
 * Describes a fixed-layout block of build and version text plus two interface configuration
 * values, and derives a semantic version from its version string.
 */
using System;
using System.Linq;

namespace DiagProtocol
{
    public class VersionBlock : VA_Object
    {
        public override uint VA
        {
            get
            {
                return 0x30000000;
            }
        }

        /// <summary>
        /// The fixed sizes add up to 152 bytes: ASCII fields of 16, 16, 32, 64 and 16 bytes, then
        /// two 4-byte uints.
        /// </summary>
        [FieldSize(16)]
        [SerialisationField(0)]
        public string ApplicationName { get; set; } = "";

        [FieldSize(16)]
        [SerialisationField(1)]
        public string ApplicationVerStr { get; set; } = "";
        /// <summary>
        /// Uses at most the first five characters of CommitID.
        /// </summary>
        public U_SemVer ApplicationVer { get { return new U_SemVer(GetVersionNumber(0), GetVersionNumber(1), GetVersionNumber(2), null, CommitID.Substring(0,Math.Min(5,CommitID.Length))); } }
        /// <summary>
        /// "V1.2.3" gives 1, 2 and 3. Leading 'V's are stripped, any other number of parts gives 0
        /// for every part, and a part that fails to parse gives 0.
        /// </summary>
        int GetVersionNumber(int partIdx)
        {
            int vm = 0;
            if (ApplicationVerStr != null)
            {
                var ds = ApplicationVerStr.TrimStart('V').Split('.');
                if (ds.Length == 3)
                {
                    int.TryParse(ds[partIdx], out vm);
                }
            }
            return vm;
        }

        [FieldSize(32)]
        [SerialisationField(2)]
        public string DateTime { get; set; } = "";

        [FieldSize(64)]
        [SerialisationField(3)]
        public string CommitID { get; set; } = "";

        [FieldSize(16)]
        [SerialisationField(4)]
        public string CompilerVer { get; set; } = "";

        [SerialisationField(5)]
        public uint ApplicationIFCfgVer { get; set; }

        [SerialisationField(6)]
        public uint ApplicationIFCfgVA { get; set; }
    }
}
