/*
 * Holds a version whose five values are set only in the constructors and are read-only after that.
 */
namespace DiagProtocol
{
    // Semantic version (major.minor.patch-pre+build) of a device application or interface.
    public class U_SemVer
    {
        public int Major { get; }
        public int Minor { get; }
        public int Patch { get; }
        public string? PreRelease { get; }
        public string? Build { get; }

        public U_SemVer(int major, int minor, int patch, string? pre, string? build)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            PreRelease = pre;
            Build = build;
        }

        /// <summary>
        /// Builds a new object from another version's values, and the two strings are the same
        /// references.
        /// </summary>
        public U_SemVer(U_SemVer other) : this(other.Major, other.Minor, other.Patch, other.PreRelease, other.Build)
        {
        }
    }
}
